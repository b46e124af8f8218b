/*
 * Cycles the listed graphics through the colors array, one color per tick.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalvivo.UI {
    public class ColorFlashing : MonoBehaviour
    {
        public Graphic[] colorObjects;
        public Color[] colors;
        public float time = 0.5f;
        int state = 0;

        void Start()
        {
            // Starts at once and repeats every time seconds; the interval is read only here, so
            // later changes to time have no effect.
            InvokeRepeating("ChangeState", 0, time);
        }

        void ChangeState()
        {
            // Wraps before indexing: with three colors the sequence is 0, 1, 2, 0.
            if (state >= colors.Length) { state = 0; }

            SetCol(colors[state]);

            state++;
        }

        void SetCol(Color col)
        {
            foreach (Graphic colorObject in colorObjects)
            {
                if (colorObject != null)
                {
                    colorObject.color = col;
                }
            }
        }
    }
}
