/*
 * Shows a text box by dispatching a CShowTextBox message carrying the text, the optional button
 * and its label, and a screen offset. The anchor is either a circuit entity at targetCoord or,
 * when no entity stands there, that grid coordinate's world position. In GUI mode the anchor is a
 * UI element located through a stored hierarchy path. The path is what gets serialized, and the
 * RectTransform property is rebuilt from it on read.
 */
using FullInspector;
using FullSerializer;
using SollaVik;
using Zalvivo;
using Zalvivo.Events;
using Zalvivo.Interfaces;
using Zalvivo.Sim;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class TextboxEvent : EventBase
    {
        public enum type
        {
            ENTITY, GUI
        }

        #region Serialized fields
        [SerializeField]
        public type Anchor;
        /// <summary>
        /// These drive InspectorShowIf so the inspector lists only the anchor fields for the
        /// selected mode.
        /// </summary>
        bool ShowEntity { get { return Anchor == type.ENTITY; } }
        bool ShowGUI { get { return Anchor == type.GUI; } }

        [SerializeField]
        public Vector2 ScreenOffset;

        [SerializeField]
        [InspectorShowIf("ShowEntity")]
        public Point targetCoord;

        RectTransform _target;
        [InspectorShowIf("ShowGUI")]
        [ShowInInspector]
        public RectTransform TargetTransform
        {
            get
            {
                // An empty path leaves _target as last set; otherwise every read runs
                // GameObject.Find and overwrites _target, possibly with null.
                if (uiHierarchyPath != string.Empty)
                    _target = GameObject.Find(uiHierarchyPath)?.GetComponent<RectTransform>();
                return _target;
            }
            set
            {
                _target = value;
                if (value == null)
                {
                    // Clearing the target clears the path too, so later reads return the stored
                    // null instead of searching.
                    uiHierarchyPath = string.Empty;
                    return;
                }
                Transform t = value;
                // Starts with the element's own name and prepends each parent, yielding a
                // root-first slash path such as Canvas/Panel/Label.
                string path = t.gameObject.name;
                while (t.parent != null)
                {
                    t = t.parent;
                    path = t.gameObject.name + "/" + path;
                }
                uiHierarchyPath = path;
            }
        }
        [SerializeField]
        [InspectorShowIf("ShowGUI")]
        [InspectorDisabled]
        public string uiHierarchyPath = string.Empty;

        [InspectorTextArea(50)]
        [SerializeField]
        public string text;

        [SerializeField]
        public bool showButton = false;

        /// <summary>
        /// The label is shown in the inspector only while showButton is set, but it is sent in the
        /// message either way.
        /// </summary>
        [InspectorShowIf("showButton")]
        [SerializeField]
        public string buttonLabel;
        #endregion

        public override void Activate()
        {
            switch (Anchor)
            {
                case type.ENTITY:
                    ICircuitEntityBehaviour entity;
                    modules.entities.GetEntityAt<ICircuitEntityBehaviour>(targetCoord, out entity);
                    if (entity != null)
                    {
                        Messenger.Dispatch<CShowTextBox>(new CShowTextBox()
                        {
                            entity = entity,
                            text = text,
                            showButton = showButton,
                            buttonLabel = buttonLabel,
                            screenOffset = ScreenOffset
                        });
                    }
                    else {
                        // Fallback when the cell holds no circuit entity: convert the grid
                        // coordinate to a world position and anchor there.
                        Vector3 worldPos = new Vector3();
                        modules.level.Grid.ConvertRealCoordToWorldSpace(targetCoord.x, targetCoord.y, ref worldPos);
                        Messenger.Dispatch<CShowTextBox>(new CShowTextBox()
                        {
                            targetVector = worldPos,
                            text = text,
                            showButton = showButton,
                            buttonLabel = buttonLabel,
                            screenOffset = ScreenOffset
                        });
                    }
                    break;
                case type.GUI:
                    // An unresolved UI path ends the call without showing anything.
                    if(TargetTransform == null)
                    {
                        return;
                    }
                    Messenger.Dispatch<CShowTextBox>(new CShowTextBox()
                    {
                        uiElement = TargetTransform,
                        text = text,
                        showButton = showButton,
                        buttonLabel = buttonLabel,
                        screenOffset = ScreenOffset
                    });
                    break;
            }
        }
    }
}
