/*
 * Passes the configured weather control data to the weather module's SetWeather when activated, so
 * a timeline or trigger can change the weather at a chosen moment.
 */
using Zalvivo.Data;
using Zalvivo.Events;
using Zalvivo.Managers;
using FullSerializer;
using SollaVik;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class WeatherEvent : EventBase
    {
        [UnityEngine.SerializeField]
        public Zalvivo.Managers.WeatherManager.WeatherControllData weatherData;

        public override void Activate()
        {
            this.modules.weather.SetWeather(weatherData);
        }
    }
}
