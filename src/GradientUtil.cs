using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a Gradient key by key: GradientUtil.Create().SetColor(a, 0f).SetColor(b, 1f).gradient.
/// Each key sets both the colour and its alpha at the given time.
/// </summary>
public class GradientUtil
{
    private List<GradientColorKey> colorKeys = new List<GradientColorKey>();
    private List<GradientAlphaKey> alphaKeys = new List<GradientAlphaKey>();

    public Gradient gradient { get; private set; }

    private GradientUtil()
    {
        gradient = new Gradient();
    }

    public static GradientUtil Create()
    {
        return new GradientUtil();
    }

    public GradientUtil SetColor(Color color, float time)
    {
        colorKeys.Add(new GradientColorKey(color, time));
        alphaKeys.Add(new GradientAlphaKey(color.a, time));
        gradient.SetKeys(colorKeys.ToArray(), alphaKeys.ToArray());
        return this;
    }
}
