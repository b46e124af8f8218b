/*
 * Message carrying a LevelManager from its constructor and a Level field, which stays null unless
 * assigned after construction.
 */
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Managers;

namespace Zalvivo {
    /// <summary>
    /// NLevelUnloading message.
    /// </summary>
    public class NLevelUnloading : SollaVik.Message {

        public Level level;
        public LevelManager levelManager;

        public NLevelUnloading(LevelManager levelManager) {

            this.levelManager = levelManager;
        }
    }
}
