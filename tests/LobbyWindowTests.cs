/*
 * Lobby window tests that play scripted clicks through the lives, shop, sale, daily gift, mail,
 * profile and achievement windows. They then read the results back from player.db. Each test gets
 * a save from Installed, changes rows with SQL before playing, runs one or more scripts that begin
 * with ToLobby, and checks both the printed output and the database. Long and Text read a single
 * value from the database. Mail and Heart are path prefixes shared by the clicks on those windows.
 * The gold checks are all worked out from a starting balance of 25000.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>J10-J16: the lobby's windows (lives, shop, sale, daily reward, mail, profile, achievements), opened by a player's clicks.</summary>
    public class LobbyWindowTests
    {
        /// <summary>From the start to the lobby, where the day's first login opens the mail box on its daily tab.</summary>
        private const string ToLobby = "wait 8; tap; wait 5; ";
        /// <summary>
        /// Path prefix inside the mail box window, which holds the mail and daily gift tabs.
        /// </summary>
        private const string Mail = "EmailBox/animator/root/";
        /// <summary>
        /// Path prefix inside the lives window.
        /// </summary>
        private const string Heart = "Heart/animator/root/";

        /// <summary>A player past the tutorial whose save exists: the first start has run once.</summary>
        private static GameRun Installed()
        {
            // The caller owns the returned run and must dispose of it; every test wraps it in a
            // using block.
            var run = new GameRun();
            run.Play("wait 8");
            run.SetPref("IsPlayedTutorial", 1);
            return run;
        }

        /// <summary>
        /// Convert.ToInt64 turns a null result into 0, so a missing row reads as 0.
        /// </summary>
        private static long Long(GameRun run, string sql) { return Convert.ToInt64(run.Scalar("player.db", sql)); }

        /// <summary>
        /// Convert.ToString turns a null result into an empty string, so a missing value reads as
        /// "".
        /// </summary>
        private static string Text(GameRun run, string sql) { return Convert.ToString(run.Scalar("player.db", sql)); }

        [Fact]
        public void ClaimingMailsPaysTheirItemsAndMarksThemAndTheDailyGiftPaysOnlyTheDayDue()
        {
            using (GameRun run = Installed())
            {
                // A personal mail whose item column and count column are lists separated by '|'.
                // The first item pairs with 100 and the second with 2, and these are the gold and
                // tool counts checked below.
                run.Scalar("player.db", "INSERT INTO Email VALUES (1, 'Welcome gift', 'Coins and a laser', '20000001|20300001', '100|2', '', $0, '')", GameRun.Now.ToString());
                // A broadcast mail for everyone, identified by its last column 'launch1', which
                // claiming writes into the player's EmailKey.
                run.Scalar("player.db", "INSERT INTO GlobalEmail VALUES (1, 'Launch party', 'For everyone', '20000001', '300', $0, '', $0, 'launch1')", GameRun.Now.ToString());
                string output = run.Play(ToLobby + "click " + Mail + "Tab_email; click " + Mail + "Email/EmailScroll/Panel/Email_0; show " + Mail + "Email/Email_content; "
                    + "click " + Mail + "Email/Email_content/Button; click " + Mail + "Email/EmailScroll/Panel/Global_0; click " + Mail + "Email/Email_content/Button; "
                    + "show " + Mail + "Email/EmailScroll; click " + Mail + "Tab_daily; click " + Mail + "DailyGift/Panel/Day2; click " + Mail + "DailyGift/Panel/Day1; wait 1");
                Assert.Contains("Text_title [text: Welcome gift]", output);
                // After both claims, the last listing of the mail scroll must show no mail with
                // the email_close image.
                Assert.DoesNotContain("image: email_close", output.Substring(output.LastIndexOf("> show " + Mail + "Email/EmailScroll")));
                // 100 and 300 from the mails, 20 from day 1; day 2 is not due and pays nothing.
                Assert.Equal(25420, Long(run, "SELECT Gold FROM PlayerInfo"));
                Assert.Equal(2, Long(run, "SELECT Count FROM ItemData WHERE itemID = 20300001"));
                // Claiming a personal mail marks it by filling its ReceiveTime.
                Assert.NotEqual("", Text(run, "SELECT ReceiveTime FROM Email WHERE ID = 1"));
                Assert.Equal("launch1", Text(run, "SELECT EmailKey FROM PlayerInfo"));
                // The Day1 claim moves the daily index from 1 to 2 and counts one gift day.
                Assert.Equal(2, Long(run, "SELECT DailyId FROM PlayerInfo"));
                Assert.Equal(1, Long(run, "SELECT GiftDays FROM PlayerInfo"));
                // Clicking Day2 before Day1 must not give this item.
                Assert.Equal(0, Long(run, "SELECT count(*) FROM ItemData WHERE itemID = 20300002"));
            }
        }

        // J14: a broadcast mail whose key is part of a longer claimed key is still unclaimed and pays.
        [Fact]
        public void AMailWhoseKeyIsPartOfAClaimedKeyStillPays()
        {
            using (GameRun run = Installed())
            {
                // 'launch10' starts with 'launch1', so a claim check that only tested whether one
                // text contains the other would wrongly find the new mail already claimed.
                run.Scalar("player.db", "UPDATE PlayerInfo SET EmailKey = 'launch10'");
                run.Scalar("player.db", "INSERT INTO GlobalEmail VALUES (1, 'Launch party', 'For everyone', '20000001', '300', $0, '', $0, 'launch1')", GameRun.Now.ToString());
                run.Play(ToLobby + "click " + Mail + "Tab_email; click " + Mail + "Email/EmailScroll/Panel/Global_0; click " + Mail + "Email/Email_content/Button");
                Assert.Equal(25300, Long(run, "SELECT Gold FROM PlayerInfo"));
                // The claimed key is added after the earlier one with a '|' between them.
                Assert.Equal("launch10|launch1", Text(run, "SELECT EmailKey FROM PlayerInfo"));
            }
        }

        [Fact]
        public void AfterYesterdaysClaimTheNextDayPaysOnceAndTheBoxStaysShutTheSameDay()
        {
            using (GameRun run = Installed())
            {
                // The last claim was a day ago at index 3, so Day3 is the one due today.
                run.Scalar("player.db", "UPDATE PlayerInfo SET DailyId = 3, DailyTime = $0", (GameRun.Now - 86400).ToString());
                string output = run.Play(ToLobby + "show " + Mail + "DailyGift/Panel/Day3; click " + Mail + "DailyGift/Panel/Day3; wait 1");
                Assert.Contains("Text_count [text: 20]", output);
                Assert.Equal(25020, Long(run, "SELECT Gold FROM PlayerInfo"));
                Assert.Equal(4, Long(run, "SELECT DailyId FROM PlayerInfo"));
                // A second run on the same day must not open the mail box again, and the daily
                // index stays at 4.
                output = run.Play(ToLobby + "show EmailBox");
                Assert.Contains("Host: no active object at EmailBox", output);
                Assert.Equal(4, Long(run, "SELECT DailyId FROM PlayerInfo"));
            }
        }

        [Fact]
        public void LivesRefillByTheirTimeUpToTheMaximumAndALifeIsBoughtWithGoldButNotWithTooLittle()
        {
            using (GameRun run = Installed())
            {
                // 1900 seconds ago is two full 900-second periods plus 100 seconds.
                long start = GameRun.Now - 1900;
                run.Scalar("player.db", "UPDATE PlayerInfo SET Life = 2, MaxLifeTime = $0", start.ToString());
                string output = run.Play(ToLobby + "click CommonFront/Menu/Button_Heart; show Heart; quit");
                // Two whole 900-second times have passed: two lives, and the timer keeps the 100 seconds over.
                Assert.Contains("Text [text: 60]", output);
                Assert.Equal(4, Long(run, "SELECT Life FROM PlayerInfo"));
                // The refill time moves forward by exactly two periods, from start to start +
                // 1800, so the 100 seconds left over still count toward the next life.
                Assert.Equal((start + 1800).ToString(), Text(run, "SELECT MaxLifeTime FROM PlayerInfo"));
                output = run.Play(ToLobby + "click CommonFront/Menu/Button_Heart; click " + Heart + "Shop_heart/Button; wait 2");
                Assert.Equal(5, Long(run, "SELECT Life FROM PlayerInfo"));
                // Buying one life costs the 60 gold shown above.
                Assert.Equal(25000 - 60, Long(run, "SELECT Gold FROM PlayerInfo"));

                // A refill time 100 periods in the past, far more than the four lives missing from
                // the maximum of five.
                run.Scalar("player.db", "UPDATE PlayerInfo SET Life = 1, Gold = 10, MaxLifeTime = $0", (GameRun.Now - 100 * 900).ToString());
                output = run.Play(ToLobby + "click CommonFront/Menu/Button_Heart; click " + Heart + "Shop_fullheart/Button; wait 2; show NeedGold");
                Assert.Equal(5, Long(run, "SELECT Life FROM PlayerInfo"));
                // Once lives reach the maximum, the refill time is stored as 0.
                Assert.Equal("0", Text(run, "SELECT MaxLifeTime FROM PlayerInfo"));
                Assert.Contains("Status=PopNeedGold", output);
                Assert.Contains("Button_yes", output);
                // The full refill costs more than the 10 gold held, so NeedGold opens and the gold
                // is unchanged.
                Assert.Equal(10, Long(run, "SELECT Gold FROM PlayerInfo"));
            }
        }

        [Fact]
        public void TheSaleShowsItsTimeAndPricesAndBillingsUnpaidAnswerPaysNothing()
        {
            using (GameRun run = Installed())
            {
                // The sale started 60 seconds before the run, so the timer has already counted
                // down.
                run.Scalar("player.db", "UPDATE PlayerInfo SET SaleActiveTime = $0", (GameRun.Now - 60).ToString());
                string output = run.Play(ToLobby + "show CommonFront/Menu/Button_Sale; click CommonFront/Menu/Button_Sale; wait 1; show Sale; click Sale/animator/root/Bundle/Button; "
                    + "click CommonFront/Button_Gold; show Shop/animator/root/Gold/Shop_gold1; click Shop/animator/root/Gold/Shop_gold1/Button; wait 1");
                Assert.Contains("Text_off [text: 90%]", output);
                // The timer may show 28 or 29 minutes, depending on how many seconds the run
                // takes.
                Assert.Matches(new Regex(@"Text_SaleTimer \[text: 2[89]:\d\d\]"), output);
                Assert.Contains("Text_price [text: was $20.78]", output);
                Assert.Contains("Text_current [text: $1.99]", output);
                Assert.Contains("Text_name [text: Rabbit Joker]", output);
                // The billing answers Cancelled, so neither the bundle nor the gold pack pays
                // anything, as the gold and item checks below confirm.
                Assert.Contains("Billing: purchase tripeaks.bundle1 Cancelled", output);
                Assert.Contains("Text_coin [text: $1.99]", output);
                Assert.Contains("Billing: purchase tripeaks.gold2 Cancelled", output);
                Assert.Equal(25000, Long(run, "SELECT Gold FROM PlayerInfo"));
                Assert.Equal(0, Long(run, "SELECT count(*) FROM ItemData WHERE itemID = 20300002"));
                Assert.NotEqual("1508908800", Text(run, "SELECT SaleActiveTime FROM PlayerInfo"));
            }
        }

        [Fact]
        public void TheProfileBuysACardFrontAndAnAvatarRenamesAndAnAchievementPaysItsReward()
        {
            using (GameRun run = Installed())
            {
                const string profile = "Profile/animator/";
                // Each purchase goes through a MakeSureCost confirmation. The second rename is
                // opened and cancelled only to see the cost it would charge.
                string output = run.Play(ToLobby + "click CommonFront/Menu/Button_Profile; click " + profile + "CardFrontScroll/Panel/Item_card(Clone)#1; show MakeSureCost; "
                    + "click MakeSureCost/animator/root/Button_yes; click " + profile + "Image_Face; click Photo/animator/root/PageScroll/Panel/List_photo(Clone)/Item_photo(Clone)#1; "
                    + "click MakeSureCost/animator/root/Button_yes; click Photo/animator/root/Button_save; "
                    + "click " + profile + "Button_edit; show EditName; type EditName/animator/root/InputField Captain Nova The Explorer; click EditName/animator/root/Button_save; "
                    + "click " + profile + "Button_edit; show EditName; click EditName/animator/root/Button_cancel; "
                    + "click " + profile + "Button_achieve; wait 2; click Achieve/animator/root/AchiScroll/Panel/Item_achi(Clone)/Button_claim; wait 1; show Collection");
                Assert.Contains("GoldShower [text: 1000]", output);
                Assert.Equal(20500002, Long(run, "SELECT CardFront FROM PlayerInfo"));
                Assert.Equal(20400001, Long(run, "SELECT IconId FROM PlayerInfo"));
                // Both the card front and the avatar are saved as owned, one of each.
                Assert.Equal(2, Long(run, "SELECT count(*) FROM ItemData WHERE itemID IN (20500002, 20400001) AND Count = 1"));
                // The first rename is free and the name is cut to 16 characters; the next costs one Interval.
                Assert.Contains("Rename cost:0", output);
                Assert.Contains("Rename cost:100", output);
                // "Captain Nova The Explorer" is cut to its first 16 characters, "Captain Nova
                // The".
                Assert.Equal("Captain Nova The", Text(run, "SELECT Name FROM PlayerInfo"));
                // Achievement 26 counts renames: only the saved rename is counted, not the
                // cancelled one.
                Assert.Equal(1, Long(run, "SELECT Count FROM AchievementData WHERE achiId = 26"));
                // Explorer's first stage (one planet) pays 50 coins once.
                Assert.Contains("Text_count [text: x50]", output);
                Assert.Equal(1, Long(run, "SELECT Level FROM AchievementData WHERE achiId = 1"));
                // The card front and the avatar together cost 1500 gold, and the achievement pays
                // back 50.
                Assert.Equal(25000 - 1000 - 500 + 50, Long(run, "SELECT Gold FROM PlayerInfo"));
            }
        }

        [Fact]
        public void AClaimTappedWhileTheListStillScrollsPaysItsStageOnce()
        {
            using (GameRun run = Installed())
            {
                const string claim = "click Achieve/animator/root/AchiScroll/Panel/Item_achi(Clone)/Button_claim; ";
                // The claim is clicked twice with no wait in between, while the list may still be
                // moving.
                run.Play(ToLobby + "click CommonFront/Menu/Button_Profile; click Profile/animator/Button_achieve; " + claim + claim + "wait 1");
                Assert.Equal(1, Long(run, "SELECT Level FROM AchievementData WHERE achiId = 1"));
                // A single payment of 50 gold: the second tap gives nothing.
                Assert.Equal(25000 + 50, Long(run, "SELECT Gold FROM PlayerInfo"));
            }
        }

        [Fact]
        public void AStarDesignShownNewIsSavedAsOwnedOnCloseAndAStarLockedAvatarShowsTheStar()
        {
            using (GameRun run = Installed())
            {
                // Three three-star levels give the 9 stars that Star Front (20500003) needs.
                run.Scalar("player.db", "INSERT INTO Highscore (stage_id, highscore, time_cost) VALUES (10010001, 999999, 0), (10010002, 999999, 0), (10010003, 999999, 0)");
                string output = run.Play(ToLobby + "click CommonFront/Menu/Button_Profile; click Profile/animator/Button_close; wait 1; "
                    + "click CommonFront/Menu/Button_Profile; click Profile/animator/Image_Face; wait 1; show Photo/animator/root/PageScroll/Panel");
                // Opening and then closing the profile saves the star-earned card front as owned,
                // with a count of one.
                Assert.Equal(1, Long(run, "SELECT Count FROM ItemData WHERE itemID = 20500003"));
                // Alien (20400003) needs stars: its lock icon shows the star.
                Assert.Matches(new Regex(@"cover \[image: figure_3\]\s+normal\s+icon \[image: det_star1\]"), output);
            }
        }

        [Fact]
        public void ARenameAfterThreeCostsThreeIntervalsAndWithTooLittleGoldOpensNeedGoldAndChangesNothing()
        {
            using (GameRun run = Installed())
            {
                // Sets the rename count of achievement 26 to 3, so the next rename costs 3 × 100 =
                // 300.
                run.Scalar("player.db", "INSERT OR REPLACE INTO AchievementData VALUES (22, 26, 3, 0)");
                // 250 is just short of the 300 the rename costs.
                run.Scalar("player.db", "UPDATE PlayerInfo SET Gold = 250");
                string output = run.Play(ToLobby + "click CommonFront/Menu/Button_Profile; click Profile/animator/Button_edit; show EditName; "
                    + "type EditName/animator/root/InputField Nova; click EditName/animator/root/Button_save; show NeedGold");
                Assert.Contains("Rename cost:300", output);
                Assert.Contains("Status=PopNeedGold", output);
                // With the payment refused, the name keeps its default and neither the gold nor
                // the rename count changes.
                Assert.Equal("Player", Text(run, "SELECT Name FROM PlayerInfo"));
                Assert.Equal(250, Long(run, "SELECT Gold FROM PlayerInfo"));
                Assert.Equal(3, Long(run, "SELECT Count FROM AchievementData WHERE achiId = 26"));
            }
        }
    }
}
