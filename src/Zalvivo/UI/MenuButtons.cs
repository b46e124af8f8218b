/*
 * Holds the level UI's buttons and, on Awake, shows only Menu. GotoMenuDel plays the click sound,
 * unloads the level and shows the menu panel, in that order. SetOnClick swaps a button's handler.
 */
using SollaVik;
using UnityEngine;
using UnityEngine.UI;

namespace Zalvivo.UI 
{
	public class MenuButtons : MonoBehaviour {

		public Button Menu;
		public Button Restart;
		public Button Retry;
		public Button Sound;
		public Button Highscore;
		public Button Next;
		public Button Start;
		public Button Continue;

		public static UnityEngine.Events.UnityAction GotoMenuDel = delegate {
			Messenger.Dispatch (new NGUIButtonClick ());
				Messenger.Dispatch (new CUnloadLevel());
				Messenger.Dispatch (new CShowPanel(null, UIPanelType.MENU));

		};
		void Awake () {
			Menu.gameObject.SetActive(true);
			Restart.gameObject.SetActive(false);
			Retry.gameObject.SetActive(false);
			Sound.gameObject.SetActive(false);
			Highscore.gameObject.SetActive(false);
			Next.gameObject.SetActive(false);
			Start.gameObject.SetActive(false);
			Continue.gameObject.SetActive(false);
		}

		public static void SetOnClick(Button btn, UnityEngine.Events.UnityAction callback)
		{
			// Removing earlier listeners first keeps repeated calls from stacking callbacks on one
			// button.
			btn.onClick.RemoveAllListeners ();
			btn.onClick.AddListener (callback);
		}

	}
}
