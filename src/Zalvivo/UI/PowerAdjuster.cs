using UnityEngine;
using SollaVik;
using Zalvivo.Interfaces;

namespace Zalvivo.UI {
    /// <summary>
    /// The player's production control for the selected producer. It acts only on producers whose
    /// definition is UserEditable; its widget passes the player's value (0..1) to OnValueChanged.
    /// </summary>
    public class PowerAdjuster : MonoBehaviour {

        /// <summary>
        /// Range of the pause between Hz warning flashes; NotificationWindow shortens it the
        /// further the Hz is from balanced.
        /// </summary>
        public const float minFlashOffTime = 0.1f;
        public const float maxFlashOffTime = 1f;

        private IProducer producer;
        private NValueAdjusterChanged valueChanged;

        void Awake()
        {
            valueChanged = new NValueAdjusterChanged();
            Messenger.AddListener<NSelectedEntity>(OnSelectedEntity);
            Messenger.AddListener<NDeselectedEntity>(OnDeselectedEntity);
            Messenger.AddListener<QVisibleAdjuster>(OnVisibleQuery);
        }

        void OnDestroy()
        {
            Messenger.RemoveListener<NSelectedEntity>(OnSelectedEntity);
            Messenger.RemoveListener<NDeselectedEntity>(OnDeselectedEntity);
            Messenger.RemoveListener<QVisibleAdjuster>(OnVisibleQuery);
        }

        void OnSelectedEntity(NSelectedEntity msg)
        {
            var selected = msg.entity as IProducer;
            producer = (selected != null && selected.Data.UserEditable) ? selected : null;
        }

        void OnDeselectedEntity(NDeselectedEntity msg)
        {
            producer = null;
        }

        void OnVisibleQuery(QVisibleAdjuster msg)
        {
            // Or-ed in so other listeners can also answer true.
            msg.value |= producer != null;
        }

        /// <summary>
        /// Sets the production percentage of the selected producer; ignored when none is selected.
        /// </summary>
        public void OnValueChanged(float value)
        {
            if (producer == null)
                return;
            producer.Data.ProductionPercentage = value;
            valueChanged.value = producer.Data.ProductionPercentage;
            valueChanged.binary = false;
            Messenger.Dispatch(valueChanged);
        }
    }
}
