/*
 * Serializable set of node and label colours for the active, deactivated and unplayed states.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zalvivo.NodeMenu
{
    [Serializable]
    public class NodeMapColors
    {
        public Color32 nodeActive;
        public Color32 nodeDeactive;
        public Color32 nodeUnplayed;

        public Color32 labelActive;
        public Color32 labelDeactive;
        public Color32 labelUnplayed;
    }
}
