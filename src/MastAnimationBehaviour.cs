/*
 * Watches the mast's Animator until its current state carries the AnimationComplete tag, then
 * dispatches a completion message with the sibling CableBehaviour. From then on, messenger events
 * are matched against that cable. A breakdown spawns one lasting overload effect, held in
 * _localParticleSystem, while an overload spawns a one-off burst that destroys itself after its
 * duration. Reconnecting or removing the cable stops the lasting effect's emission and destroys it
 * one duration later, and level unloading destroys it at once. Listeners are added in Start and
 * removed in OnDestroy.
 */
using System.Collections;
using SollaVik;
using Zalvivo;
using Zalvivo.Behaviours.Entities;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class MastAnimationBehaviour : MonoBehaviour {

    public GameObject mesh;
	public GameObject overloadParticlePrefab;
	public Transform overloadPoint;
	
	private AnimatorStateInfo _animStateInfo;
	private Animator _anim;
	private CableBehaviour _thisCable;
    private ParticleSystem _localParticleSystem;
    
    void OnEnable ()
    {
        _anim = GetComponent<Animator>();
        _animStateInfo = _anim.GetCurrentAnimatorStateInfo(0);
        // The wait runs on the shared CoroutineHelper instance rather than on this component.
        CoroutineHelper.instance.StartCoroutine(WaitForAnimationComplete());
    }
    
    void Start () {
		Messenger.AddListener<NOverloadedEntity>(OnOverloaded);
	    Messenger.AddListener<NBreakDownEntity>(OnBreakdown);
		Messenger.AddListener<NEntityConnected>(OnConnected);
	    Messenger.AddListener<NLevelBeforeUnloading>(OnUnload);
	    Messenger.AddListener<NRemovedEntity>(OnRemoved);
	}

	void OnDestroy () {
		Messenger.RemoveListener<NOverloadedEntity>(OnOverloaded);
	    Messenger.RemoveListener<NBreakDownEntity>(OnBreakdown);
		Messenger.RemoveListener<NEntityConnected>(OnConnected);
	    Messenger.RemoveListener<NLevelBeforeUnloading>(OnUnload);
	    Messenger.RemoveListener<NRemovedEntity>(OnRemoved);
	}

    IEnumerator WaitForAnimationComplete()
    {
        // loop over 1 frame rendering updates until the AnimationComplete tag is found
        while (!_animStateInfo.IsTag("AnimationComplete"))
        {
            _animStateInfo = _anim.GetCurrentAnimatorStateInfo(0);
            yield return null;
        }

        // dispatch the animation complete message
        NMastAnimationComplete mastAnimationComplete = new NMastAnimationComplete();
        // _thisCable is first assigned here, so cable messages handled before this point are
        // compared against null.
        _thisCable = GetComponent<CableBehaviour>();
        mastAnimationComplete.cable = _thisCable;
        Messenger.Dispatch(mastAnimationComplete);
    }

    void OnBreakdown(NBreakDownEntity msg)
    {
        // The null check keeps each mast to one lasting effect, so a second breakdown while one
        // exists spawns nothing.
        if (msg.entity == _thisCable && _localParticleSystem == null)
        {
            var instance =
                    Instantiate(overloadParticlePrefab, overloadPoint.position, Quaternion.identity);
                _localParticleSystem = instance.GetComponent<ParticleSystem>();
			_localParticleSystem.enableEmission = true;
        }
    }

    void OnOverloaded(NOverloadedEntity msg)
    {
        if (msg.entity == _thisCable)
        {
            var instance =
                    Instantiate(overloadParticlePrefab, overloadPoint.position, Quaternion.identity);
                ParticleSystem particle = instance.GetComponent<ParticleSystem>();
                // The burst is emitted by hand as 30 particles, and the instance is destroyed once
                // the system's duration has passed.
                particle.Emit(30);
                CoroutineHelper.instance.StartCoroutine(autodestructParticle(particle, particle.duration));
        }
    }

    void OnConnected(NEntityConnected msg)
    {
        if (_localParticleSystem != null && msg.entity == _thisCable)
        {
            _localParticleSystem.enableEmission = false;
            // Emission stops at once, and the object is destroyed one duration later by the timer
            // overload that tracks _localParticleSystem.
            CoroutineHelper.instance.StartCoroutine(autodestructParticle(_localParticleSystem.duration));
        }
    }

    void OnRemoved(NRemovedEntity msg)
    {
        if (_localParticleSystem != null && msg.entity == _thisCable)
	    {
					_localParticleSystem.enableEmission = false;
					CoroutineHelper.instance.StartCoroutine(autodestructParticle(_localParticleSystem.duration));
            }
    }
	
	void OnUnload (NLevelBeforeUnloading msg)
	{
	    if (_localParticleSystem != null)
	    {
	        // Destroys the effect immediately instead of waiting out its duration.
	        Destroy(_localParticleSystem.gameObject);    
	    }
		
	}
	
	IEnumerator autodestructParticle(ParticleSystem particle, float delay) {
		yield return new WaitForSeconds(delay);
		Destroy(particle.gameObject);
	}
	
	IEnumerator autodestructParticle(float delay) {
		// Captures the effect that is current when the timer is scheduled, so the check after the
		// wait can tell whether it was replaced.
		ParticleSystem timedEffect = _localParticleSystem;
		yield return new WaitForSeconds(delay);
        // Connect and remove can each start a timer, and unloading may already have destroyed the
        // effect, so the later timer can find nothing left to destroy. A timer leaves alone an
        // effect that a newer breakdown made after it started.
        if (_localParticleSystem != timedEffect)
            yield break;
        if (_localParticleSystem != null)
	    {
	        Destroy(_localParticleSystem.gameObject);  
	    }
        // Clearing the field lets a later breakdown spawn a fresh effect.
        _localParticleSystem = null;  
	}

}
