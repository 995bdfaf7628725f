/*
 * Runs the bonus exhibition and the Town from a fresh player whose medal and purchase properties
 * each test sets, then checks star counts, prices, what is shown and what is saved. Menu builds a
 * Play for an optional build string and those properties; Exhibition and Town load their scene
 * from that menu, and Town also closes the start panel. Stars are read from the Stars text in the
 * exhibition and from the res command in the Town. Saved values come back from prop commands as
 * "name = value" lines.
 */
using System.Collections.Generic;
using game;
using Xunit;

namespace Game.Tests
{
    public class BonusTests
    {
        /// <summary>
        /// Path prefix of the first set's items on the exhibition canvas.
        /// </summary>
        const string Set1 = "/Canvas/Set_1/";

        /// <summary>A run at the main menu with a fresh player holding the given properties ("key=value").</summary>
        static Play Menu(string build, params string[] props)
        {
            // Build is null for the default game; the theories pass strings such as STANDART
            // COLLECTION or STANDART MAP_CHEATS and check what their second word changes.
            return new Play(build).AtMenu(props);
        }

        static Play Exhibition(string build, params string[] props)
        {
            var play = Menu(build, props);
            play.Do("load Bonus", "wait 2");
            return play;
        }

        /// <summary>The Town started for a player with the given properties, its start panel closed.</summary>
        static Play Town(string build, params string[] props)
        {
            var play = Menu(build, props);
            // Closes the start panel so the test can hover and click buildings right away.
            play.Do("load Town", "wait 2", "click /LevelCanvas/StartPanel/play_button");
            return play;
        }

        [Fact]
        public void BuyingAnUpgradeSpendsStarsShowsItAndSavesIt()
        {
            // Medals of 3 and 2 give 5 stars.
            using var play = Menu(null, "level1_medal=3", "level2_medal=2");
            play.Do("load MapScene", "wait 2", "click /Canvas/Bonus", "wait 2");
            Assert.Equal("Bonus", play.Scene);
            Assert.Equal("Stars \"5\" active", play.Show("/Canvas/Stars"));
            var awards = CInGameAwards.Achievments;
            // The shared static achievement list is swapped for a single Collector entry so the
            // purchase can award it; the finally block puts the old list back even when an assert
            // fails, so other tests still see the usual achievements.
            CInGameAwards.Achievments = new List<Achievment> { new Achievment("ach_exhibition", 1, null, "Collector", "ach_exhibition") };
            try
            {
                play.Do("click " + Set1 + "Exhibition_Carousel");
                // The first carousel upgrade costs 2 stars, and its stand stays hidden until
                // bought.
                Assert.Equal("Price \"2\" active", play.Show("/Canvas/BuyPanel/Price"));
                Assert.StartsWith("Description \"Add the next piece", play.Show("/Canvas/BuyPanel/Description"));
                Assert.False(play.Find(Set1 + "Exhibition_Carousel_stand/Upgrade_1").activeSelf);
                // Six seconds leaves time for the achievement panel to show Collector.
                play.Do("click /Canvas/BuyPanel/Buy", "wait 6");
                Assert.Equal("Name \"Collector\" active", play.Show("/Canvas/AchievmentPanel/Name"));
            }
            finally
            {
                CInGameAwards.Achievments = awards;
            }
            Assert.False(play.Find("/Canvas/BuyPanel").activeSelf);
            // 5 stars less the price of 2 leaves 3; only the first upgrade stand appears.
            Assert.Equal("Stars \"3\" active", play.Show("/Canvas/Stars"));
            Assert.True(play.Find(Set1 + "Exhibition_Carousel_stand/Upgrade_1").activeSelf);
            Assert.False(play.Find(Set1 + "Exhibition_Carousel_stand/Upgrade_2").activeSelf);
            // Several prop commands in one Do return their answers joined by newlines, in the
            // order asked.
            Assert.Equal("Exhibition_Carousel = 1\nBonusNeedStarCount = 5\nach_exhibition = 1",
                play.Do("prop Exhibition_Carousel", "prop BonusNeedStarCount", "prop ach_exhibition"));
            // Return takes the player back to MapScene, where the exhibition was opened from.
            play.Do("click /Canvas/Return", "wait 2");
            Assert.Equal("MapScene", play.Scene);
            Assert.Equal("", play.Errors);
        }

