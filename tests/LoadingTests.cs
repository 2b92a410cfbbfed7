/*
 * Checks loading the level sheet from an http address, a password-protected sheet, unusable
 * locations and the reload button. The nested Server serves files from the test output folder on a
 * free loopback port. AwaitLevels runs frames in real time while the download is pending, and
 * InfoBar reads the top bar's status text. The Play options LevelsLocation and LevelsPassword
 * choose the sheet and password before the Play starts.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    public class LoadingTests
    {
        /// <summary>Serves the test output folder (Resources/, Data/) over http on 127.0.0.1 until disposed.</summary>
        sealed class Server : IDisposable
        {
            readonly HttpListener http = new HttpListener();
            /// <summary>
            /// Root ends with a slash so that relative paths such as "Resources/LevelData.xlsx" can
            /// be appended to it.
            /// </summary>
            public readonly string Root;

            public Server()
            {
                // Port 0 lets the OS pick a free port, which is read back and released for
                // HttpListener to claim.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Root = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
                probe.Stop();
                http.Prefixes.Add(Root);
                http.Start();
                // A background loop serves one request at a time. When Dispose closes the
                // listener, GetContextAsync throws and the loop returns.
                Task.Run(async () =>
                {
                    while (http.IsListening)
                    {
                        HttpListenerContext c;
                        try { c = await http.GetContextAsync(); } catch (Exception) { return; }
                        // The request path is taken relative to AppContext.BaseDirectory; a file
                        // that is not there gets a 404 with an empty body.
                        string file = Path.Combine(AppContext.BaseDirectory, c.Request.Url.AbsolutePath.TrimStart('/'));
                        if (File.Exists(file)) c.Response.OutputStream.Write(File.ReadAllBytes(file));
                        else c.Response.StatusCode = 404;
                        // Closing the response sends it; until then the game's request would stay
                        // pending.
                        c.Response.Close();
                    }
                });
            }

            public void Dispose() { http.Close(); }
        }

        /// <summary>Runs frames in real time until the level sheet's download has ended (loaded or errored).</summary>
        static void AwaitLevels(Play play)
        {
            // The wait is capped at 500 rounds of 10 ms; the assertion after it fails if the
            // download is still pending.
            for (int i = 0; i < 500 && play.GM.LoadingLevelData.XLSXState == XLSXLoading.State.SentRequest; i++)
            {
                Thread.Sleep(10);
                play.Frames(1);
            }
            Assert.NotEqual(XLSXLoading.State.SentRequest, play.GM.LoadingLevelData.XLSXState);
        }

        static string InfoBar(Play play) { return play.Scene.ISet.topBar.text.TextInfoBar.text; }

        [Fact]
        public void LevelSheetDownloadsFromAnHttpUri()
        {
            using Server server = new Server();
            using Play play = new Play(o => o.LevelsLocation = server.Root + "Resources/LevelData.xlsx");
            AwaitLevels(play);
            Assert.Equal("Level Data Loaded", InfoBar(play));
            // All six levels are read, in sheet order.
            Assert.Equal(new[] { "t1", "q1", "e1", "t2", "q2", "e2" }, play.GM.Levels.Select(l => l.LessonID));
            play.Do("click MenuButton");
            play.Do("click Load Level");
            Assert.Contains("[Multiplication Test {NotAttempted}]", play.Show());
            Assert.Empty(play.Errors);
        }

        [Fact]
        public void PasswordProtectedSheetLoadsWithItsPasswordAndErrorsWithAWrongOne()
        {
            using Server server = new Server();
            // The same sheet is opened twice: with its password it loads, and with a wrong one it
            // ends in RequestErrored with the parse-error text.
            foreach (string password in new[] { "mathgame", "wrong" })
            {
                using Play play = new Play(o => { o.LevelsLocation = server.Root + "Data/LevelDataPassword.xlsx"; o.LevelsPassword = password; });
                AwaitLevels(play);
                if (password == "mathgame")
                {
                    Assert.Equal("Level Data Loaded", InfoBar(play));
                    Assert.Equal(new[] { "t1", "q1", "e1", "t2", "q2", "e2" }, play.GM.Levels.Select(l => l.LessonID));
                    Assert.Empty(play.Errors);
                }
                else
                {
                    Assert.Equal(XLSXLoading.State.RequestErrored, play.GM.LoadingLevelData.XLSXState);
                    Assert.Equal("Error While Parsing Excel Level Data.", InfoBar(play));
                    Assert.False(play.GM.LevelSetLoaded);
                    Assert.Contains(play.Errors, e => e.Contains("LevelDataPassword.xlsx"));
                }
            }
        }

        [Fact]
        public void BadLocationsSayNoFileIsSpecifiedAndLoadNoLevels()
        {
            // A missing resource, a string that is not a URI, and an http address to a .csv file
            // are each rejected at once as NoFileSpecified, with no frames needed.
            foreach (string location in new[] { "res://Missing", "not a uri", "http://127.0.0.1:1/LevelData.csv" })
            {
                using Play play = new Play(o => o.LevelsLocation = location);
                Assert.Equal(XLSXLoading.State.NoFileSpecified, play.GM.LoadingLevelData.XLSXState);
                Assert.Equal("No excel specified for loading Level Data", InfoBar(play));
                Assert.False(play.GM.LevelSetLoaded);
                Assert.Contains("LoadingLevelData has invalid set-up.", play.Errors);
                play.Do("click MenuButton");
                play.Do("click Load Level");
                // With no levels loaded, the Load Level panel lists no level rows.
                Assert.DoesNotContain("NotAttempted", play.Show());
            }
        }

        [Fact]
        public void ReloadButtonReloadsBothSheets()
        {
            using Play play = new Play();
            play.Do("click MenuButton");
            play.Do("click Load Level");
            // Cutting the levels to t1 and swapping in a stale title makes both sheets visibly out
            // of date before the reload.
            play.GM.Levels.RemoveAll(l => l.LessonID != "t1");
            play.Scene.Translate.AddTaggedWord(new TagTranslation("#LoadLevel", "Stale", "Stale"));
            play.GM.gui.TranslateUI();
            play.Frames(1);
            string stale = play.Show();
            Assert.StartsWith("== Stale", stale);
            Assert.DoesNotContain("Multiplication Test", stale);

            // One click and one frame bring back both the title translation and all six levels.
            play.Do("click ReloadExcelsButton");
            play.Frames(1);
            string screen = play.Show();
            Assert.StartsWith("== Load Level", screen);
            Assert.Contains("[Multiplication Test {NotAttempted}]", screen);
            Assert.Equal(new[] { "t1", "q1", "e1", "t2", "q2", "e2" }, play.GM.Levels.Select(l => l.LessonID));
            Assert.Empty(play.Errors);
        }

        [Fact]
        public void ReloadKeepsEachSavedPlayOnce()
        {
            using Play play = new Play();
            // Finishing e1 stores one play, and the reload must not add a second copy of it.
            PanelTests.Finish(play, "e1", true);
            PanelTests.Rows(play, "panel");
            play.Do("click ReloadExcelsButton");
            play.Frames(5);
            Assert.Single(PanelTests.Rows(play, "ShowAllHistoryButton"), row => row.StartsWith("4/4 correct"));
            PanelTests.Finish(play, "e1", true);
            // Split gives one piece more than the number of "levelID" occurrences, so 2 means
            // exactly two saved plays: the first and the one just finished.
            Assert.Equal(2, PlayerPrefManager.PlayHistory.Split("levelID").Length - 1);
        }
    }
}
