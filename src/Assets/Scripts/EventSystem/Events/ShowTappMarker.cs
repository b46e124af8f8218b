/*
 * Shows a tap marker by dispatching a CUpdateTappMarker message with show set. In ENTITY mode it
 * targets the circuit entity at targetCoord, or, when none is there, the world position of that
 * grid coordinate. In GUI mode it targets a UI element found by its scene hierarchy path. The
 * offset ssOffsett is passed on in every case.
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
    public class ShowTappMarker : EventBase
    {
        public enum type
        {
            ENTITY, GUI
        }

        #region Serialized fields
        [SerializeField]
        public type Anchor;
        /// <summary>
        /// Read by the InspectorShowIf attributes to show only the fields for the chosen Anchor.
        /// </summary>
        bool ShowEntity { get { return Anchor == type.ENTITY; } }
        bool ShowGUI { get { return Anchor == type.GUI; } }

        [SerializeField]
        [InspectorShowIf("ShowEntity")]
        public Point targetCoord;
        [SerializeField]
        public Vector2 ssOffsett;

        RectTransform _target;
        [InspectorShowIf("ShowGUI")]
        [ShowInInspector]
        public RectTransform TargetTransform
        {
            get
            {
                // With a stored path, each read searches the scene again and replaces _target with
                // the result, which is null if nothing is found or the object has no
                // RectTransform.
                if (uiHierarchyPath != string.Empty)
                    _target = GameObject.Find(uiHierarchyPath)?.GetComponent<RectTransform>();
                return _target;
            }
            set
            {
                _target = value;
                if (value == null)
                {
                    uiHierarchyPath = string.Empty;
                    return;
                }
                // Builds the path from the root down by prefixing parent names: a Button under
                // Panel under Canvas gives Canvas/Panel/Button.
                Transform t = value;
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
                        Messenger.Dispatch<CUpdateTappMarker>(new CUpdateTappMarker()
                        {
                            entity = entity,
                            show = true,
                            ssOffsett = ssOffsett
                        });
                    }
                    else {
                        // No entity at the coordinate, so the marker points at the cell's world
                        // position instead.
                        Vector3 worldPos = new Vector3();
                        modules.level.Grid.ConvertRealCoordToWorldSpace(targetCoord.x, targetCoord.y, ref worldPos);
                        Messenger.Dispatch<CUpdateTappMarker>(new CUpdateTappMarker()
                        {
                            targetVector = worldPos,
                            show = true,
                            ssOffsett = ssOffsett
                        });
                    }
                    break;
                case type.GUI:
                    // Nothing is dispatched when the path no longer resolves; the property is read
                    // again below, which searches a second time.
                    if (TargetTransform == null)
                        return;
                    Messenger.Dispatch<CUpdateTappMarker>(new CUpdateTappMarker()
                    {
                        uiElement = TargetTransform,
                        show = true,
                        ssOffsett = ssOffsett
                    });
                    break;
            }
        }
    }
}
