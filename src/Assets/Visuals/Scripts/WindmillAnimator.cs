/*
 * Spins each rotatable transform about its local z axis. The speed eases toward a target taken
 * from the sibling ProducerBehaviour's On flag and production percentage. The producer is looked
 * up each frame until it is found, and nothing turns without one.
 */
using Zalvivo.Behaviours.Entities;

using UnityEngine;

namespace Assets.Visuals.Scripts
{
    // ReSharper disable once InconsistentNaming
    public class WindmillAnimator : MonoBehaviour
    {
        public float maxRotationSpeed;
        public float accelleration;
        public Transform[] rotatables;

        private ProducerBehaviour producer;
        private float currentSpeed;

        private void OnEnable() {
            this.currentSpeed = 0;
        }

        private void Update()
        {
            if (this.producer == null) {
                this.producer = this.GetComponent<ProducerBehaviour>();
            }

            if (this.producer == null) {
                return;
            }

            // The target is in degrees per frame. For example, a max of 90, production 0.5 and a
            // 0.02 s frame give 0.9; a producer that is off eases down to 0.
            float targetRotationSpeed = this.producer.Data.On ? this.maxRotationSpeed * this.producer.Data.ProductionPercentage * Time.deltaTime : 0;
            float delta = targetRotationSpeed - this.currentSpeed;

            // Snaps to the target once it is within one frame's step, so the speed does not
            // overshoot back and forth around it.
            if (Mathf.Abs(delta) <= this.accelleration * Time.deltaTime)  {
                this.currentSpeed = targetRotationSpeed;
            } else {
                this.currentSpeed += Mathf.Sign(delta) * this.accelleration * Time.deltaTime;
            }

            int length = this.rotatables.Length;
            for (int index = 0; index < length; index++) {
                this.rotatables[index].Rotate(new Vector3(0, 0, this.currentSpeed));
            }
        }
    }
}
