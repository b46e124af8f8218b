/*
 * Turns weather readings into visuals. Each NWeatherUpdated message is normalized into sun,
 * temperature and wind values between 0 and 1, and these pick which snow, rain, sunshaft, wind and
 * glow particle effects run and at what emission rate. The same values drive two-second coroutines
 * that blend the main light's colour and intensity, the gradient plane's top and bottom colours,
 * and the frost tint toward new targets. After each update it dispatches NWeatherEffectsUpdated
 * with the flags, intensities and raw weather data. Level load and unload messages show or hide
 * the effects container, and loading also resets the frost.
 */
using System.Collections;

using SollaVik;

using Zalvivo;

using UnityEngine;

/// <summary>
/// Handles the visual representation of the many different weather effects possible. It both calculates which effects
/// should currently be active, and it takes care of animating frost and directional lighting colours.
///
/// Note that it uses the values of the weather manager. To ignore incoming weather values,
/// set the <b>useWeatherManager</b> boolean to false. 
/// </summary>
public class WeatherEffectsController : MonoBehaviour {

    #region Constants

    /// <summary>
    /// Seconds that each light, gradient and frost blend takes to reach its target.
    /// </summary>
    private const float UPDATE_DURATION = 2.0f;

    // These should match the range of the underlying value set in Windspeed.dat, TemperatureTensors and IrradiationTensors respectivelly
    private const float SUN_MAX = 100f;
    private const float SUN_MIN = 0f;

    private const float TEMPERATURE_MAX = 20f;
    /// <summary>
    /// Temperature normalization assumes a range symmetric about zero, so 0 degrees maps to 0.5.
    /// </summary>
    private const float TEMPERATURE_MIN = -20f;

    private const float WIND_MAX = 20;
    private const float WIND_MIN = 0;

    #endregion

    #region Settings

    /// <summary>
    /// When false, incoming readings leave the normalized values and the light blend untouched.
    /// Effects are still re-evaluated and the update message is still dispatched.
    /// </summary>
    public bool useWeatherManager = true;

    #endregion

    #region Properties

    public GameObject container;

    public ParticleSystem heavySnowEffect;
    public ParticleSystem heavyRainEffect;
    public ParticleSystem heavySunshaftEffect;

    public ParticleSystem lightSnowEffect;
    public ParticleSystem lightRainEffect;
    public ParticleSystem lightSunshaftEffect;

    public ParticleSystem windEffect;
    public ParticleSystem glowdotEffect;

    public Renderer frostEffect;
    public Renderer gradientPlane;

    [Range(SUN_MIN, SUN_MAX)]
    public float _sun;

    [Range(TEMPERATURE_MIN, TEMPERATURE_MAX)]
    public float _temperature;

    [Range(WIND_MIN, WIND_MAX)]
    public float _wind;

    public WeatherVisualData weatherVisualData;

    #endregion

    #region Private state

    private Light _mainLight;

    /// <summary>
    /// Normalized weather values, in 0..1 for in-range input, shared by the blend coroutines and
    /// updateEffects.
    /// </summary>
    private float _sunNormalized;
    private float _temperatureNormalized;
    private float _windNormalized;

    private NWeatherEffectsUpdated weatherEffects;

	#endregion

	#region MonoBehaviour

	private void Start() {
        this._mainLight = this.GetComponent<Light>();
        // Copies the materials so that the sharedMaterial writes below change only this
        // controller's copies, not assets shared with other renderers.
        this.frostEffect.material = new Material(this.frostEffect.material);
        this.gradientPlane.material = new Material(this.gradientPlane.material);

        Messenger.AddListener<NWeatherUpdated>(this.WeatherUpdated);
        Messenger.AddListener<CLoadLevel>(this.OnLevelLoaded);
        Messenger.AddListener<CUnloadLevel>(this.OnLevelUnloaded);
    }

    #endregion

    #region Message Handlers

