using UnityEngine;

/// <summary>
/// Basic movement for a Tornado.
/// </summary>
public class Tornado : MonoBehaviour {
    public Vector3 axis = new Vector3(0,0,1);
    public float speed = 1000;

	private void Start () {
	}

	private void Update () {
        // Spins in place about its own position. Speed is in degrees per second, so 1000 is about
        // 2.8 turns per second.
        transform.RotateAround(transform.position, this.axis, this.speed * Time.deltaTime);
	}
}
