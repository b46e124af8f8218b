/*
 * Spins the object about Y at 100 degrees per second from its starting Euler angles.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    private Vector3 angle;
    public Rotate()
    {
    }

    void Start()
    {
        angle = transform.eulerAngles;        
    }

    void Update()
    {
        angle.y += Time.deltaTime * 100f;
        transform.eulerAngles = angle;
    }
}