        /// <summary>
        /// Stars are the medals of levels 1-45 and 1001-1015, none below zero, less the prices of
        /// every level bought, in hidden sets too; the star count needed next adds the cheapest
        /// price in sight to what was spent.
        /// </summary>
        [Theory]
        [InlineData(8, 2, "level1_medal=3", "level45_medal=2", "level1001_medal=2", "level1015_medal=1")]
        [InlineData(0, 2, "level46_medal=3", "level101_medal=3", "level1000_medal=3", "level1016_medal=3")]
        [InlineData(3, 2, "level1_medal=3", "level2_medal=-1")]
        [InlineData(2, 14, "level1_medal=3", "level2_medal=3", "level3_medal=3", "level4_medal=3", "Exhibition_Carousel=2", "Exhibition_Locomotive=1")]
        public void StarsAreTheCountedMedalsLessWhatWasBought(int stars, int need, params string[] props)
        {
            // Row one: 3+2+2+1 = 8 from levels at both ends of each counted range. Row two: every
            // level lies just outside the ranges, so 0. Row three: the -1 medal counts as 0,
            // leaving 3. Row four: 12 medal stars less 10 spent on three upgrades leaves 2, and 14
            // needed is those 10 plus a cheapest visible price of 4.
            using var play = Exhibition(null, props);
            Assert.Equal($"Stars \"{stars}\" active", play.Show("/Canvas/Stars"));
            Assert.Equal("BonusNeedStarCount = " + need, play.Do("prop BonusNeedStarCount"));
        }

        [Fact]
        public void TheSingleItemIsBoughtOnce()
        {
            using var play = Exhibition(null, "level1_medal=3", "level2_medal=2");
            var price = play.Find(Set1 + "Exhibition_Fountain/Price").GetComponent<UnityEngine.UI.Image>();
            // The price image starts white and enabled; after the single purchase it is switched
            // off and the item no longer opens the buy panel.
            Assert.Equal(UnityEngine.Color.white, price.color);
            play.Do("click " + Set1 + "Exhibition_Fountain", "click /Canvas/BuyPanel/Buy", "wait 1");
            // 5 less 2 leaves 2 stars, so the Fountain costs 3.
            Assert.Equal("Stars \"2\" active", play.Show("/Canvas/Stars"));
            Assert.Equal("Exhibition_Fountain = 1", play.Do("prop Exhibition_Fountain"));
            Assert.False(price.enabled);
            play.Do("click " + Set1 + "Exhibition_Fountain");
            Assert.False(play.Find("/Canvas/BuyPanel").activeSelf);
        }

        [Fact]
        public void AnArtefactBoughtInTheExhibitionReachesTheArtefactsPanel()
        {
            using var play = Exhibition(null, "level1_medal=3");
            // The bought artefact is counted 1/1 on the artefacts panel, and closing the panel
            // saves its number 2 as current_artefs.
            play.Do("click " + Set1 + "artef2", "click /Canvas/BuyPanel/Buy", "load ArtefactsScene", "wait 1.5", "click /Canvas/ArtefactsPanel/Artefacts/artef2");
            Assert.Equal("Header \"Choose the artefacts to use: 1/1\" active", play.Show("/Canvas/ArtefactsPanel/Header"));
            Assert.Equal("current_artefs = 2", play.Do("click /Canvas/ArtefactsPanel/Close", "prop current_artefs"));
        }

        [Fact]
        public void AnUpgradeTheStarsDoNotPayForDoesNotOpen()
        {
            // One star is below the carousel's price of 2, so the click opens no buy panel and
            // nothing is saved.
            using var play = Exhibition(null, "level1_medal=1");
            play.Do("click " + Set1 + "Exhibition_Carousel");
            Assert.False(play.Find("/Canvas/BuyPanel").activeSelf);
            Assert.Equal("Exhibition_Carousel = 0", play.Do("prop Exhibition_Carousel"));
        }

        [Theory]
        [InlineData("STANDART", false)]
        [InlineData("STANDART COLLECTION", true)]
        public void TheCollectionOpensTheNextSetOnceOneIsSoldOut(string build, bool opened)
        {
            // Nine stars with two carousel upgrades owned; buying the balloon completes set 1 and
            // shows the FirstSetComplete notice.
            using var play = Exhibition(build, "level1_medal=3", "level2_medal=3", "level3_medal=3", "Exhibition_Carousel=2");
            play.Do("click " + Set1 + "Exhibition_Balloon", "click /Canvas/BuyPanel/Buy");
            Assert.True(play.Find("/Canvas/FirstSetComplete").activeSelf);
            play.Do("click /Canvas/Collection");
            // Only the COLLECTION build swaps set 1 for set 2, and a reload of the scene shows the
            // same set, so the opened set is remembered.
            Assert.Equal(opened, play.Find("/Canvas/Set_2").activeSelf);
            Assert.Equal(!opened, play.Find("/Canvas/Set_1").activeSelf);
            play.Do("load Bonus", "wait 2");
            Assert.Equal(opened, play.Find("/Canvas/Set_2").activeSelf);
        }

