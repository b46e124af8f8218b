/*
 * A clickable object that dispatches a CConnectCable message carrying its mode, coordinate and
 * circuit entity, unless InputModes.IgnoreClick is set. Its setters return the component itself so
 * configuration calls can be chained.
 */
namespace Zalvivo.Helpers {
    using Interfaces;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Sim;
    using Utils;
    using Managers;
    using InputSystem;
    using Data;
    using Events;
    using SollaVik;

    public class CableConnector : MonoBehaviour, IPointerClickHandler {
    	
        [SerializeField] private GenericStatus mode;
        [SerializeField] private Point coord;
        [SerializeField] private ICircuitEntityBehaviour entity;

        public CableConnector SetMode(GenericStatus mode) {
            this.mode = mode;
            return this;
        }

        public CableConnector SetCoord(Point coord) {
            this.coord = coord;
            return this;
        }

        public CableConnector SetEntity(ICircuitEntityBehaviour entity) {
            this.entity = entity;
            return this;
        }
        
        public void OnPointerClick(PointerEventData eventData) {
            // The flag is checked on every click, so a click made while it is set is dropped
            // rather than queued.
            if (InputModes.IgnoreClick) return;
            Messenger.Dispatch<CConnectCable>(new CConnectCable(){
                mode = mode, 
                coord = coord, 
                entity = entity
            });
        }
    }
}
