using UnityEngine;

/// <summary>
/// Holds color gradients and animation curves for weather behaviour.
/// </summary>
public class WeatherVisualData : ScriptableObject {
    /// <summary>
    /// These are sampled with 0..1 values: sun colour and intensity by sunlight, top and bottom sky
    /// colours by temperature.
    /// </summary>
    public Gradient sunColor;
    public AnimationCurve sunIntensity;
    public Gradient ambientColor;
    public AnimationCurve ambientIntensity;
    public Gradient topColor;
    public Gradient bottomColor;
}
