/*
 * Checks the launch sequence from logo to main menu, how a scene's name sets the level number, and
 * how build flags passed to the Play constructor set GameController switches.
 */
using game;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheLogoForItsTimeThenLoadsTheMainMenu()
        {
            using var play = new Play();
            // After 4 seconds the logo scene is still shown and the logo has left that plain
            // state; by 6 seconds the main menu is loaded with the stored FullScreen value 1
            // applied to the screen.
            play.Do("start", "wait 4");
            Assert.Equal("LogoScene", play.Scene);
            Assert.NotEqual("Logo active sprite=none fill=1.00", play.Show("/Canvas/Logo"));
            play.Do("wait 2");
            Assert.Equal("MainMenuScene", play.Scene);
            Assert.Equal("FullScreen = 1", play.Do("string FullScreen"));
            Assert.True(UnityEngine.Screen.fullScreen);
            Assert.Equal("", play.Errors);
        }

        [Fact]
        public void AKeySkipsASkippableLogo()
        {
            using var play = new Play();
            // Space at 0.5 seconds reaches the menu by 2 seconds, well before the 6 an unskipped
            // logo needs.
            play.Do("start", "wait 0.5", "key Space", "wait 1.5");
            Assert.Equal("MainMenuScene", play.Scene);
        }

        [Theory]
        [InlineData("Town", 0)]
        [InlineData("level_12", 12)]
        public void MovingToASceneSetsTheLevelNumberFromItsName(string scene, int level)
        {
            using var play = new Play();
            play.Do("start", "load " + scene);
            // Expects the number after level_, and 0 for a name without one.
            Assert.Equal(level, GameController.CurrentLevelNumber);
        }

        [Fact]
        public void BuildFlagsComeFromTheConfig()
        {
            // The build string names the flags to set; M then turns map cheats off during play.
            using var play = new Play("STANDART MAP_CHEATS");
            play.Do("start");
            Assert.True(GameController.IsMapCheats);
            Assert.False(GameController.IsCollectorMode);
            Assert.False(GameController.IsGamePlayCheats);
            play.Do("key M");
            Assert.False(GameController.IsMapCheats);
        }
    }
}
