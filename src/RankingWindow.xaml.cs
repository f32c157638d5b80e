/*
 * Shows a borderless leaderboard window that downloads one ranking payload from the server API,
 * keeps it in memory, and turns whichever of seven tabs is active into a flat list of display
 * rows. LoadRankingsAsync runs when the window loads and on refresh or try-again. The _isLoading
 * flag keeps loads from overlapping, and closing the window cancels a running load through a
 * CancellationTokenSource. After a successful download it calls SwitchTab with the remembered tab
 * name, so a refresh keeps the user on the same tab. SwitchTab sets column widths, header texts
 * and RankingDisplayItem rows, stripping bracketed staff tags from names and resolving avatar
 * paths against the configured API base. EmojiHelper is a separate attached property that rebuilds
 * a TextBlock's inlines, turning #NNN tokens into small images served from that same API base.
 */
using ChroniclesLauncher.Services;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ChroniclesLauncher
{
    /// <summary>
    /// Custom borderless ranking window with a 7-tab leaderboard system.
    /// </summary>
    public partial class RankingWindow : Window
    {
        /// <summary>
        /// Width of the second grid column. As a dependency property, setting it raises change
        /// notification that WPF bindings observe. The default of 160 matches the Legions layout,
        /// but SwitchTab overwrites it on every tab that has data.
        /// </summary>
        public static readonly DependencyProperty Col2WidthProperty =
            DependencyProperty.Register(
                nameof(Col2Width),
                typeof(GridLength),
                typeof(RankingWindow),
                new PropertyMetadata(new GridLength(160)));

        /// <summary>
        /// Width of the third column, default 120. FactionWar sets it to zero so only the map and
        /// winner columns take space.
        /// </summary>
        public static readonly DependencyProperty Col3WidthProperty =
            DependencyProperty.Register(
                nameof(Col3Width),
                typeof(GridLength),
                typeof(RankingWindow),
                new PropertyMetadata(new GridLength(120)));

        /// <summary>
        /// Width of the fourth column, default 80. Only the Legions tab keeps a non-zero value;
        /// every other tab sets it to zero.
        /// </summary>
        public static readonly DependencyProperty Col4WidthProperty =
            DependencyProperty.Register(
                nameof(Col4Width),
                typeof(GridLength),
                typeof(RankingWindow),
                new PropertyMetadata(new GridLength(80)));

        /// <summary>
        /// Matches '#' followed by one to three digits, such as "#7" or "#123". In "#1234" it
        /// matches "#123" and leaves the "4". Here it is used only by GetInitial, to strip tokens
        /// before a name's first letter is taken.
        /// </summary>
        private static readonly Regex EmojiTokenRegex =
            new Regex(@"#\d{1,3}", RegexOptions.Compiled);

        /// <summary>
        /// Matches the bracketed tags [PM], [GM] and [GH] in any letter case, so "[gm]" is removed
        /// as well as "[GM]".
        /// </summary>
        private static readonly Regex StaffTagRegex =
            new Regex(@"\[(PM|GM|GH)\]", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public GridLength Col2Width
        {
            get => (GridLength)GetValue(Col2WidthProperty);
            set => SetValue(Col2WidthProperty, value);
        }

        public GridLength Col3Width
        {
            get => (GridLength)GetValue(Col3WidthProperty);
            set => SetValue(Col3WidthProperty, value);
        }

        public GridLength Col4Width
        {
            get => (GridLength)GetValue(Col4WidthProperty);
            set => SetValue(Col4WidthProperty, value);
        }

        /// <summary>
        /// The list's item source, assigned once in the constructor. Because this is the same
        /// ObservableCollection instance for the window's lifetime, each Clear and Add updates the
        /// list without the source being reassigned.
        /// </summary>
        public ObservableCollection<RankingDisplayItem> Rankings { get; } = new();

        /// <summary>
        /// Non-null only while a download is running. Both the finally block of LoadRankingsAsync
        /// and CancelLoading dispose it and set it to null.
        /// </summary>
        private CancellationTokenSource? _cts;
        /// <summary>
        /// Re-entrancy guard: while it is true, further calls to LoadRankingsAsync return at once
        /// and CancelLoading has work to do.
        /// </summary>
        private bool _isLoading = false;
        /// <summary>
        /// Starts at "Level" and is updated by every tab switch. It survives reloads, so
        /// LoadRankingsAsync restores this tab after each download.
        /// </summary>
        private string _activeTabName = "Level";
        /// <summary>
        /// Cached payload. It is null before the first successful load and for the whole of each
        /// new load, so SwitchTab only clears the rows during that time.
        /// </summary>
        private RankingContainer? _dataContainer;

        public RankingWindow()
        {
            InitializeComponent();
            
            // Bind the ListBox to the list of ranking items
            RankingsListBox.ItemsSource = Rankings;
            
            // Starts the first download once the window has loaded. LoadRankingsAsync catches its
            // own exceptions, so nothing escapes this async handler.
            Loaded += async (_, _) => await LoadRankingsAsync();
        }

        /// <summary>
        /// Lets the custom title bar drag the borderless window. DragMove requires the left button
        /// to be down and throws otherwise, which is why ButtonState is checked first.
        /// </summary>
        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling before Close makes the awaited request end with
            // OperationCanceledException, which LoadRankingsAsync swallows instead of showing an
            // error.
            CancelLoading();
            Close();
        }

        private async void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Starts a fresh download; if one is already running, the _isLoading guard makes this
            // call do nothing.
            await LoadRankingsAsync();
        }

        private async void TryAgainButton_Click(object sender, RoutedEventArgs e)
        {
            // Same reload as Refresh, offered from the error panel.
            await LoadRankingsAsync();
        }

        private void TabButton_Click(object sender, RoutedEventArgs e)
        {
            // Each tab button carries its tab name in Tag, and that name must be one SwitchTab
            // recognizes. Switching only rebuilds rows from the cached container; it does not
            // download again.
            if (sender is Button clickedBtn && clickedBtn.Tag is string tabName)
            {
                SwitchTab(tabName, clickedBtn);
            }
        }

        private void CancelLoading()
        {
            // Does nothing when no load is running. Otherwise it cancels the token, disposes it
            // and clears the flag, which leaves the finally block of LoadRankingsAsync nothing
            // left to dispose.
            if (_isLoading)
            {
                _cts?.Cancel();
                _cts?.Dispose();
                _cts = null;
                _isLoading = false;
            }
        }

        /// <summary>
        /// Downloads the ranking container payload and populates memory.
        /// </summary>
        private async Task LoadRankingsAsync()
        {
            // A second click while a download is in flight is ignored rather than queued.
            if (_isLoading) return;
            
            _isLoading = true;
            // The UI is reset before the request: the overlay is shown, the old error is hidden,
            // and rows and cache are cleared so no stale data appears while waiting.
            LoadingOverlay.Visibility = Visibility.Visible;
            ErrorPanel.Visibility = Visibility.Collapsed;
            Rankings.Clear();
            _dataContainer = null;

            // A new token for each load, so cancelling one load never affects a later one.
            _cts = new CancellationTokenSource();

            try
            {
                // A null result is treated as the server being unreachable, while thrown
                // exceptions go to the catch blocks below.
                var data = await RegisterApiClient.GetRankingAsync(_cts.Token);
                if (data != null)
                {
                    _dataContainer = data;
                    
                    // Maps the remembered tab name back to its button so the highlight matches. A
                    // name not listed here falls back to the Level button.
                    Button activeTabButton = TabLevel;
                    if (_activeTabName == "Divine") activeTabButton = TabDivine;
                    else if (_activeTabName == "Gold") activeTabButton = TabGold;
                    else if (_activeTabName == "Legions") activeTabButton = TabLegion;
                    else if (_activeTabName == "Eudemons") activeTabButton = TabEudemon;
                    else if (_activeTabName == "DivineEudemons") activeTabButton = TabDivineEudemon;
                    else if (_activeTabName == "FactionWar") activeTabButton = TabFaction;

                    // Reapplies the tab the user was on, which fills Rankings from the data just
                    // downloaded.
                    SwitchTab(_activeTabName, activeTabButton);
                    
                    // The timestamp uses the local clock at the moment the data was applied.
                    LastUpdatedText.Text = $"Updated at {DateTime.Now:HH:mm:ss}";
                    LoadingOverlay.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // On failure the overlay is hidden and the error panel shown, through
                    // ShowError.
                    ShowError("Cannot connect to server API. Make sure the server website is online.");
                }
            }
            catch (OperationCanceledException)
            {
                // Cancelled when the window is closed
            }
            catch (Exception ex)
            {
                // Any other failure, including HTTP or parse errors, shows the exception's own
                // message in the error panel.
                ShowError("Error: " + ex.Message);
            }
            finally
            {
                // This runs for success, failure and cancellation alike, so the guard is always
                // released and a later refresh can start.
                _isLoading = false;
                _cts?.Dispose();
                _cts = null;
            }
        }

        /// <summary>
        /// Turns a server-relative avatar path into an absolute URL using the API base from
        /// settings. Under standard Uri rules, a path starting with '/' replaces the base's whole
        /// path, one without keeps the base path up to its last '/', and an already absolute URI
        /// replaces the base. A blank path, an invalid base or an unparsable path all give null.
        /// </summary>
        private static string? ResolveAvatarUrl(string? path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            var apiBaseUrl = LauncherSettings.Current.ApiBaseUrl;

            try
            {
                var baseUri = new Uri(apiBaseUrl);
                return new Uri(baseUri, path).AbsoluteUri;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Removes staff tags anywhere in the name and then trims, for example "[PM] Ace" becomes "
        /// Ace" and then "Ace". Null or blank input gives an empty string, not null.
        /// </summary>
        private static string CleanName(string? name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return string.Empty;
            }
            return StaffTagRegex.Replace(name, string.Empty).Trim();
        }

        /// <summary>
        /// Gives the fallback letter shown when no avatar is available. Emoji tokens are stripped
        /// first, so "#12alice" gives "A". A name made only of tokens, such as "#5#7", leaves
        /// nothing and gives "?". Only the first UTF-16 character is used.
        /// </summary>
        private static string GetInitial(string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "?";
            }

            var cleaned = EmojiTokenRegex.Replace(value, string.Empty).Trim();
            if (string.IsNullOrEmpty(cleaned))
            {
                return "?";
            }

            return char.ToUpperInvariant(cleaned[0]).ToString();
        }

        private void SwitchTab(string tabName, Button button)
        {
            // The tab name and highlight are recorded even when no data is loaded yet, so a tab
            // chosen during a download is the one shown afterwards.
            _activeTabName = tabName;
            SetActiveTab(button);

            // The title is updated before the data check, so it changes even while the rows are
            // empty.
            if (WindowTitleText != null)
            {
                WindowTitleText.Text = tabName switch
                {
                    "Level" => "Top Player Rankings",
                    "Divine" => "Top Divine Rankings",
                    "Gold" => "Top Gold Rankings",
                    "Legions" => "Top Legion Rankings",
                    "Eudemons" => "Top Eudemon Rankings",
                    "DivineEudemons" => "Top Divine Eudemon Rankings",
                    "FactionWar" => "Faction War Rankings",
                    _ => "Leaderboard Rankings"
                };
            }

            // The rows are cleared first; without data the method stops here, leaving the list
            // empty.
            Rankings.Clear();
            if (_dataContainer == null) return;

            // The fourth header is reset here so that only the Legions branch gives it text.
            HeaderCol4.Text = "";

            // The three player tabs share a layout: name with avatar, class, and one value column,
            // with the fourth column at zero width.
            if (tabName == "Level")
            {
                Col2Width = new GridLength(180);
                Col3Width = new GridLength(150);
                Col4Width = new GridLength(0);
                HeaderCol1.Text = "PLAYER NAME";
                HeaderCol2.Text = "CLASS";
                HeaderCol3.Text = "LEVEL";
                // Rank is the 1-based position in the list as delivered; no sorting is done here,
                // so the server's order is the ranking.
                int index = 1;
                foreach (var player in _dataContainer.Players)
                {
                    var cleanedName = CleanName(player.Name);
                    Rankings.Add(new RankingDisplayItem
                    {
                        Rank = index,
                        RankDisplay = GetRankSuffix(index),
                        Col1 = cleanedName,
                        Col2 = player.ClassName,
                        Col3 = player.Level.ToString(),
                        Col4 = "",
                        IsWinner = false,
                        IsOnline = player.IsOnline,
                        ShowStatus = true,
                        AvatarUrl = ResolveAvatarUrl(player.AvatarPath),
                        InitialCol1 = GetInitial(cleanedName),
                        InitialCol2 = "",
                        ShowAvatarInCol1 = true,
                        ShowAvatarInCol2 = false
                    });
                    index++;
                }
            }
            else if (tabName == "Divine")
            {
                Col2Width = new GridLength(180);
                Col3Width = new GridLength(150);
                Col4Width = new GridLength(0);
                HeaderCol1.Text = "PLAYER NAME";
                HeaderCol2.Text = "CLASS";
                HeaderCol3.Text = "DIVINE LEVEL";
                int index = 1;
                foreach (var player in _dataContainer.Divine)
                {
                    var cleanedName = CleanName(player.Name);
                    Rankings.Add(new RankingDisplayItem
                    {
                        Rank = index,
                        RankDisplay = GetRankSuffix(index),
                        Col1 = cleanedName,
                        Col2 = player.ClassName,
                        Col3 = player.Level.ToString(),
                        Col4 = "",
                        IsWinner = false,
                        IsOnline = player.IsOnline,
                        ShowStatus = true,
                        AvatarUrl = ResolveAvatarUrl(player.AvatarPath),
                        InitialCol1 = GetInitial(cleanedName),
                        InitialCol2 = "",
                        ShowAvatarInCol1 = true,
                        ShowAvatarInCol2 = false
                    });
                    index++;
                }
            }
            else if (tabName == "Gold")
            {
                Col2Width = new GridLength(180);
                Col3Width = new GridLength(150);
                Col4Width = new GridLength(0);
                HeaderCol1.Text = "PLAYER NAME";
                HeaderCol2.Text = "CLASS";
                HeaderCol3.Text = "GOLD";
                int index = 1;
                foreach (var player in _dataContainer.Gold)
                {
                    var cleanedName = CleanName(player.Name);
                    Rankings.Add(new RankingDisplayItem
                    {
                        Rank = index,
                        RankDisplay = GetRankSuffix(index),
                        Col1 = cleanedName,
                        Col2 = player.ClassName,
                        Col3 = player.Gold.ToString("N0"),
                        Col4 = "",
                        IsWinner = false,
                        IsOnline = player.IsOnline,
                        ShowStatus = true,
                        AvatarUrl = ResolveAvatarUrl(player.AvatarPath),
                        InitialCol1 = GetInitial(cleanedName),
                        InitialCol2 = "",
                        ShowAvatarInCol1 = true,
                        ShowAvatarInCol2 = false
                    });
                    index++;
                }
            }
            else if (tabName == "Legions")
            {
                // Legions is the only layout with four visible columns: name, leader, funds and
                // member count.
                Col2Width = new GridLength(160);
                Col3Width = new GridLength(120);
                Col4Width = new GridLength(80);
                HeaderCol1.Text = "LEGION NAME";
                HeaderCol2.Text = "LEADER";
                HeaderCol3.Text = "FUNDS";
                HeaderCol4.Text = "MEMBERS";
                int index = 1;
                foreach (var legion in _dataContainer.Legions)
                {
                    var cleanedLegion = CleanName(legion.Name);
                    var cleanedLeader = CleanName(legion.LeaderName);
                    // The avatar and initial belong to the leader column, and IsWinner comes from
                    // the legion itself; no other tab sets it.
                    Rankings.Add(new RankingDisplayItem
                    {
                        Rank = index,
                        RankDisplay = GetRankSuffix(index),
                        Col1 = cleanedLegion,
                        Col2 = cleanedLeader,
                        Col3 = legion.Fund.ToString("N0"),
                        Col4 = legion.Members.ToString(),
                        IsWinner = legion.IsWinner,
                        IsOnline = legion.IsOnline,
                        ShowStatus = true,
                        AvatarUrl = ResolveAvatarUrl(legion.AvatarPath),
                        InitialCol1 = "",
                        InitialCol2 = GetInitial(cleanedLeader),
                        ShowAvatarInCol1 = false,
                        ShowAvatarInCol2 = true
                    });
                    index++;
                }
            }
            else if (tabName == "Eudemons")
            {
                Col2Width = new GridLength(180);
                Col3Width = new GridLength(150);
                Col4Width = new GridLength(0);
                HeaderCol1.Text = "EUDEMON NAME";
                HeaderCol2.Text = "OWNER";
                HeaderCol3.Text = "STARS";
                int index = 1;
                foreach (var eudemon in _dataContainer.Eudemons)
                {
                    var cleanedEudemon = CleanName(eudemon.Name);
                    var cleanedOwner = CleanName(eudemon.OwnerName);
                    // For eudemon rows the avatar and initial sit beside the owner column, not the
                    // eudemon name.
                    Rankings.Add(new RankingDisplayItem
                    {
                        Rank = index,
                        RankDisplay = GetRankSuffix(index),
                        Col1 = cleanedEudemon,
                        Col2 = cleanedOwner,
                        Col3 = $"{eudemon.Level} Lv ({eudemon.Star}★)",
                        Col4 = "",
                        IsWinner = false,
                        IsOnline = eudemon.IsOnline,
                        ShowStatus = true,
                        AvatarUrl = ResolveAvatarUrl(eudemon.AvatarPath),
                        InitialCol1 = "",
                        InitialCol2 = GetInitial(cleanedOwner),
                        ShowAvatarInCol1 = false,
                        ShowAvatarInCol2 = true
                    });
                    index++;
                }
            }
            else if (tabName == "DivineEudemons")
            {
                Col2Width = new GridLength(180);
                Col3Width = new GridLength(150);
                Col4Width = new GridLength(0);
                HeaderCol1.Text = "EUDEMON NAME";
                HeaderCol2.Text = "OWNER";
                HeaderCol3.Text = "DIVINE LEVEL";
                int index = 1;
                foreach (var eudemon in _dataContainer.DivineEudemons)
                {
                    var cleanedEudemon = CleanName(eudemon.Name);
                    var cleanedOwner = CleanName(eudemon.OwnerName);
                    Rankings.Add(new RankingDisplayItem
                    {
                        Rank = index,
                        RankDisplay = GetRankSuffix(index),
                        Col1 = cleanedEudemon,
                        Col2 = cleanedOwner,
                        Col3 = eudemon.Level.ToString(),
                        Col4 = "",
                        IsWinner = false,
                        IsOnline = eudemon.IsOnline,
                        ShowStatus = true,
                        AvatarUrl = ResolveAvatarUrl(eudemon.AvatarPath),
                        InitialCol1 = "",
                        InitialCol2 = GetInitial(cleanedOwner),
                        ShowAvatarInCol1 = false,
                        ShowAvatarInCol2 = true
                    });
                    index++;
                }
            }
            else if (tabName == "FactionWar")
            {
                // Only the map/zone and winner columns are left; columns three and four are given
                // zero width.
                Col2Width = new GridLength(200);
                Col3Width = new GridLength(0);
                Col4Width = new GridLength(0);
                HeaderCol1.Text = "MAP / ZONE";
                HeaderCol2.Text = "WINNER";
                HeaderCol3.Text = "";
                
                // Nested rows are flattened: the index runs across all maps, so two maps with 3
                // and 2 zones produce ranks 1 to 5, and each label reads "Map - Zone".
                int index = 1;
                foreach (var row in _dataContainer.FactionWar)
                {
                    foreach (var entry in row.Entries)
                    {
                        var cleanedWinner = CleanName(entry.Winner);
                        Rankings.Add(new RankingDisplayItem
                        {
                            Rank = index,
                            RankDisplay = GetRankSuffix(index),
                            Col1 = $"{row.Map} - {entry.Zone}",
                            Col2 = cleanedWinner,
                            Col3 = "",
                            Col4 = "",
                            IsWinner = false,
                            IsOnline = false,
                            ShowStatus = false,
                            AvatarUrl = ResolveAvatarUrl(entry.AvatarPath),
                            InitialCol1 = "",
                            InitialCol2 = GetInitial(cleanedWinner),
                            ShowAvatarInCol1 = false,
                            ShowAvatarInCol2 = true
                        });
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Builds new brushes on each call. The inactive background is white at alpha 0x1A, about
        /// 10%, and the inactive text is white at alpha 0x80, about 50%. Every one of the seven tab
        /// buttons is reset before the given one is highlighted, so exactly one appears active when
        /// the argument is one of them.
        /// </summary>
        private void SetActiveTab(Button activeTab)
        {
            var activeBrush = new SolidColorBrush(Color.FromRgb(0xFF, 0x6A, 0x2D));
            var activeForeground = Brushes.White;
            var inactiveBrush = new SolidColorBrush(Color.FromArgb(0x1A, 0xFF, 0xFF, 0xFF));
            var inactiveForeground = new SolidColorBrush(Color.FromArgb(0x80, 0xFF, 0xFF, 0xFF));

            // Reset all tabs to inactive
            TabLevel.Background = inactiveBrush;
            TabLevel.Foreground = inactiveForeground;

            TabDivine.Background = inactiveBrush;
            TabDivine.Foreground = inactiveForeground;

            TabGold.Background = inactiveBrush;
            TabGold.Foreground = inactiveForeground;

            TabLegion.Background = inactiveBrush;
            TabLegion.Foreground = inactiveForeground;

            TabEudemon.Background = inactiveBrush;
            TabEudemon.Foreground = inactiveForeground;

            TabDivineEudemon.Background = inactiveBrush;
            TabDivineEudemon.Foreground = inactiveForeground;

            TabFaction.Background = inactiveBrush;
            TabFaction.Foreground = inactiveForeground;

            // Activate chosen tab
            activeTab.Background = activeBrush;
            activeTab.Foreground = activeForeground;
        }

        /// <summary>
        /// The overlay is hidden so that the error panel, which it would otherwise cover, can be
        /// seen.
        /// </summary>
        private void ShowError(string message)
        {
            ErrorText.Text = message;
            ErrorPanel.Visibility = Visibility.Visible;
            LoadingOverlay.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Ranks ending in 1, 2 or 3 get "st", "nd" or "rd" (11 to 13 excepted) and every other rank gets "th", e.g. 22 becomes "22nd".
        /// </summary>
        private static string GetRankSuffix(int rank)
        {
            // Ranks whose last two digits are 11–13 are forced to 0 so they take "th". Tracing two
            // cases: 112 % 100 = 12 gives 0 and "112th", while 101 % 100 = 1 and 101 % 10 = 1 give
            // "101st".
            return (rank % 100 is 11 or 12 or 13 ? 0 : rank % 10) switch
            {
                1 => rank + "st",
                2 => rank + "nd",
                3 => rank + "rd",
                _ => rank + "th"
            };
        }
    }

    /// <summary>
    /// Unified rankings item for binding generic rankings values.
    /// </summary>
    public sealed class RankingDisplayItem
    {
        /// <summary>
        /// Numeric rank, kept next to its formatted text in RankDisplay.
        /// </summary>
        public int Rank { get; set; }
        public string RankDisplay { get; set; } = "";
        /// <summary>
        /// What each generic column means depends on the tab that built the row; unused columns
        /// hold empty strings.
        /// </summary>
        public string Col1 { get; set; } = "";
        public string Col2 { get; set; } = "";
        public string Col3 { get; set; } = "";
        public string Col4 { get; set; } = "";
        /// <summary>
        /// Only Legions rows can set this to true.
        /// </summary>
        public bool IsWinner { get; set; }
        public bool IsOnline { get; set; }
        /// <summary>
        /// False only for FactionWar rows; every other tab shows the online status.
        /// </summary>
        public bool ShowStatus { get; set; }

        // Avatar support
        public string? AvatarUrl { get; set; }
        /// <summary>
        /// Fallback letter for the column that shows the avatar. Rows built here fill only the one
        /// that matches their ShowAvatar flag.
        /// </summary>
        public string InitialCol1 { get; set; } = "";
        public string InitialCol2 { get; set; } = "";
        /// <summary>
        /// In every row built by SwitchTab exactly one of these is true: Col1 for the player tabs,
        /// Col2 for legion, eudemon and faction rows.
        /// </summary>
        public bool ShowAvatarInCol1 { get; set; }
        public bool ShowAvatarInCol2 { get; set; }
    }

    /// <summary>
    /// Attached property that turns a string of `#NNN` emoji shortcodes into Chronicles
    /// emoji images inside a TextBlock's <c>Inlines</c>. Tokens whose image cannot be
    /// built are rendered as literal text so they stay legible.
    /// </summary>
    public static class EmojiHelper
    {
        /// <summary>
        /// Attached "Text" property with a null default; each change runs OnTextChanged, which
        /// rebuilds the target's inlines.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached(
                "Text",
                typeof(string),
                typeof(EmojiHelper),
                new PropertyMetadata(null, OnTextChanged));

        /// <summary>
        /// The same one-to-three-digit token pattern that RankingWindow uses, so the initials and
        /// the emoji rendering agree on what counts as a token.
        /// </summary>
        private static readonly Regex EmojiTokenRegex =
            new Regex(@"#\d{1,3}", RegexOptions.Compiled);

        public static string? GetText(DependencyObject obj)
        {
            return (string?)obj.GetValue(TextProperty);
        }

        public static void SetText(DependencyObject obj, string? value)
        {
            obj.SetValue(TextProperty, value);
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only TextBlocks are handled; on any other element the value is stored but nothing is
            // rendered.
            if (d is not TextBlock textBlock)
            {
                return;
            }

            // Inlines are cleared first, so a null or empty value leaves the TextBlock blank
            // instead of showing old content.
            textBlock.Inlines.Clear();

            if (e.NewValue is not string source || string.IsNullOrEmpty(source))
            {
                return;
            }

            // The API base is read on every change, so emoji URLs follow the current settings.
            var apiBaseUrl = LauncherSettings.Current.ApiBaseUrl;
            var matches = EmojiTokenRegex.Matches(source);
            var lastIndex = 0;

            // Text between tokens becomes plain Runs, and lastIndex marks the end of the previous
            // token. For example "Hi #12!" gives Run "Hi ", an image for 12, then Run "!".
            foreach (Match match in matches)
            {
                if (match.Index > lastIndex)
                {
                    textBlock.Inlines.Add(new Run(source.Substring(lastIndex, match.Index - lastIndex)));
                }

                // Substring(1) drops the '#'. Parsing as an integer drops leading zeros, so "#007"
                // requests code 7.
                if (int.TryParse(match.Value.Substring(1), out var code))
                {
                    try
                    {
                        var bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        // The image path is images/emojis/{code}/1.png relative to the API base.
                        // An invalid base makes the Uri constructor throw, and the catch below
                        // then writes the token as text.
                        bitmap.UriSource = new Uri(new Uri(apiBaseUrl), $"images/emojis/{code}/1.png");
                        // OnLoad loads the image fully when it is first loaded instead of reading
                        // it on demand.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.EndInit();

                        // A 16×16 image sits inline with the text. The -2 bottom margin lowers it
                        // slightly so it lines up with the surrounding letters.
                        var image = new Image
                        {
                            Source = bitmap,
                            Width = 16,
                            Height = 16,
                            Margin = new Thickness(2, 0, 2, -2),
                            VerticalAlignment = VerticalAlignment.Center
                        };
                        textBlock.Inlines.Add(new InlineUIContainer(image));
                    }
                    catch
                    {
                        // When the image cannot be built, the original token text, such as "#12",
                        // is shown instead.
                        textBlock.Inlines.Add(new Run(match.Value));
                    }
                }
                else
                {
                    textBlock.Inlines.Add(new Run(match.Value));
                }

                // Moving past the token makes the next gap, or the trailing text, start right
                // after it.
                lastIndex = match.Index + match.Length;
            }

            // Any text after the last token, or the whole string when there are no tokens, is
            // added as a final Run.
            if (lastIndex < source.Length)
            {
                textBlock.Inlines.Add(new Run(source.Substring(lastIndex)));
            }
        }
    }
}
