/*
 * Draws the sibling Reporter's GUI on every OnGUI pass, using the reference cached in Awake.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour
{
    Reporter reporter;
    public ReporterGUI()
    {
    }

    void Awake()
    {
        reporter = gameObject.GetComponent<Reporter>();
    }

    void OnGUI()
    {
        reporter.OnGUIDraw();
    }
}
