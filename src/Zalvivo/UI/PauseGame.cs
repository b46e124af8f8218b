/*
 * Clicking the object pauses HyperTime when pause is true and starts it otherwise, so one
 * component can act as either a pause or a resume control.
 */
using SollaVik;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zalvivo.UI
{
    [AddComponentMenu("Zalvivo/UI/Pause game")]
    public class PauseGame : MonoBehaviour, IPointerClickHandler
    {
        public bool pause = true;

        public void OnPointerClick(PointerEventData pointerData)
        {
            if (pause)
            {
                HyperTime.Pause();
                return;
            }
            HyperTime.Start();
        }
    }
}
