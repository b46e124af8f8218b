/*
 * Holds a tension value kept within 0..1 and sets it from two values, or from a value within
 * bounds, either at once or by drifting over time. The over-time methods are meant to be called
 * each frame, since each call adds a time-scaled step to the current tension. It converts
 * implicitly to float by returning the tension.
 */
using UnityEngine;
using SollaVik;

namespace Zalvivo.Data
{
    public class ValueTension
    {
        public float Tension
        {
            get { return tension; }
        }

        private float tension;

        public ValueTension()
        {
            tension = 0;
        }

        public void Reset()
        {
            tension = 0;
        }

        public void Difference(float valueA, float valueB, float threshold, float range)
        {
            // Example: values 10 and 4 with threshold 2 and range 8 give (6 - 2) / 8 = 0.5.
            tension = (Mathf.Abs(valueA - valueB) - threshold) / range;
            tension = Mathf.Clamp01(tension);
        }
        
        public void Difference(float valueA, float valueB, float range)
        {
            tension = Mathf.Abs(valueA - valueB) / range;
            tension = Mathf.Clamp01(tension);
        }

        public void DifferenceOverTime(float valueA, float valueB, float threshold, float duration)
        {
            float difference = Mathf.Abs(valueA - valueB) - threshold;

            // Only the sign of the difference matters. Each call moves the tension up or down by
            // deltaTime / duration, so going from 0 to 1 takes duration seconds of HyperTime.
            int dir = difference > 0 ? 1 : (difference < 0 ? -1 : 0);
            tension += (HyperTime.deltaTime / duration) * dir;
            tension = Mathf.Clamp01(tension);
        }

        public void GreaterThan(float value, float lower, float upper)
        {
            tension = Mathf.Clamp01((value - lower) / (upper - lower));
        }

        public void GreaterThanOverTime(float value, float lower, float upper, float duration)
        {
            float d = (value - lower) / (upper - lower);
            int dir = d > 0 ? 1 : (d < 0 ? -1 : 0);
            tension += (HyperTime.deltaTime / duration) * dir;
            tension = Mathf.Clamp01(tension);
        }

        public static implicit operator float(ValueTension val)
        {
            return val.Tension;
        }
        public static implicit operator ValueTension(float val)
        {
            return new ValueTension();
        }
    }

}
