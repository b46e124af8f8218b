/*
 * Message carrying a LevelManager, set by the constructor, and a Level that stays null until
 * assigned separately.
 */
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Managers;

namespace Zalvivo {
    /// <summary>
    /// NLevelLoaded message.
    /// </summary>
    public class NLevelLoaded : SollaVik.Message {

        public Level level;
        public LevelManager levelManager;

        public NLevelLoaded(LevelManager levelManager) {

            this.levelManager = levelManager;
        }
    }
}
