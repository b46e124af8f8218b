/*
 * Animates a RectTransform's width or height between closedValue and openedValue as t moves from 0
 * to 1 over openTime seconds. Open and Close set the target through SetState and swap which of the
 * optional buttons is visible; Awake wires them to those buttons. Update advances t each frame
 * until expanded matches expand. Pointer exit starts a delayed Close, and pointer enter cancels it
 * through StopAllCoroutines.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belrinor.GUI
{
	public class MenuExpander : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler {

		public enum MenuDirection
		{
			Horizontal,
			Verical
		}

		public bool expand;
		public bool expanded;
		public float openTime = 1;

		public float ExitCloseDelay = 0;

		public float t;

		public MenuDirection direction;

		public float closedValue;
		public float openedValue;

		private float lastTime;

		public Button OpenButton, CloseButton;
		

		public void SetState(bool state)
		{
			if (expand == state) return;

			// Making expanded differ from the new target is what lets Update resume animating,
			// even if it had already settled.
			expanded = !state;
			expand = state;
		}
		
		private void Awake () {
			if (OpenButton)
			{
				OpenButton.onClick.AddListener(Open);
			}

			if (CloseButton)
			{
				CloseButton.onClick.AddListener(Close);
			}

			// Forcing a mismatch and then calling Update once applies the size for the current t
			// before the first frame.
			expanded = !expand;
			Update();
		}

		private void Open()
		{
			SetState(true);
			
			if (OpenButton)
			{
				OpenButton.gameObject.SetActive(false);
			}
			
			if (CloseButton)
			{
				CloseButton.gameObject.SetActive(true);
			}
		}
		private void Close()
		{
			SetState(false);
			
			if (CloseButton)
			{
				CloseButton.gameObject.SetActive(false);
			}
			if (OpenButton)
			{
				OpenButton.gameObject.SetActive(true);
			}
		}

		private void Update () 
		{
			if (expand == expanded) return;

			if (expand)
			{
				// Example: with openTime 0.5 at 60 fps, each frame adds about 0.033, so opening
				// takes about 30 frames.
				t += Time.deltaTime / openTime;
				if (t >= 1)
				{
					t = 1;
					expanded = true;
				}
			}
			else
			{
				t -= Time.deltaTime / openTime;
				if (t <= 0)
				{
					t = 0;
					expanded = false;
				}

			}

			RectTransform rt = transform as RectTransform;
			// Without a RectTransform, t and expanded still advance but no size changes.
			if (rt == null) return;
			switch (direction)
			{
				case MenuDirection.Horizontal:
				rt.sizeDelta = new Vector2(Mathf.Lerp(closedValue, openedValue, t), rt.sizeDelta.y);
					break;
				case MenuDirection.Verical:
				rt.sizeDelta = new Vector2(rt.sizeDelta.x, Mathf.Lerp(closedValue, openedValue, t));
					break;
				default:
					break;
			}
			
		}

	public void OnPointerEnter(PointerEventData eventData)
        {
            StopAllCoroutines();
			
        }

        public void OnPointerExit(PointerEventData eventData)
        {
          
            StartCoroutine(TimeClose());
        }

		IEnumerator TimeClose()
		{
			yield return new WaitForSeconds(ExitCloseDelay);

			Close();
			yield break;
		}
	}
}
