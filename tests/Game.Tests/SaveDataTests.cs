/*
 * Checks that scores and settings written through one SaveDataManager are read back by a new
 * instance, and that the static group costs unlock exactly one more group at each threshold.
 */
using Xunit;
using Zalvivo.Data;
using Zalvivo.Managers;

namespace Game.Tests
{
    public class SaveDataTests : GameTest
    {
        [Fact]
        public void ScoresAreSavedAndReadBackKeepingTheBestOfEachField()
        {
            // The second instance below reads what this one wrote, so these scores and settings
            // must outlive this object.
            SaveDataManager save = new SaveDataManager();
            Assert.Empty(save.ScoreData);
            save.UpdateScoreData("01_01_Village", new ScoreData { time = 50, score = 300, stars = 2 });
            // This second run has a faster time but a lower score and fewer stars, so best keeps
            // time 40 with score 300 and 2 stars, while last holds this run's score of 200.
            save.UpdateScoreData("01_01_Village", new ScoreData { time = 40, score = 200, stars = 1 });
            save.SetUserSetting("AskedGameCenterPermissionFirstTime", "True");

            SaveDataManager reloaded = new SaveDataManager();
            LevelScoreData score = reloaded.GetLevelScore("01_01_Village");
            Assert.Equal(40, score.best.time);
            Assert.Equal(300, score.best.score);
            Assert.Equal(2, score.best.stars);
            Assert.Equal(200, score.last.score);
            Assert.Equal(2, reloaded.GetTotalStars());
            // The key is read back in lower case, so the lookup must ignore case.
            Assert.True(reloaded.GetSettingBool("askedgamecenterpermissionfirsttime"));
        }

        [Fact]
        public void EachGroupCostReachedUnlocksOneMoreGroupUpToTheLast()
        {
            // The instance is discarded; it is built before the static members are used.
            new SaveDataManager();
            int[] costs = SaveDataManager.levelGroupCosts;
            for (int i = 0; i < costs.Length; i++)
            {
                // For example, with costs {10, 30}: 9 stars opens 0 groups, 10 opens 1, 29 opens 1
                // and 30 opens 2.
                Assert.Equal(i, SaveDataManager.getUnlockedGroups(costs[i] - 1));
                Assert.Equal(i + 1, SaveDataManager.getUnlockedGroups(costs[i]));
            }
        }
    }
}
