/*
 * Sets the scaleFactor of every CanvasScaler under this object, inactive ones included, to the
 * screen height divided by scaleFromSize, clamped to minScale..maxScale; a 1000-pixel screen with
 * scaleFromSize 500 gives 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class RetinaUi : MonoBehaviour
{
    public int scaleFromSize = 500;
    public float minScale = .5f;
    public float maxScale = 4f;

    public bool alwaysRetinaOverride;

    private float _scaleFactor = 1f;
    private int _screenHeight;

    private int _scaleFromSize;
    private float _minScale;
    private float _maxScale;

    private void Awake()
    {
        UpdateResolution();
    }

    private void LateUpdate()
    {
        // Recomputes when the screen height or any of the three inspector settings differs from
        // the copies taken at the last update.
        if (_screenHeight != Screen.height || _scaleFromSize != scaleFromSize || _minScale != minScale || _maxScale != maxScale)
        {
            UpdateResolution();
        }
    }

    private void UpdateResolution()
    {
        // The copies are stored before the early return, so an unchanged factor still stops this
        // from running again every frame.
        _scaleFromSize = scaleFromSize;
        _minScale = minScale;
        _maxScale = maxScale;
        _screenHeight = Screen.height;
        float factor = Mathf.Clamp(_screenHeight / (float)scaleFromSize, minScale, maxScale);
        if (factor == _scaleFactor)
        {
            return;
        }
        // A non-positive result is replaced with a tiny positive factor.
        if (factor <= 0)
        {
            factor = .0001f;
        }
        _scaleFactor = factor;
        CanvasScaler[] scalers = GetComponentsInChildren<CanvasScaler>(true);
        foreach (CanvasScaler scaler in scalers)
        {
            scaler.scaleFactor = _scaleFactor;
        }
    }
}