    private void OnLevelLoaded(CLoadLevel msg) {
        Color frostColor = new Color(1, 1, 1, 0);
        // Resets the frost to fully transparent at each level load.
        this.frostEffect.sharedMaterial.SetColor("_TintColor", frostColor);
        this.container.SetActive(true);
    }

    private void OnLevelUnloaded(CUnloadLevel msg) {
        this.container.SetActive(false);
    }

    private void WeatherUpdated(NWeatherUpdated msg) {
        if (this.useWeatherManager) {
            this._sunNormalized = msg.weatherData.sun / SUN_MAX;
            // For example, -20 maps to 0, 0 to 0.5 and 20 to 1.
            this._temperatureNormalized = msg.weatherData.temperature / (TEMPERATURE_MAX*2) + 0.5f;
            this._windNormalized = msg.weatherData.wind / WIND_MAX;

            // Each update starts a fresh blend from whatever values are current at that moment.
            this.StartCoroutine(this.updateWeather(UPDATE_DURATION));
        }
                
        NWeatherEffectsUpdated update = this.updateEffects();
        update.weatherData = msg.weatherData;
        Messenger.Dispatch(update);
    }

    #endregion

    #region Frost/Colour Lerping

    private IEnumerator updateWeather(float lerpDuration) {
        float elapsedTime = 0.0f;

        Color src_lightColor = this._mainLight.color;
        var src_lightIntensity = this._mainLight.intensity;
        Color src_topColor = this.gradientPlane.sharedMaterial.GetColor("_TopColor");
        Color src_btmColor = this.gradientPlane.sharedMaterial.GetColor("_BtmColor");

        // The targets are the gradients and curves sampled at the normalized sun and temperature.
        Color dst_lightColor = this.weatherVisualData.sunColor.Evaluate(this._sunNormalized);
        var dst_lightIntensity = this.weatherVisualData.sunIntensity.Evaluate(this._sunNormalized);
        Color dst_topColor = this.weatherVisualData.topColor.Evaluate(this._temperatureNormalized);
        Color dst_btmColor = this.weatherVisualData.bottomColor.Evaluate(this._temperatureNormalized);

        while (elapsedTime < lerpDuration) {
            elapsedTime += Time.deltaTime;

            // lerp can pass 1 on the last frame, but Color.Lerp and Mathf.Lerp clamp it, so the
            // values end exactly on target.
            var lerp = elapsedTime / lerpDuration;

            this._mainLight.color = Color.Lerp(src_lightColor, dst_lightColor, lerp);
            this._mainLight.intensity = Mathf.Lerp(src_lightIntensity, dst_lightIntensity, lerp);
            this.gradientPlane.sharedMaterial.SetColor("_TopColor", Color.Lerp(src_topColor, dst_topColor, lerp));
            this.gradientPlane.sharedMaterial.SetColor("_BtmColor", Color.Lerp(src_btmColor, dst_btmColor, lerp));
            yield return null;
        }
    }

