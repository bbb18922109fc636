/*
 * Checks the start path through scripted runs: the loading screen offline and with the ping host
 * mapped to a local listener that always answers 200, and which scene the tap loads. SceneAfterTap
 * reads the scene name from the run output after the last tap.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>J1 and J2: the splash, the loading screen offline and online, the tap and the next scene.</summary>
    public class StartTests
    {
        [Fact]
        public void OfflineStartSeedsTheSaleBundleFillsTheBarAndATapLoadsTheTutorial()
        {
            using (var run = new GameRun())
            {
                // No host mapping is passed, so the connection fails with status 0.
                string output = run.Play("wait 8; show Canvas; tap; wait 1; show");
                Assert.Contains("connect server error 0", output);
                Assert.Contains("touchIcon", output);
                Assert.DoesNotContain("logo [image: none fill", output);
                Assert.NotNull(run.Prefs["SaleBundle"]);
                Assert.Equal(1, (int)run.Prefs["OpenGameNum"]);
                Assert.Equal("Tutorial", SceneAfterTap(output));
            }
        }

        [Fact]
        public void AfterTheTutorialATapLoadsTheLobby()
        {
            using (var run = new GameRun())
            {
                run.Play("wait 1");
                // The tutorial is marked as played before the second run, so the tap goes to the
                // lobby.
                run.SetPref("IsPlayedTutorial", 1);
                string output = run.Play("wait 8; tap; wait 1; show");
                Assert.Equal("Lobby", SceneAfterTap(output));
            }
        }

        [Fact]
        public void OnlineStartLogsInWhenThePingsHostAnswers()
        {
            // Port 0 lets the system choose a free port, which is read back from the bound
            // endpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // A background thread does not keep the test process alive if the listener never
            // stops.
            var server = new Thread(() => Answer200(listener)) { IsBackground = true };
            server.Start();
            using (var run = new GameRun())
            {
                // The second argument maps the ping host to the loopback listener's port.
                string output = run.Play("wait 8; show Canvas; tap; wait 1; show", "console.firebase.google.com=127.0.0.1:" + port);
                Assert.Contains("connect server ok 200", output);
                Assert.Contains("touchIcon", output);
                Assert.Equal("Tutorial", SceneAfterTap(output));
                // The online start grants nothing: a new player starts with the new-player gold.
                Assert.Equal(25000L, ExtrasTests.Gold(run));
            }
            // Stopping the listener makes AcceptTcpClient throw SocketException, which ends
            // Answer200's loop.
            listener.Stop();
        }

        /// <summary>
        /// Accepts one connection at a time, reads a single chunk of up to 4096 bytes without
        /// parsing it, replies with an empty 200 response and closes the connection.
        /// </summary>
        internal static void Answer200(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        var buffer = new byte[4096];
                        stream.Read(buffer, 0, buffer.Length);
                        byte[] reply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (SocketException) { }
        }

        private static string SceneAfterTap(string output)
        {
            // The output must contain "> tap". Otherwise LastIndexOf returns -1 and Substring
            // throws.
            string after = output.Substring(output.LastIndexOf("> tap"));
            int at = after.LastIndexOf("Host: scene ");
            // 12 is the length of "Host: scene ". The rest of that line is the scene name, and ""
            // means no scene was reported after the tap.
            return at < 0 ? "" : after.Substring(at + 12).Split('\n')[0].Trim();
        }
    }
}
