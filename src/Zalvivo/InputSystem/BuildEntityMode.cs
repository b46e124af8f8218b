/*
 * Input mode for placing and editing entities. On pointer down it records which hot key is held
 * and which entity the raycast hit, then broadcasts both through Messenger; on pointer up it
 * broadcasts the release. It claims both events, so older modes in the InputModes stack never see
 * them. While it is the newest active mode, the physics raycaster is limited to the build, ground
 * and entities layers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using SollaVik;
using Zalvivo.Interfaces;
using Zalvivo.Data;

namespace Zalvivo.InputSystem {
    public class BuildEntityMode : InputMode {
        /// <summary>
        /// Both message objects are created once and refilled before each dispatch, so listeners
        /// receive the same instances every time.
        /// </summary>
        private NPointerDownBuild pointerDownBuild;
        private NPointerUp pointerUp;

        /// <summary>
        /// Keys are checked in array order on pointer down, and the first held key wins. Move and
        /// Delete carry no entity type. Each producer entry combines the producer flag with its
        /// power source.
        /// </summary>
        public static Key[] keys = new Key[]{
            new Key{code=KeyCode.Alpha1, info="Small",       entityType=EntityType.SMALL,       mode=GenericStatus.CURRENT},
            new Key{code=KeyCode.Alpha2, info="Medium",      entityType=EntityType.MEDIUM,      mode=GenericStatus.CURRENT},
            new Key{code=KeyCode.Alpha3, info="Large",       entityType=EntityType.LARGE,       mode=GenericStatus.CURRENT},
            new Key{code=KeyCode.Alpha4, info="Transformer", entityType=EntityType.TRANSFORMER, mode=GenericStatus.CURRENT},
            new Key{code=KeyCode.Q,      info="Consumer",    entityType=EntityType.CONSUMER,    mode=GenericStatus.ADD},
            new Key{code=KeyCode.W,      info="Hydro power", entityType=EntityType.PRODUCER | EntityType.WATER, mode=GenericStatus.ADD},
            new Key{code=KeyCode.E,      info="Wind power",  entityType=EntityType.PRODUCER | EntityType.WIND,  mode=GenericStatus.ADD},
            new Key{code=KeyCode.R,      info="Solar power", entityType=EntityType.PRODUCER | EntityType.SUN,   mode=GenericStatus.ADD},
            new Key{code=KeyCode.T,      info="Sweden",      entityType=EntityType.SWEDEN,      mode=GenericStatus.ADD},
            new Key{code=KeyCode.M,      info="Move",        entityType=0,                      mode=GenericStatus.MOVE},
            new Key{code=KeyCode.D,      info="Delete",      entityType=0,                      mode=GenericStatus.DELETE},
        };

        public BuildEntityMode () {
            Context = GameContext.BUILD_ENTITY;
            pointerDownBuild = new NPointerDownBuild ();
            pointerUp = new NPointerUp ();
        }
        
        public override void SwitchTo (PhysicsRaycaster raycaster) {
            // Each mask property holds a layer index, so shifting 1 by it sets that layer's bit;
            // for example, layer 8 gives 256.
            raycaster.eventMask = (1 << (int)InputModes.Instance.buildMask | 1 << (int)InputModes.Instance.groundMask | 1 << (int)InputModes.Instance.entitiesMask);
        }
        
        public override bool OnPointerDown (PointerEventData data) {
            pointerDownBuild.pointerData = data;
            // Reset first, so a press with none of the keys held sends a null key rather than the
            // previous press's key.
            pointerDownBuild.key = null;
            foreach (var key in keys) {
                if (pointerDownBuild.key == null && Input.GetKey (key.code)) {
                    pointerDownBuild.key = key;
                    break;
                }
            }

            var go = data.pointerCurrentRaycast.gameObject;
            pointerDownBuild.entity = (go != null)? go.GetComponent<IGameEntityBehaviour>() : null;

            Messenger.Dispatch (pointerDownBuild);
            thisDown = true;
            return false;
        }
        bool thisDown;

        public override bool OnPointerUp (PointerEventData data) {
            // A release whose press was not taken by this mode returns true and passes on to the
            // older modes.
            if (!thisDown) {
                return true;
            }
            thisDown = false;
            EventSystem.current.SetSelectedGameObject (null);
            pointerUp.pointerData = data;
            Messenger.Dispatch (pointerUp);
            return false;
        }
        
        bool InBuildLayer (PointerEventData data) {
            var go = data.pointerCurrentRaycast.gameObject;
            if (go == null) {
                return false;
            }
            return ((int)InputModes.Instance.buildMask == go.layer);
        }
    }
}
