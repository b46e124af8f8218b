/*
 * Flies pooled star objects from a point to gate positions along an animation curve, staggering
 * stars that start close together. Each active StarAnim holds one flight's progress. When a flight
 * is done, Update plays the star's impact, adds a star to the target gate and despawns the flight.
 * AnimateStars also fires onGateOpen with the star that will complete a gate.
 */
using System;
using SollaVik;
using UnityEngine;
using UnityEngine.Events;

namespace Zalvivo.NodeMenu
{
    [Serializable]
    public class AnimEvent : UnityEvent<StarAnim>
    {
    }

    /// <summary>
    /// One flight: time is its progress toward 1, and a negative starting value delays it.
    /// </summary>
    public class StarAnim
    {
        public Vector3 fromPos;
        public Vector3 toPos;
        public float time;

        public GameObject star;
        public NodeMapStar starBehaviour;

        public NodeGateBehaviour target;
    }

    [RequireComponent(typeof(NodeMapPools))]
    public class NodeStarAnim : MonoBehaviour
    {
        [SerializeField]
        private AnimationCurve animCurve;

        [SerializeField]
        private AnimEvent onGateOpen;

        [Tooltip("Seconds per world unit")]
        [SerializeField]
        private float speed = 1f;
        [SerializeField]
        private float delay = .3f;

        private ObjectPool<StarAnim> animations;

        private NodeMapPools pools;

        private float lastAnimAdded;
        private float lastOffset;

        private void Awake()
        {
            animations = new ObjectPool<StarAnim>(3, true);
            // Despawning only deactivates the star object.
            animations.OnDespawned = anim => { anim.star.SetActive(false); };
            pools = GetComponent<NodeMapPools>();
        }

        private void Update()
        {
            float dt = Time.deltaTime;

            int activeCount = animations.Actives.Count;
            // Walks from the end, so removing the current entry on despawn does not shift entries
            // still to be visited.
            for (int i = activeCount - 1; i >= 0; i--)
            {
                StarAnim anim = animations.Actives[i];
                if (anim.time >= 1)
                {
                    if (anim.starBehaviour != null)
                    {
                        anim.starBehaviour.OnAnimDone();
                    }
                    // The gate's count only changes here, when a star lands, which is why
                    // AnimateStars counts stars still in flight.
                    anim.target.AddStar(true);
                    animations.Despawn(anim);
                }
                else
                {
                    // Progress grows by deltaTime / speed, so a flight lasts speed seconds
                    // whatever its length; Vector3.Lerp clamps the curve value to the two ends.
                    anim.time += dt / speed;
                    float mod = animCurve.Evaluate(anim.time);
                    anim.star.transform.position = Vector3.Lerp(anim.fromPos, anim.toPos, mod);
                }
            }
        }

        public void AnimateStars(Vector3 fromPos, NodeGateBehaviour[] targets, int count)
        {
            StarAnim animation;
            NodeGateBehaviour target;
            int numSinceLastOpen = 0;
            for (int i = 0; i < count; i++)
            {
                target = targets[i];
                // Counts runs of the same gate in a row: targets G, G, H give 1, 2, 1.
                numSinceLastOpen = i > 0 && targets[i - 1] == target ? numSinceLastOpen + 1 : 1;
                animation = AnimateStar(fromPos, target);

                // Counts the stars already sent to this gate in this batch, so the opening fires
                // once, on the star that fills it; the count starts again when the gate changes.
                if (target.GetNumStars() + numSinceLastOpen == target.GetRequiredStars())
                {
                    // A gate needing 3 that already has 1: in a run of three stars, the second
                    // gives 1 + 2 = 3 and carries the event.
                    onGateOpen.Invoke(animation);
                }
            }
        }

        private StarAnim AnimateStar(Vector3 fromPos, NodeGateBehaviour target)
        {
            // A star added within delay of the last one starts later by the remaining gap plus the
            // offsets built up so far. With delay 0.3 and three calls in one frame after a pause,
            // start times are 0, -0.3 and -0.6. These are progress units, so in seconds they scale
            // by speed. Once more than delay passes, the build-up resets.
            float dtLastAnim = Time.time - lastAnimAdded;
            if (dtLastAnim > delay)
            {
                lastOffset = 0;
            }
            float dt = Mathf.Clamp(dtLastAnim, 0, delay);
            float offset = delay - dt;
            StarAnim anim = null;
            animations.Spawn(ref anim);
            anim.star = pools.SpawnStarAnim(transform);
            anim.starBehaviour = anim.star.GetComponent<NodeMapStar>();
            anim.fromPos = fromPos;
            // The flight ends at the gate's position as it was at spawn.
            anim.toPos = target.transform.position;
            anim.target = target;
            anim.time = -(offset + lastOffset);
            lastAnimAdded = Time.time;
            lastOffset += offset;
            return anim;
        }
    }
}