    private NWeatherEffectsUpdated updateEffects() {
        this.weatherEffects = new NWeatherEffectsUpdated();
        // Sunshafts are light for sun in [0.5, 0.75) and heavy at 0.75 and above.
        this.weatherEffects.lightSunEnabled = this._sunNormalized >= 0.5f && this._sunNormalized < 0.75f ? true : false;
        this.weatherEffects.heavySunEnabled = this._sunNormalized >= 0.75f ? true : false;
        // Snow and rain need sun below 0.5 and split at temperature 0.5 (0 degrees), and wind
        // above 0.5 (10) makes them heavy. For example, sun 30, temperature -5 and wind 15
        // normalize to 0.3, 0.375 and 0.75, giving heavy snow at a rate of (1 - 0.3) * 120 = 84.
        this.weatherEffects.lightSnowEnabled = this._temperatureNormalized < 0.5f && this._sunNormalized < 0.5f && this._windNormalized <= 0.5f ? true : false;
        this.weatherEffects.heavySnowEnabled = this._temperatureNormalized < 0.5f && this._sunNormalized < 0.5f && this._windNormalized > 0.5f ? true : false;
        this.weatherEffects.lightRainEnabled = this._temperatureNormalized >= 0.5f && this._sunNormalized < 0.5f && this._windNormalized <= 0.5f ? true : false;
        this.weatherEffects.heavyRainEnabled = this._temperatureNormalized >= 0.5f && this._sunNormalized < 0.5f && this._windNormalized > 0.5f ? true : false;
        // Wind shows only when sun is 0.5 or more and wind is above 0.25; glow dots need both sun
        // and temperature above 0.75.
        this.weatherEffects.windEnabled = this._windNormalized > 0.25f && this._sunNormalized >= 0.5f;
        this.weatherEffects.glowdotEnabled = this._sunNormalized > 0.75 && this._temperatureNormalized > 0.75f;

        this.lightSunshaftEffect.enableEmission = this.weatherEffects.lightSunEnabled;
        this.lightSunshaftEffect.emissionRate = this._sunNormalized;

        this.heavySunshaftEffect.enableEmission = this.weatherEffects.heavySunEnabled;
        this.heavySunshaftEffect.emissionRate = this._sunNormalized;

        this.lightSnowEffect.enableEmission = this.weatherEffects.lightSnowEnabled;
        this.lightSnowEffect.emissionRate = (1.0f - this._sunNormalized) * 60;

        this.heavySnowEffect.enableEmission = this.weatherEffects.heavySnowEnabled;
        this.heavySnowEffect.emissionRate = (1.0f - this._sunNormalized) * 120;

        this.lightRainEffect.enableEmission = this.weatherEffects.lightRainEnabled;
        this.lightRainEffect.emissionRate = (1.0f - this._sunNormalized) * 60;

        this.heavyRainEffect.enableEmission = this.weatherEffects.heavyRainEnabled;
        this.heavyRainEffect.emissionRate = (1.0f - this._sunNormalized) * 120;

        this.windEffect.enableEmission = this.weatherEffects.windEnabled;
        this.windEffect.emissionRate = this._windNormalized * 5.0f;

        this.glowdotEffect.enableEmission = this.weatherEffects.glowdotEnabled;

        // Frost is forever
        this.StartCoroutine(this.updateFrostEffect(UPDATE_DURATION));

        // Intensities are rescaled to 0..1: wind from 0.25 upward, rain and snow as sun falls
        // below 0.5, and sun above 0.5. For wind 0.75, (0.75 - 0.25) / 0.75 gives about 0.67.
        this.weatherEffects.windIntensity = Mathf.Clamp((this._windNormalized - 0.25f) / 0.75f, 0, 1);
        this.weatherEffects.rainIntensity = Mathf.Clamp((1.0f - this._sunNormalized - 0.5f) / 0.5f, 0, 1);
        this.weatherEffects.snowIntensity = Mathf.Clamp((1.0f - this._sunNormalized - 0.5f) / 0.5f, 0, 1);
        this.weatherEffects.sunIntensity = Mathf.Clamp((this._sunNormalized - 0.5f) / 0.5f, 0, 1);

        return this.weatherEffects;
    }

    private IEnumerator updateFrostEffect(float lerpDuration) {
        float elapsedTime = 0.0f;

        Color src_frostColor = this.frostEffect.sharedMaterial.GetColor("_TintColor");

        Color dst_frostColor = src_frostColor;
        // Frost appears only below normalized 0.05, which is -18 degrees; at -20 its alpha reaches
        // 0.05.
        dst_frostColor.a = Mathf.Clamp(0.05f - this._temperatureNormalized, 0, 0.1f);

        while (elapsedTime < lerpDuration) {
            elapsedTime += Time.deltaTime;

            var lerp = elapsedTime / lerpDuration;

            this.frostEffect.sharedMaterial.SetColor("_TintColor", Color.Lerp(src_frostColor, dst_frostColor, lerp));
            yield return null;
        }
    }

    #endregion
}
