/*
 * Message naming a level to load, its GenericStatus type and whether the pause menu shows; the
 * one-argument constructor marks the level CUSTOM and keeps showPauseMenu true.
 */
using Zalvivo.Data;

namespace Zalvivo {
    public class CLoadLevel : SollaVik.Message {

        public GenericStatus type;
        public string levelName;
        public bool showPauseMenu = true;

        public CLoadLevel(string name) {
            type = GenericStatus.CUSTOM;
            levelName = name;
        }

        public CLoadLevel(string levelName, GenericStatus levelType, bool showPausePanel = true) {
            this.levelName = levelName;
            this.type = levelType;
            this.showPauseMenu = showPausePanel;
        }
    }
}
