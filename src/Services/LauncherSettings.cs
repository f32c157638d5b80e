using System;
using System.IO;
using System.Text.Json;

namespace ChroniclesLauncher.Services
{
    /// <summary>
    /// Launcher settings, read once from appsettings.json beside the program. ApiBaseUrl is the
    /// game's server website; it keeps its trailing slash so that relative avatar and emoji paths
    /// resolve under it rather than replacing its last segment.
    /// </summary>
    public sealed class LauncherSettings
    {
        private static readonly Lazy<LauncherSettings> Loaded = new(() =>
            JsonSerializer.Deserialize<LauncherSettings>(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json")))!);

        public static LauncherSettings Current => Loaded.Value;

        public string ApiBaseUrl { get; set; } = "";
    }
}
