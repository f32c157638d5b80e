using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;

namespace ChroniclesLauncher.Services
{
    /// <summary>
    /// Client for the game's server website at <see cref="LauncherSettings.ApiBaseUrl"/>.
    /// </summary>
    public static class RegisterApiClient
    {
        /// <summary>
        /// One instance for the program's lifetime, so repeated refreshes reuse connections.
        /// </summary>
        private static readonly HttpClient Http = new();

        /// <summary>
        /// Fetches every leaderboard in one payload. Returns null when the server can't be reached
        /// or refuses the request, which the window reports as a connection problem. Cancellation
        /// is let through, and a body that is not the payload throws, so the window shows its
        /// message.
        /// </summary>
        public static async Task<RankingContainer?> GetRankingAsync(CancellationToken cancellationToken)
        {
            var url = new Uri(new Uri(LauncherSettings.Current.ApiBaseUrl), "api/ranking");
            try
            {
                using var response = await Http.GetAsync(url, cancellationToken);
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }
                return await response.Content.ReadFromJsonAsync<RankingContainer>(cancellationToken);
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }
    }
}
