/*
 * Singleton palette of inspector-set colors that GetColorByName looks up by ColorName.
 */
using UnityEngine;

namespace Zalvivo.UI {
    public class ColorManager : MonoSingleton<ColorManager> {
        //green
        public Color32 green = Color.green;
        //red
        public Color32 red = Color.red;
        //fire red
        public Color32 redFlash = Color.red;
        //orange
        public Color32 orange = Color.yellow;
        //grey
        public Color32 grey = Color.gray;
        //blue for terrain
        public Color32 blue = Color.cyan;
        //black
        public Color32 black = Color.black;
        /// <summary>
        /// These default to the same cyan and yellow as blue and orange, so they differ only once
        /// set in the inspector.
        /// </summary>
        public Color32 purple = Color.cyan;
        public Color32 realOrange = Color.yellow;

        //frequency colors
        public Color32 hzMaxUnder = Color.red;
        /// <summary>
        /// The defaults alternate: the max-under and min-over ends start red, the other two yellow.
        /// </summary>
        public Color32 hzMinUnder = Color.yellow;
        public Color32 hzMinOver = Color.red;
        public Color32 hzMaxOver = Color.yellow;

        /// <summary>
        /// Any ColorName without a case falls to the default branch and gets cyan, the same as
        /// blue's default.
        /// </summary>
        public Color32 GetColorByName(ColorName name)
        {
            switch (name)
            {
                case ColorName.GREEN:
                    return green;
                case ColorName.RED:
                    return red;
                case ColorName.RED_FLASH:
                    return redFlash;
                case ColorName.ORANGE:
                    return orange;
                case ColorName.ORANGE_REAL:
                    return realOrange;
                case ColorName.GREY:
                    return grey;
                case ColorName.BLUE:
                    return blue;
                case ColorName.BLACK:
                    return black;
                case ColorName.PURPLE:
                    return purple;
                case ColorName.HZ_MAX_UNDER:
                    return hzMaxUnder;
                case ColorName.HZ_MIN_UNDER:
                    return hzMinUnder;
                case ColorName.HZ_MAX_OVER:
                    return hzMaxOver;
                case ColorName.HZ_MIN_OVER:
                    return hzMinOver;
                default:
                    // Color.cyan converts implicitly to Color32 here, as in the field
                    // initializers.
                    return Color.cyan;
            }
        }
    }
}
