using UnityEngine;
using System.Xml.Schema;

namespace Zalvivo.Helpers
{
    /// <summary>
    /// Level Helper.
    /// </summary>
    public static class LevelHelper
    {
        /// <summary>
        /// Gets the name of the level.
        /// </summary>
        /// <returns>The name.</returns>
        /// <param name="level">Level.</param>
        public static string GetName(string level)
        {
            // Level strings are expected to hold the world in characters 0 to 1, the number in
            // characters 3 to 4, and the name from character 6 on. A string shorter than that
            // throws here.
            return level.Substring(6);
        }

        /// <summary>
        /// Gets the world of the level.
        /// </summary>
        /// <returns>The world.</returns>
        /// <param name="level">Level.</param>
        public static int GetWorld(string level)
        {
            int world = -1;
            // Any parse failure, including a string that is too short, gives -1 instead of an
            // exception.
            try 
            {
                world = System.Convert.ToInt32(GetWorldString(level));
            } 
            catch 
            {
            }
            return world;
        }

        /// <summary>
        /// Gets the world of the level as a string.
        /// </summary>
        public static string GetWorldString(string level)
        {
            return level.Substring(0, 2);
        }

        /// <summary>
        /// Gets the number of the level.
        /// </summary>
        /// <returns>The number.</returns>
        public static int GetNumber(string level)
        {
            // Gives -1 when the two number characters do not parse, so "01_xx_Name" gives -1.
            int number = -1;
            try 
            {
                number = System.Convert.ToInt32(GetNumberString(level));
            } 
            catch 
            {
            }
            return number;
        }

        /// <summary>
        /// Gets the level of the number as a string.
        /// </summary>
        /// <returns>The number string.</returns>
        /// <param name="level">Level.</param>
        public static string GetNumberString(string level)
        {
            return level.Substring(3, 2);
        }

    }
}
