/*
 * Message carrying a single WeatherManager.WeatherData field.
 */
using Zalvivo.Managers;

namespace Zalvivo {
    /// <summary>
    /// NWeatherUpdated message
    /// </summary>
    public class NWeatherUpdated : SollaVik.Message {

        public WeatherManager.WeatherData weatherData;
    }
}
