using Zalvivo.Interfaces;

namespace Zalvivo {

    /// <summary>
    /// Set notification icon alpha message.
    /// </summary>
    public class CSetNotificationIconAlpha : SollaVik.Message {

        /// <summary>
        /// updateAll applies to every icon instead of only entity; reset restores the alpha.
        /// </summary>
        public bool updateAll;
        public bool reset;
        public IGameEntityBehaviour entity;
        public float alpha;
    }
}
