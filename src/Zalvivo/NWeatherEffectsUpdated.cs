/*
 * Message carrying WeatherData plus float intensities for rain, snow, wind and sun, and on/off
 * flags for light and heavy rain, sun and snow, for wind and for glowdot.
 */
using Zalvivo.Managers;

namespace Zalvivo {
    /// <summary>
    /// NWeatherEffectsUpdated.
    /// </summary>
    public class NWeatherEffectsUpdated : SollaVik.Message {

        public WeatherManager.WeatherData weatherData;
        public float rainIntensity;
        public float snowIntensity;
        public float windIntensity;
        public float sunIntensity;
        public bool lightRainEnabled;
        public bool heavyRainEnabled;
        public bool lightSunEnabled;
        public bool heavySunEnabled;
        public bool lightSnowEnabled;
        public bool heavySnowEnabled;
        public bool windEnabled;
        public bool glowdotEnabled;
    }
}
