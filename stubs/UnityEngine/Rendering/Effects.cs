// Stand-in for UnityEngine.Light, ParticleSystem, Animator, AnimatorStateInfo and AudioListener: inert, they keep what is set.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    public sealed class ParticleSystem : Component
    {
        private bool playing;

        /// <summary>Length of one cycle in seconds; above zero so the game's auto-destruct waits end.</summary>
        public float duration { get { return 1f; } }
        public bool enableEmission { get; set; } = true;
        public float emissionRate { get; set; } = 10f;

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Emit(int count) { }
    }

    public struct AnimatorStateInfo
    {
        /// <summary>No animation runs, so the current state has reached whatever tag is asked for.</summary>
        public bool IsTag(string tag) { return true; }
    }

    public sealed class Animator : Behaviour
    {
        private readonly HashSet<string> triggers = new HashSet<string>();

        public void SetTrigger(string name) { triggers.Add(name); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }

    public sealed class AudioListener : Behaviour
    {
        static AudioListener() { Engine.Resetting += () => volume = 1f; }

        public static float volume { get; set; } = 1f;
    }
}
