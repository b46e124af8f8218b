// Stands in for Unity's Standard Assets image effects: inert camera components that only keep enabled.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Antialiasing : MonoBehaviour
    {
    }

    public class ColorCorrectionCurves : MonoBehaviour
    {
    }

    public class BloomOptimized : MonoBehaviour
    {
    }
}
