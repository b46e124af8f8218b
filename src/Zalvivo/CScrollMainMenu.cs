using UnityEngine;
using Zalvivo;

namespace Zalvivo {
    /// <summary>
    /// Scroll main menu
    /// </summary>
    public class CScrollMainMenu : SollaVik.Message {

        /// <summary>
        /// Scroll target position for the main menu.
        /// </summary>
        public Vector2 position;
    }
}
