/*
 * Draws random temperature, sun and wind values within configured ranges, broadcasts them, and
 * draws new values each season while a level runs. Formulas arrive with the default data, and the
 * starting ranges arrive with each loaded level. Loading a level also hooks Update into the level
 * manager's update event until that level unloads. Consumers and producers are given percentages
 * read from the formula curves at the current values.
 */
using System;
using UnityEngine;
using SollaVik;
using Zalvivo.Interfaces;
using Zalvivo.Data; 
using Zalvivo.UI;

namespace Zalvivo.Managers{
	public class WeatherManager{

        public struct WeatherData{
            public float temperature;
            public float sun;
            public float wind;

            /// <summary>
            /// Each value comes from UnityEngine.Random.Range(float, float), inclusive at both
            /// ends, so equal min and max give that exact value.
            /// </summary>
            public WeatherData(WeatherControllData wcd)
            {
                temperature = UnityEngine.Random.Range(wcd.minTemperature, wcd.maxTemperature);
                sun = UnityEngine.Random.Range(wcd.minSun, wcd.maxSun);
                wind = UnityEngine.Random.Range(wcd.minWind, wcd.maxWind);
            }
        }

        public struct WeatherControllData{
            public float minTemperature;
            public float maxTemperature;
            public float minSun;
            public float maxSun;
            public float minWind;
            public float maxWind;            
        }

        public WeatherData CurrentWeater { get; private set; }

        public float CurrentTemperature { get { return CurrentWeater.temperature; } }
        public float CurrentSun { get { return CurrentWeater.sun; } }
        public float CurrentWind { get { return CurrentWeater.wind; } }


        public float CurrentConsumprion { get { return formulas.ConsumptionByTemperature.Evaluate(CurrentWeater.temperature); } }
        public float CurrentWindProduction { get { return formulas.ProductionByWindSpeed.Evaluate(CurrentWeater.wind); } }
        public float CurrentSunProduction { get { return formulas.ProductionBySunEnergy.Evaluate(CurrentWeater.sun); } }

        public WeatherManager(){
            startTime = 0;
            // A new season begins once 5 units of HyperTime.time have passed.
            seasonDuration = 5;

            Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
            Messenger.AddListener<NLevelUnloading>(OnLevelUnload);
            Messenger.AddListener<NDefaultDataLoaded>(OnDefaultsLoaded);

            weatherUpdated = new NWeatherUpdated();
        }

        private void OnDefaultsLoaded(NDefaultDataLoaded msg)
        {
            formulas = msg.data.weatherFormulas;
        }

        private void OnLevelUnload(NLevelUnloading msg){
            // Unhooking stops weather changes between levels and prevents a second subscription on
            // the next load.
            msg.levelManager.OnUpdate -= Update;
        }

        private void OnLevelLoaded(NLevelLoaded msg){
            currentData = msg.level.startWeather;
            // Resetting to zero lets the first Update restart the season clock.
            startTime = 0;

            msg.levelManager.OnUpdate += Update;
            UpdateWeather();
        }

		public void Update (){
            // Zero means the clock has not started. If the first Update runs at time 12, the
            // season ends at 17 or later.
            if(startTime == 0){
                startTime = HyperTime.time;
            }

            if(HyperTime.time - startTime >= seasonDuration){
                // The clock restarts from now rather than from startTime plus the duration, so
                // time past the boundary is dropped.
                startTime = HyperTime.time;
                UpdateWeather();
            }
		}

        /// <summary>
        /// The new ranges take effect at once, but the season timer keeps running from its previous
        /// start.
        /// </summary>
        public void SetWeather(WeatherControllData weatherData)
        {
            currentData = weatherData;
            UpdateWeather();
        }

        private void UpdateWeather(){
            CurrentWeater = new WeatherData(currentData);

            // The same message object is reused for every dispatch; only its weather data changes.
            weatherUpdated.weatherData = CurrentWeater; 
            Messenger.Dispatch(weatherUpdated);
        }

        public void UpdateConsumer(IConsumer consumer){
            // Consumers without UseWeather keep their existing percentage.
            if(consumer.Data.UseWeather){
                consumer.Data.ConsumptionPercentage = CurrentConsumprion;
            }
        }

        public void UpdateProducer(IProducer producer)
        {
            // Only wind and sun producers are updated; other production types are left untouched.
            if(EntityTypeHelper.GetProductionType(producer.Data.Type) == EntityType.WIND)
            {
                producer.Data.ProductionPercentage = CurrentWindProduction;
            }
            if (EntityTypeHelper.GetProductionType(producer.Data.Type) == EntityType.SUN)
            {
                producer.Data.ProductionPercentage = CurrentSunProduction;
            }
        }

        private WeatherControllData currentData;

        private WeatherFormulas formulas;

        private float startTime;
        private float seasonDuration;

        NWeatherUpdated weatherUpdated;

	}
}
