using System.Collections;

using UnityEngine;

/// <summary>
/// Kills particle system after it is finished.
/// </summary>
public class ParticleKiller : MonoBehaviour {
    public ParticleSystem particles;

    IEnumerator Start() {
        // Without a particles reference the object is never destroyed; only a warning is logged.
        if (particles != null) {
            yield return new WaitForSeconds(this.particles.duration);
            Destroy(this.gameObject);
        } else {
            D.Warn("No particle component on " + this.gameObject.name + ".");
        }
    }
}
