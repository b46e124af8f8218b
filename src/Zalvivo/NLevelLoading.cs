/*
 * Message holding a LevelManager passed to the constructor and a Level field left null until
 * assigned after construction.
 */
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Managers;

namespace Zalvivo {
    /// <summary>
    /// NLevelLoading message.
    /// </summary>
    public class NLevelLoading : SollaVik.Message {

        public Level level;
        public LevelManager levelManager;

        public NLevelLoading(LevelManager levelManager) {

            this.levelManager = levelManager;
        }

    }
}