        [Fact]
        public void AnUpgradeInTheTownPaysStarsAndIsReplayedOnTheNextVisit()
        {
            // Levels 1, 101 and 1010 all lie in the Town's ranges: 3+2+1 = 5 stars. ach_town reads
            // 1 with the church upgrade alone and 2 once the school is added.
            using var play = Town(null, "level1_medal=3", "level101_medal=2", "level1010_medal=1", "Town_church=1");
            Assert.Equal("star=5", play.Do("res"));
            Assert.Equal("ach_town = 1", play.Do("prop ach_town"));
            play.Do("click /school", "wait 0.5");
            // The school upgrade takes 1 star at the click; its property is checked after eight
            // more seconds.
            Assert.Equal("star=4", play.Do("res"));
            play.Do("wait 8");
            Assert.Equal("Town_school = 1", play.Do("prop Town_school"));

            // After leaving and reloading the Town the star count is still 4, so the school's
            // price stays subtracted, and hovering the school shows 2 in count1.
            play.Do("leave", "load Town", "wait 2", "click /LevelCanvas/StartPanel/play_button", "hover /school", "wait 0.5");
            Assert.Equal("star=4", play.Do("res"));
            Assert.Equal("ach_town = 2", play.Do("prop ach_town"));
            Assert.Equal("count1 \"2\" active", play.Show("/LevelCanvas/Bubble/NeedRow/count1"));
            Assert.Equal("", play.Errors);
        }

        [Fact]
        public void TheLastUpgradeInTheTownIsKeptForTheNextRun()
        {
            using var play = Town(null, "level1_medal=3");
            play.Do("click /school", "wait 8");
            // A second Play sharing the first one's DataDir starts from the profile the first run
            // saved.
            using var next = new Play(dataDir: play.DataDir);
            next.Do("start", "wait 6", "load Town", "wait 2", "click /LevelCanvas/StartPanel/play_button");
            Assert.Equal("Town_school = 1", next.Do("prop Town_school"));
            // 3 medal stars less the 1 spent on the school leaves 2.
            Assert.Equal("star=2", next.Do("res"));
        }

        /// <summary>The Town's stars are the medals of levels 1-50, 101-105 and 1001-1010, none below zero.</summary>
        [Theory]
        [InlineData("star=6", "level50_medal=2", "level105_medal=1", "level1010_medal=3")]
        [InlineData("star=0", "level51_medal=3", "level106_medal=3", "level1011_medal=3", "level2_medal=-2")]
        public void TheTownStartsWithTheStarsOfItsLevels(string stars, params string[] props)
        {
            // Row one: 2+1+3 = 6 from the last level of each range. Row two: levels one past each
            // range add nothing and the -2 medal counts as 0.
            using var play = Town(null, props);
            Assert.Equal(stars, play.Do("res"));
        }

        /// <summary>A building opens with a medal on its level (none for the church), or with the map cheats.</summary>
        [Theory]
        [InlineData(null, "level1001_medal=3", "bank", false)]
        [InlineData(null, "level2_medal=3", "bank", true)]
        [InlineData(null, "level1001_medal=3", "church", true)]
        [InlineData("STANDART MAP_CHEATS", "level1001_medal=3", "bank", true)]
        public void ABuildingOpensWithAMedalOnItsLevel(string build, string medal, string building, bool open)
        {
            // With one medal of 3 the Town holds 3 stars: an opened building's upgrade takes 1 and
            // leaves 2, a locked one leaves 3. A level 1001 medal does not open the bank, which
            // names level 2.
            using var play = Town(build, medal);
            play.Do("hover /" + building, "wait 0.5");
            Assert.Equal(!open, play.Show("/LevelCanvas/Bubble/Title").Contains("\nOpens after level 2"));
            play.Do("click /" + building, "wait 0.5");
            Assert.Equal(open ? "star=2" : "star=3", play.Do("res"));
        }

        [Theory]
        [InlineData("STANDART", "star=9", 3)]
        [InlineData("STANDART COLLECTION", "star=5", 4)]
        public void OnlyTheCollectionTakesAFourthUpgrade(string build, string stars, int upgrades)
        {
            // Five 3-medal levels give 15 stars, and the three church upgrades already owned
            // account for 6, leaving 9; only the COLLECTION build sells a fourth, for 4 more.
            using var play = Town(build, "level1_medal=3", "level2_medal=3", "level3_medal=3", "level4_medal=3", "level5_medal=3", "Town_church=3");
            play.Do("click /church", "wait 8");
            Assert.Equal(stars, play.Do("res"));
            Assert.Equal("Town_church = " + upgrades, play.Do("prop Town_church"));
        }
    }
}
