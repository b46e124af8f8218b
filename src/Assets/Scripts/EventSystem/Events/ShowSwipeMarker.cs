/*
 * Timeline event that shows a swipe marker on activation, anchored either to a grid coordinate or
 * to a UI element chosen in the inspector. The anchor enum decides which settings the inspector
 * shows and which branch Activate takes. A UI target is stored as a hierarchy path string, so it
 * survives serialization and is looked up again on each read of TargetTransform. Both branches
 * send the same direction flag and screen-space offset.
 */
using UnityEngine;
using Zalvivo.Events;
using SollaVik;
using FullSerializer;
using Zalvivo;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class ShowSwipeMarker : EventBase
    {
        public enum type { ENTITY, GUI }
        [SerializeField]
        public type Anchor;

        [FullInspector.InspectorShowIf("ShowEntity")]
        [SerializeField]
        public Zalvivo.Sim.Point targetCoord;

        /// <summary>
        /// Cache of the last resolved UI target; it is not serialized, so after loading only
        /// uiHierarchyPath can restore it.
        /// </summary>
        RectTransform _target;

        [SerializeField]
        public bool Up;

        [SerializeField]
        public Vector2 ssOffsett;

        /// <summary>
        /// The InspectorShowIf attributes name these properties as strings, so renaming them breaks
        /// the inspector conditions.
        /// </summary>
        bool ShowEntity { get { return Anchor == type.ENTITY; } }

        bool ShowGUI { get { return Anchor == type.GUI; } }

        /// <summary>
        /// Disabled in the inspector so that it is set only through the TargetTransform setter.
        /// </summary>
        [FullInspector.InspectorShowIf("ShowGUI")]
        [FullInspector.InspectorDisabled]
        [SerializeField]
        public string uiHierarchyPath = string.Empty;

        [FullInspector.ShowInInspector]
        [FullInspector.InspectorShowIf("ShowGUI")]
        public RectTransform TargetTransform
        {
            // Each read looks the path up again with GameObject.Find. If no object matches the
            // path, the target is null.
            get
            {
                if (uiHierarchyPath != string.Empty)
                {
                    _target = GameObject.Find(uiHierarchyPath)?.GetComponent<RectTransform>();
                }

                return _target;
            }
            // Stores the full path from the root, for example "Canvas/Panel/Button", so the target
            // can be found again after loading. A null value clears the path.
            set
            {
                _target = value;
                if (value == null)
                {
                    uiHierarchyPath = string.Empty;
                    return;
                }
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

        public override void Activate()
        {
            switch (Anchor)
            {
                case type.ENTITY:
                    Zalvivo.Interfaces.ICircuitEntityBehaviour entity;
                    // If an entity stands at the coordinate, the marker follows that entity;
                    // otherwise it is placed at the coordinate's world-space position.
                    modules.entities.GetEntityAt(targetCoord, out entity);

                    if (entity != null)
                        Messenger.Dispatch(new CUpdateSwipeMarker()
                        {
                            entity = entity,
                            up = Up,
                            show = true,
                            ssOffsett = ssOffsett
                        });
                    else
                    {
                        // Starts at zero and is filled by reference from the grid, so the marker
                        // points at this fixed spot.
                        Vector3 point = Vector3.zero;
                        modules.level.Grid.ConvertRealCoordToWorldSpace(targetCoord.x, targetCoord.y, ref point);

                        Messenger.Dispatch(new CUpdateSwipeMarker()
                        {
                            targetVector = point,
                            up = Up,
                            show = true,
                            ssOffsett = ssOffsett
                        });
                    }
                    break;
                case type.GUI:
                    // Skips the dispatch when the path is empty or no longer matches a scene
                    // object, so no marker appears. Each read of TargetTransform repeats the
                    // lookup, so this check and the dispatch below each search the scene.
                    if (TargetTransform == null)
                        return;
                    Messenger.Dispatch(new CUpdateSwipeMarker()
                    {
                        uiElement = TargetTransform,
                        up = Up,
                        show = true,
                        ssOffsett = ssOffsett
                    });
                    break;
            }
        }
    }
}
