/*
 * Switches particle emission on or off to follow the On flag of the parent object's
 * ProducerBehaviour. The flag is rechecked when a level finishes loading and when that producer
 * reports a production change, and unloading turns emission off.
 */
using SollaVik;

using Zalvivo;
using Zalvivo.Behaviours.Entities;

using UnityEngine;

/// <summary>
/// Toggles particles when level is loading, ends or production changes.
/// </summary>
public class ProducerParticles : MonoBehaviour {
    public ParticleSystem particles;

    private ProducerBehaviour _producerBehaviour;
    private bool _isOn;

    private void Start() {
        Messenger.AddListener<NLevelLoaded>(OnLoaded);
        Messenger.AddListener<NLevelBeforeUnloading>(OnUnloading);
        Messenger.AddListener<NProductionChanged>(OnChangedProduction);

        this._producerBehaviour = this.transform.parent.GetComponent<ProducerBehaviour>();
    }

    private void OnLoaded(NLevelLoaded msg) {
        this.checkProducerState();
    }

    private void OnUnloading(NLevelBeforeUnloading msg) {
        this.particles.enableEmission = false;
    }

    private void OnChangedProduction(NProductionChanged msg) {
        // Production change messages for other producers are ignored.
        if (msg.entity != this._producerBehaviour) {
            return;
        }

        this.checkProducerState();
    }

    private void checkProducerState() {
        // _isOn mirrors the last state read and is used only to pick the emission toggle below.
        this._isOn = this._producerBehaviour.Data.On;
        if (this._isOn) {
            this.particles.enableEmission = true;
        } else {
            this.particles.enableEmission = false;
        }
    }
}
