using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// J17, J18, J19 (unpaid), J21, J22, J23 and J24: the holiday event, the milestone wheel, the
    /// subscription offer, the ads, the settings, the event log and the debug window, each reached
    /// from the lobby (or the start) by the player's clicks.
    /// </summary>
    public class ExtrasTests
    {
        private const string ToLobby = "wait 8; tap; wait 3; ";
        private const string SetMenu = "CommonFront/Menu/Set/Button/skeletonRoot/root/All/button";

        /// <summary>A data folder past the first start and the tutorial, so the next start loads the lobby.</summary>
        internal static GameRun PastTutorial(bool seenLobby = false)
        {
            var run = new GameRun();
            run.Play("wait 1");
            run.SetPref("IsPlayedTutorial", 1);
            if (seenLobby) run.Play(ToLobby);
            return run;
        }

        internal static long Gold(GameRun run)
        {
            return (long)run.Scalar("player.db", "SELECT Gold FROM PlayerInfo WHERE ID = 1");
        }

        private static string After(string output, string command)
        {
            return output.Substring(output.LastIndexOf("> " + command, StringComparison.Ordinal));
        }

        // J24: F1 opens the window; its buttons write props, a three-star score and the open stage.
        [Fact]
        public void DebugWindowOnF1AddsPropsGivesThreeStarsAndOpensALevel()
        {
            using (GameRun run = PastTutorial())
            {
                string output = run.Play(ToLobby + "gui 更新 | 道具ID:=20200001 | 道具数量:=9; " +
                    "key F1; gui 更新 | 道具ID:=x20200001 | 道具数量:=9; gui 更新 | 道具ID:=20200001 | 道具数量:=7; " +
                    "gui 三星 | 关卡ID:=10010002; gui 更新; gui 星球 | 关卡ID:=10010003; gui 开启");
                Assert.DoesNotContain("Error: ", output.Replace("Error: connect server error 0", "").Replace("Error: server error 0", ""));
                Assert.Equal(7L, run.Scalar("player.db", "SELECT Count FROM ItemData WHERE ItemID = 20200001"));
                // The star score is the level's third star score plus one.
                Assert.Equal(11001L, run.Scalar("player.db", "SELECT highscore FROM Highscore WHERE stage_id = 10010002"));
                Assert.Equal(10010003L, run.Scalar("player.db", "SELECT stage FROM PlayerInfo WHERE ID = 1"));
            }
        }

        // J24: Reset clears the prefs and quits.
        [Fact]
        public void DebugResetClearsThePrefsAndQuits()
        {
            using (GameRun run = PastTutorial())
            {
                string output = run.Play(ToLobby + "key F1; gui 重置; gui Reset; show");
                Assert.Contains("Application.Quit", output);
                Assert.DoesNotContain("> show", output);
                Assert.Null(run.Prefs["IsPlayedTutorial"]);
            }
        }
        // J23: offline the events stay cached in the LogCache table.
        [Fact]
        public void OfflineTheEventLogIsKeptInTheCache()
        {
            using (var run = new GameRun())
            {
                string output = run.Play("wait 8");
                Assert.Contains("connect server error 0", output);
                Assert.DoesNotContain("EventTracker: upload", output);
                Assert.Equal(1L, run.Scalar("player.db", "SELECT count(*) FROM LogCache WHERE Action = 'Funel_EndSplash'"));
                Assert.Equal(1L, run.Scalar("player.db", "SELECT count(*) FROM LogCache WHERE Action = 'Funel_StartLoading'"));
                string json = (string)run.Scalar("player.db", "SELECT JsonData FROM LogCache WHERE Action = 'Funel_StartLoading'");
                Assert.Equal("1002", (string)JObject.Parse(json)["game_id"]);
            }
        }

        // J23: a second start on the same day keeps the login streak.
        [Fact]
        public void ASecondStartTheSameDayKeepsTheLoginStreak()
        {
            using (var run = new GameRun())
            {
                run.Play("wait 8; tap; wait 1");
                run.SetPref("ConsistentLogin", 2);
                run.Play("wait 8; tap; wait 1");
                Assert.Equal(2, (int)run.Prefs["ConsistentLogin"]);
            }
        }

        // J23: online (the ping passes) the cached events are posted to the log server and removed.
        [Fact]
        public void OnlineTheCachedEventsArePostedAndCleared()
        {
            var received = new List<string>();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var server = new Thread(() => Answer200(listener, received)) { IsBackground = true };
            server.Start();
            using (var run = new GameRun())
            {
                string map = "console.firebase.google.com=127.0.0.1:" + port + ",log.server.example=127.0.0.1:" + port;
                string output = run.Play("wait 8", map);
                Assert.Contains("connect server ok 200", output);
                Assert.Contains("EventTracker: upload done", output);
                lock (received)
                {
                    Assert.Contains(received, r => r.StartsWith("POST /log/upload") && r.Contains("event=Funel_StartLoading") && r.Contains("game_id=1002")
                        && r.Contains("playerId=headless-device")); // nobody signed in: the device id
                }
                Assert.Equal(0L, run.Scalar("player.db", "SELECT count(*) FROM LogCache WHERE Action IN ('Funel_EndSplash', 'Funel_StartLoading')"));
            }
            listener.Stop();
        }

        internal static void Answer200(TcpListener listener, List<string> received)
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        var buffer = new byte[8192];
                        var text = new StringBuilder();
                        stream.ReadTimeout = 2000;
                        try
                        {
                            do
                            {
                                int n = stream.Read(buffer, 0, buffer.Length);
                                if (n <= 0) break;
                                text.Append(Encoding.UTF8.GetString(buffer, 0, n));
                            } while (!Complete(text.ToString()));
                        }
                        catch (IOException) { }
                        lock (received) received.Add(text.ToString());
                        byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private static bool Complete(string request)
        {
            int end = request.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            if (end < 0) return false;
            int length = 0;
            foreach (string line in request.Substring(0, end).Split("\r\n"))
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15).Trim());
            return Encoding.UTF8.GetByteCount(request) - end - 4 >= length;
        }

        // J18: a reached milestone opens the wheel of items and their counts; the spin claims its prize
        // once, through ClaimUtil.ClaimWheelItem. Seed 13 lands on the Astronaut (20400001), a design
        // already owned here, which pays half its price (500) in gold through the reward window.
        [Fact]
        public void MilestoneWheelPaysItsPrizeOnce()
        {
            using (GameRun run = PastTutorial())
            {
                const string stone = "Planet/MapCanvas/MapScroll/Panel/Item/LevelMap/MileStone/Item_stone(Clone)";
                const string planet = "Planet/PlanetScroll/Panel/Item_chapter(Clone)";
                // Below the milestone's level (10010003) the stone opens nothing.
                string before = run.Play(ToLobby + "click " + planet + "; wait 6; click " + stone + "; wait 1; show Wheel");
                Assert.Contains("Host: no active object at Wheel", before);
                run.Play(ToLobby + "key F1; gui 星球 | 关卡ID:=10010003; gui 开启");
                run.Scalar("player.db", "INSERT INTO ItemData (itemID, Count, isTemp) VALUES ($0, 1, 0)", 20400001);
                long gold = Gold(run);
                run.Seed = "13";
                string output = run.Play(ToLobby + "click " + planet + "; wait 6; click " + stone + "; wait 1; show Wheel/animator/root/Wheel; " +
                    "click Wheel/animator/root/Button_spin; wait 5; show WheelReward; click WheelReward/Button_ok; wait 3; " +
                    "click " + stone + "; wait 1; show Wheel/animator");
                string wheel = After(output, "show Wheel/animator/root/Wheel");
                Assert.Contains("Image_item [image: coin]", wheel);
                Assert.Contains("Text_count [text: 1000]", wheel);
                Assert.Contains("Image_item [image: figure_1]", wheel);
                Assert.Contains("Text_coin [text: 250]", After(output, "show WheelReward"));
                Assert.Equal(gold + 250, Gold(run));
                Assert.Equal(1L, run.Scalar("player.db", "SELECT sum(Count) FROM ItemData WHERE itemID = 20400001"));
                Assert.Equal(10010003L, run.Scalar("player.db", "SELECT UnlockLevel FROM MileStoneData"));
                Assert.True((long)run.Scalar("player.db", "SELECT LotteryTime FROM MileStoneData") > 0);
                // Played: the stone no longer opens the wheel (the window stays hidden).
                Assert.Contains("Host: no active object at Wheel/animator", After(output, "show Wheel/animator"));
            }
        }

        // J21: the rewarded video pays 1000 gold; past the daily cap the no-ad window shows instead.
        [Fact]
        public void RewardedVideoPaysAndTheDailyCapStopsIt()
        {
            using (GameRun run = PastTutorial(true))
            {
                long gold = Gold(run);
                string output = run.Play(ToLobby + "click Planet/Button_ad; wait 1; click Planet/Button_ad; wait 1; click Planet/Button_ad; wait 1; " +
                    "click Planet/Button_ad; wait 1; click Planet/Button_ad; wait 3; click Planet/Button_ad; wait 1; show ADLimitPanel");
                Assert.Equal(5, (int)run.Prefs["AD_PLAY_COUNT"]);
                Assert.Equal(gold + 5000, Gold(run));
                Assert.Equal(5L, run.Scalar("player.db", "SELECT Count FROM AchievementData WHERE ID = 18"));
                string last = After(output, "click Planet/Button_ad");
                Assert.DoesNotContain("Ad Finished", last);
                Assert.Contains("Text_overcount", last);
                Assert.DoesNotContain("Text_noad", last);
            }
        }

        // J22: the sound and music switches are saved and the music obeys; options and guide open.
        [Fact]
        public void SettingsSwitchesAreSavedAndTheMusicObeys()
        {
            using (GameRun run = PastTutorial())
            {
                string output = run.Play(ToLobby + "click CommonFront/Menu/Set; wait 1; click " + SetMenu + "/1/Button_1music; click " + SetMenu + "/2/Button_2sound; " +
                    "click " + SetMenu + "/3/Button_3set; wait 1; click ServicePanel/animator/root/PolicyBTN; click ServicePanel/animator/root/Button_close; " +
                    "click " + SetMenu + "/4/Button_4guide; wait 1; click Guide/RightBtn; show Guide");
                Assert.Equal(0, (int)run.Prefs["MusicSwitch"]);
                Assert.Equal(0, (int)run.Prefs["SoundSwitch"]);
                Assert.Contains("Application.OpenURL", output);
                string guide = After(output, "show Guide");
                Assert.Contains("Page_2", guide);
                Assert.DoesNotContain("Page_1", guide);
                // Switching music back on is saved too.
                run.Play(ToLobby + "click CommonFront/Menu/Set; wait 1; click " + SetMenu + "/1/Button_1music");
                Assert.Equal(1, (int)run.Prefs["MusicSwitch"]);
                Assert.Equal(0, (int)run.Prefs["SoundSwitch"]);
            }
        }

        // J19 unpaid: the offer goes to billing, which cancels; no reward, no subscriber.
        [Fact]
        public void SubscriptionUnpaidPaysNoReward()
        {
            using (GameRun run = PastTutorial(true))
            {
                long gold = Gold(run);
                string output = run.Play(ToLobby + "click Shop/animator/root/Subscribe/Button; wait 2");
                Assert.Contains("Billing: purchase tripeaks.subscription Cancelled", output);
                Assert.Equal(gold, Gold(run));
                Assert.Equal(0, (int)run.Prefs["LDD_IsSubscriber"]);
                Assert.Equal(0L, run.Scalar("player.db", "SELECT SubscribeCounts FROM PlayerInfo WHERE ID = 1"));
            }
        }

        internal static void SetFestival(GameRun run, long start, long end, long last)
        {
            JObject prefs = run.Prefs;
            prefs["FestivalTime"] = new JObject { ["StartTime"] = start + "", ["EndTime"] = end + "", ["LastTime"] = last + "" }.ToString(Newtonsoft.Json.Formatting.None);
            File.WriteAllText(Path.Combine(run.DataDir, "playerprefs.json"), prefs.ToString());
        }

        // J17: inside its time window the event pops its guide and lists its tools; while gifts
        // are left a planet's row offers Go and no Reset.
        [Fact]
        public void HolidayEventOpensInItsWindowWithGoWhileGiftsAreLeft()
        {
            using (GameRun run = PastTutorial(true))
            {
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                SetFestival(run, now - 3600, now + 86400, now + 172800);
                string output = run.Play(ToLobby + "show Holiday; click Holiday/animator/root/Button_go; wait 2; show " + HolidayItem);
                Assert.Contains("Button_go", After(output, "show Holiday"));
                string item = After(output, "show " + HolidayItem);
                Assert.Contains("Text_process [text: 0/2]", item);
                Assert.Contains("Button_go", item);
                Assert.DoesNotContain("Button_reset", item);
            }
        }

        private const string HolidayItem = "HolidayPanel/animator/TaskPanel/TaskScroll/Panel/GoldItem0";

        /// <summary>The seconds left that the top bar's festival icon shows.</summary>
        private static int FestivalSeconds(string shown)
        {
            int start = shown.IndexOf("Text_timer [text: ") + 18;
            return (int)TimeSpan.Parse(shown.Substring(start, shown.IndexOf(']', start) - start)).TotalSeconds;
        }

        // J17: the top bar's festival countdown loses one second a second, after the map button is
        // pressed again and again and after a level played (whose scene reloads the bar).
        [Fact]
        public void TheFestivalCountdownKeepsTimeAfterTheMapButtonAndALevel()
        {
            using (GameRun run = PastTutorial(true))
            {
                SetFestival(run, GameRun.Now - 3600, GameRun.Now + 7200, GameRun.Now + 172800);
                const string show = "show CommonFront/ScorllList";
                int left = FestivalSeconds(run.Send(ToLobby + "click EmailBox/animator/root/Button_close; wait 1; "
                    + "click CommonFront/Menu/Button_Map; click CommonFront/Menu/Button_Map; " + show));
                Assert.InRange(left - FestivalSeconds(run.Send("wait 10; " + show)), 9, 11);
                left = FestivalSeconds(run.Send("click Planet/PlanetScroll/Panel/Item_chapter(Clone); wait 3; "
                    + "click Planet/MapCanvas/MapScroll/Panel/Item/LevelMap/Maps/game_level(Clone); wait 2; click PlayBoard/animator/Level_Info/Button_Play; wait 5; "
                    + "click Canvas/UIAboveTheCard/TopRight/Exit; wait 2; click QuitTool/animator/root/QuitProp/Button_yes; wait 5; "
                    + "click Fail/animator/root/Level_Info/Button_Close; wait 5; " + show));
                Assert.InRange(left - FestivalSeconds(run.Send("wait 10; " + show)), 9, 11);
            }
        }

        // J17: quitting the last level that holds a gift takes its marker and gives no tool; with
        // the tools short, the row offers only the Reset. The first Reset asks, costs its gold, puts
        // the gifts back and saves "don't ask again"; the next one costs the gold at once.
        [Fact]
        public void LosingTheLastGiftOffersTheResetWhichAsksFirstAndThenCostsGoldAtOnce()
        {
            using (var run = new GameRun())
            {
                PropTests.Player(run, 10010007, 30000002, 1);
                SetFestival(run, GameRun.Now - 3600, GameRun.Now + 86400, GameRun.Now + 172800);
                run.Scalar("player.db", "INSERT INTO Festival VALUES ($0, $1, $2, 0)", 10010000, "10010001|10010002|10010003|10010004|10010005|10010006|10010007", "1|1|1|1|1|1|0");
                PropTests.Enter(run, 1, 7);
                run.Send("click Canvas/UIAboveTheCard/TopRight/Exit; wait 2; click QuitTool/animator/root/QuitProp/Button_yes; wait 5");
                run.Quit();
                Assert.Equal("1|1|1|1|1|1|1", run.Scalar("player.db", "SELECT State FROM Festival WHERE ID = 10010000"));
                Assert.Equal(1L, run.Scalar("player.db", "SELECT Count FROM ItemData WHERE itemID = 30000002"));
                long gold = Gold(run);

                const string level7 = "Planet/MapCanvas/MapScroll/Panel/Item/LevelMap/Maps/game_level(Clone)#6";
                string output = run.Play(ToLobby + "click EmailBox/animator/root/Button_close; wait 1; click Planet/PlanetScroll/Panel/Item_chapter(Clone); wait 3; show " + level7 + "; "
                    + "click CommonFront/ScorllList/Board/2; wait 2; show " + HolidayItem + "; "
                    + "click " + HolidayItem + "/Button_reset; wait 1; show Reset; click Reset/animator/root/Button_hint; click Reset/animator/root/Button_yes; wait 1");
                string map = After(output, "show " + level7), item = After(output, "show " + HolidayItem);
                Assert.DoesNotContain("Event [image", map.Substring(0, map.IndexOf("> click")));
                item = item.Substring(0, item.IndexOf("> click"));
                Assert.Contains("Button_reset", item);
                Assert.DoesNotContain("Button_go", item);
                Assert.Contains("Text_gold [text: 200]", After(output, "show Reset"));
                Assert.Equal(gold - 200, Gold(run));
                Assert.Equal(1, (int)run.Prefs["LDD_ResetHintShow"]);
                // The gifts are back.
                Assert.Equal("0|0|0|0|0|0|0", run.Scalar("player.db", "SELECT State FROM Festival WHERE ID = 10010000"));

                run.Scalar("player.db", "UPDATE Festival SET State = $0 WHERE ID = 10010000", "1|1|1|1|1|1|1");
                output = run.Play(ToLobby + "click EmailBox/animator/root/Button_close; wait 1; click CommonFront/ScorllList/Board/2; wait 2; click " + HolidayItem + "/Button_reset; wait 1; show Reset");
                Assert.Contains("Host: no active object at Reset", output);
                Assert.Equal(gold - 400, Gold(run));
            }
        }

        // J17: with both planets' tools collected, two boxes opened within half a second give the
        // Santa gift once.
        [Fact]
        public void TwoBoxesOpenedAtOnceGiveTheSantaGiftOnce()
        {
            using (GameRun run = PastTutorial())
            {
                SetFestival(run, GameRun.Now - 3600, GameRun.Now + 86400, GameRun.Now + 172800);
                run.Scalar("player.db", "INSERT INTO ItemData (itemID, Count, isTemp) VALUES (30000002, 2, 0), (30000003, 2, 0)");
                run.Scalar("player.db", "INSERT INTO Festival VALUES (10010000, '10010001', '1', 0), (10020000, '10020001', '1', 0)");
                string output = run.Play(ToLobby + "click EmailBox/animator/root/Button_close; wait 1; click CommonFront/ScorllList/Board/2; wait 2; "
                    + "click HolidayPanel/animator/Button_1; wait 0.2; click HolidayPanel/animator/Button_2; wait 5");
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, "count,1000,from,Santa"));
            }
        }

        // J17: outside the window (the stored default, long past) the guide does not pop.
        [Fact]
        public void HolidayEventStaysShutOutsideItsWindow()
        {
            using (GameRun run = PastTutorial())
            {
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                SetFestival(run, now + 86400, now + 2 * 86400, now + 3 * 86400);
                string output = run.Play(ToLobby + "show Holiday");
                Assert.Contains("Host: no active object at Holiday", output);
                Assert.Null(run.Prefs["LDD_FestActiveTime"]);
            }
        }
    }
}
