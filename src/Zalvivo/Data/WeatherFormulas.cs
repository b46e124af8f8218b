/*
 * Groups the curves that map temperature to consumption, and sun energy and wind speed to
 * production.
 */
using UnityEngine;

namespace Zalvivo.Data
{
    public class WeatherFormulas
    {
        public AnimationCurve ConsumptionByTemperature;
        public AnimationCurve ProductionBySunEnergy;
        public AnimationCurve ProductionByWindSpeed;
    }
}
