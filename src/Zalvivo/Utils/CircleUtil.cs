using UnityEngine;

namespace Zalvivo.Utils
{
    public static class CircleUtil
    {
        /// <summary>
        /// A point on a circle in the XY plane. Angles are in degrees: 0 is straight up and
        /// positive angles turn clockwise, so initAngle -15 and angle 15 give the top.
        /// </summary>
        public static Vector3 GetCoord(float angle, float initAngle, float distance)
        {
            float rad = (initAngle + angle) * Mathf.Deg2Rad;
            return new Vector3(Mathf.Sin(rad) * distance, Mathf.Cos(rad) * distance, 0);
        }
    }
}
