/*
 * Loads a level after start-up and checks the loading screen's name and quote captions. The
 * level_1 case expects its translated text, while level_7 expects the keys themselves.
 */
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
            // Show reports an object as its name, quoted text and active state.
            Assert.Equal("Name \"" + name + "\" active", play.Show("/LoadingCanvas/Caption/Name"));
            Assert.Equal("Quote \"" + quote + "\" active", play.Show("/LoadingCanvas/Caption/Quote"));
        }
    }
}
