using System.Linq;
using game;
using Xunit;

namespace Game.Tests
{
    public class TextTests
    {
        [Theory]
        [InlineData("level_1", "1. The First Road", "\"Every long road begins with one cleared stone.\"")]
        [InlineData("level_7", "level_7_name", "level_7_quote")]
        public void TheLoadingScreenOfALevelShowsItsNameAndQuoteOrTheirKeys(string level, string name, string quote)
        {
            using var play = new Play();
            play.Do("start", "wait 6", "load " + level, "wait 0.5");
            Assert.Equal("Name \"" + name + "\" active", play.Show("/LoadingCanvas/Caption/Name"));
            Assert.Equal("Quote \"" + quote + "\" active", play.Show("/LoadingCanvas/Caption/Quote"));
        }

        [Fact]
        public void LookupsGiveTheKeyOrNothingForAMissingKeyAndPutTheParameterInPlace()
        {
            using var play = new Play();
            play.Do("start");
            Assert.Equal("no_such_key", TextReplaceController.GetTextByKey("no_such_key"));
            Assert.Equal("", TextReplaceController.TryGetTextByKey("no_such_key"));
            Assert.Equal("Welcome, Anna!", TextReplaceController.GetTextWithParameter("MainMenu_WelcomeTxt", "Anna"));
            Assert.Equal("3 of 5", TextReplaceController.GetTextWithParameter("#p of 5", 3));
            Assert.Equal(TextReplaceController.GetTextByKey("level_2_quote"), TextReplaceController.GetTextThroughParameter("ToLevelString", 2));
        }

        [Fact]
        public void PairsAndStringsContainingAPartComeInFileOrder()
        {
            using var play = new Play();
            play.Do("start");
            Assert.Equal(new[] { "Difficulty_NORMAL", "Difficulty_EASY", "Difficulty_HARD" }, TextReplaceController.GetPairsContains("Difficulty_").Select(p => p.Key));
            Assert.Equal(new[] { "Normal", "Easy", "Hard" }, TextReplaceController.GetStringsContains("Difficulty_"));
        }
    }
}
