using Xunit;
using Zalvivo.Helpers;

namespace Game.Tests
{
    // The level list keeps only level files whose name gives a world and a number (SaveDataManager.LoadLevels).
    public class LevelHelperTests
    {
        [Fact]
        public void ReadsWorldNumberAndNameFromTheFileName()
        {
            Assert.Equal(1, LevelHelper.GetWorld("01_02_Village"));
            Assert.Equal(2, LevelHelper.GetNumber("01_02_Village"));
            Assert.Equal("Village", LevelHelper.GetName("01_02_Village"));
        }

        [Fact]
        public void NamesWithoutWorldOrNumberGiveMinusOne()
        {
            Assert.Equal(20, LevelHelper.GetWorld("20_puzzle3"));
            Assert.Equal(-1, LevelHelper.GetNumber("20_puzzle3"));
            Assert.Equal(-1, LevelHelper.GetWorld("x"));
        }
    }
}
