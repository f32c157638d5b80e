/*
 * Shows a modal, themed message window whose header tag and OK button colors depend on the dialog
 * kind. The static Show method builds the window, fills in the title and message, applies the
 * colors for the kind, then blocks until the user closes it. Dragging the title bar moves the
 * window, and the OK button closes it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace ChroniclesLauncher
{
    /// <summary>
    /// Show's switch handles Success and Error; any other value gets the Info styling.
    /// </summary>
    public enum ThemedDialogKind { Info, Success, Error }

    public partial class ThemedDialog : Window
    {
        public ThemedDialog() { InitializeComponent(); }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, so the check skips it otherwise.
            if (e.ButtonState == MouseButtonState.Pressed) DragMove();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e) => Close();

        public static void Show(Window owner, string title, string message, ThemedDialogKind kind = ThemedDialogKind.Info)
        {
            var dialog = new ThemedDialog { Owner = owner };
            dialog.HeaderTitleText.Text = title;
            dialog.BodyText.Text = message;
            switch (kind)
            {
                case ThemedDialogKind.Success:
                    dialog.HeaderTagText.Text = "SUCCESS";
                    dialog.HeaderTagText.Foreground = new SolidColorBrush(Color.FromRgb(0x46, 0xDC, 0x78));
                    dialog.OkButton.Background = new SolidColorBrush(Color.FromRgb(0x46, 0xDC, 0x78));
                    // Reusing the background brush makes the border match the fill.
                    dialog.OkButton.BorderBrush = dialog.OkButton.Background;
                    dialog.OkButton.Foreground = new SolidColorBrush(Color.FromRgb(0x05, 0x10, 0x08));
                    break;
                case ThemedDialogKind.Error:
                    dialog.HeaderTagText.Text = "ERROR";
                    dialog.HeaderTagText.Foreground = new SolidColorBrush(Color.FromRgb(0xFF, 0x6B, 0x6B));
                    dialog.OkButton.Background = new SolidColorBrush(Color.FromRgb(0xFF, 0x6B, 0x6B));
                    dialog.OkButton.BorderBrush = dialog.OkButton.Background;
                    // Unlike Success, Error keeps the button's default text color.
                    break;
                default:
                    dialog.HeaderTagText.Text = "INFO";
                    dialog.HeaderTagText.Foreground = new SolidColorBrush(Color.FromRgb(0xFF, 0x6A, 0x2D));
                    break;
            }
            // Blocks the caller until the user presses OK or closes the window.
            dialog.ShowDialog();
        }
    }
}
