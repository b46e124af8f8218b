/*
 * Component holding two serialized lists: strings and Vector2 points.
 */
using System.Collections.Generic;
using UnityEngine;

public class DemoBehaviour : MonoBehaviour {
    public List<string> wishlist = new List<string>();
    public List<Vector2> points = new List<Vector2>();
    public DemoBehaviour()
    {
    }
}
