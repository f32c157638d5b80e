using ChroniclesLauncher.Services;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace ChroniclesLauncher.Tests
{
    /// <summary>
    /// The fetch as RankingWindow.LoadRankingsAsync calls it, against a listener on 127.0.0.1.
    /// One class, so the tests that point LauncherSettings.Current at their listener run in turn.
    /// </summary>
    public class RegisterApiClientTests
    {
        private const string Payload = """
            {
              "players": [{ "name": "[GM]Ace#12", "className": "Warrior", "level": 135, "isOnline": true, "avatarPath": "images/avatars/1.png" }],
              "divine": [{ "name": "Luna", "className": "Mage", "level": 12 }],
              "gold": [{ "name": "Drake", "className": "Paladin", "gold": 3500000000 }],
              "legions": [{ "name": "Phoenix", "leaderName": "Drake", "fund": 2750000000, "members": 48, "isWinner": true }],
              "eudemons": [{ "name": "Frost Wyrm", "ownerName": "Luna", "level": 120, "star": 8 }],
              "divineEudemons": [{ "name": "Storm Roc", "ownerName": "Kira", "level": 4, "star": 9 }],
              "factionWar": [{ "map": "Desert", "entries": [{ "zone": "North", "winner": "Phoenix" }, { "zone": "South", "winner": "Luna" }] }]
            }
            """;

        [Fact]
        public async Task GetRankingAsync_ReadsEveryLeaderboard()
        {
            using var listener = Serve(HttpStatusCode.OK, Payload);

            var data = await RegisterApiClient.GetRankingAsync(CancellationToken.None);

            Assert.NotNull(data);
            var player = Assert.Single(data.Players);
            Assert.Equal(("[GM]Ace#12", "Warrior", 135, true, "images/avatars/1.png"),
                (player.Name, player.ClassName, player.Level, player.IsOnline, player.AvatarPath));
            Assert.Equal(12, Assert.Single(data.Divine).Level);
            Assert.Equal(3500000000, Assert.Single(data.Gold).Gold);
            var legion = Assert.Single(data.Legions);
            Assert.Equal(("Drake", 2750000000, 48, true), (legion.LeaderName, legion.Fund, legion.Members, legion.IsWinner));
            var eudemon = Assert.Single(data.Eudemons);
            Assert.Equal(("Luna", 120, 8), (eudemon.OwnerName, eudemon.Level, eudemon.Star));
            Assert.Equal("Storm Roc", Assert.Single(data.DivineEudemons).Name);
            var map = Assert.Single(data.FactionWar);
            Assert.Equal("Desert", map.Map);
            Assert.Equal(new[] { "North", "South" }, map.Entries.ConvertAll(e => e.Zone));
        }

        [Fact]
        public async Task GetRankingAsync_NothingListening_ReturnsNull()
        {
            LauncherSettings.Current.ApiBaseUrl = $"http://127.0.0.1:{FreePort()}/";

            Assert.Null(await RegisterApiClient.GetRankingAsync(CancellationToken.None));
        }

        [Fact]
        public async Task GetRankingAsync_NonSuccessStatus_ReturnsNull()
        {
            using var listener = Serve(HttpStatusCode.InternalServerError, Payload);

            Assert.Null(await RegisterApiClient.GetRankingAsync(CancellationToken.None));
        }

        [Fact]
        public async Task GetRankingAsync_BodyNotThePayload_Throws()
        {
            using var listener = Serve(HttpStatusCode.OK, "<html>maintenance</html>");

            await Assert.ThrowsAsync<JsonException>(() => RegisterApiClient.GetRankingAsync(CancellationToken.None));
        }

        [Fact]
        public async Task GetRankingAsync_Cancelled_Throws()
        {
            using var listener = Serve(HttpStatusCode.OK, Payload);

            await Assert.ThrowsAnyAsync<OperationCanceledException>(
                () => RegisterApiClient.GetRankingAsync(new CancellationToken(true)));
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Answers api/ranking with the given status and body, any other path with 404, and points
        /// the settings at itself.
        /// </summary>
        private static HttpListener Serve(HttpStatusCode status, string body)
        {
            var baseUrl = $"http://127.0.0.1:{FreePort()}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            LauncherSettings.Current.ApiBaseUrl = baseUrl;
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    var found = context.Request.Url!.AbsolutePath == "/api/ranking";
                    context.Response.StatusCode = (int)(found ? status : HttpStatusCode.NotFound);
                    await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(body));
                    context.Response.Close();
                }
            });
            return listener;
        }
    }
}
