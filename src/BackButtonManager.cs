using UnityEngine;
using SollaVik;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.UI;

public static class BackButtonManager
{
	/// <summary>
	/// Starts at MENU, so the back button quits the app until a screen sets another state.
	/// </summary>
	public static State state = State.MENU;

	/// <summary>
	/// Call to register shortcut for back button from Android
	/// </summary>
	public static void Update()
	{
		//Call ESC shortcut when pressing back button on Android devices
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			switch (state)
			{
				case State.MENU:
					Application.Quit();
					break;
				case State.GAME:
					Messenger.Dispatch(new CShowPanel(null, UIPanelType.MENU_PAUSE));
					break;
				case State.PAUSE:
				case State.START:
				case State.END:
					MenuButtons.GotoMenuDel();
					break;
				case State.LANGUAGE:
					MenuButtons.GotoMenuDel();
					break;
			}
		}
	}

	public enum State
	{
		MENU,
		PAUSE,
		GAME,
		START,
		END,
		LANGUAGE
	}
}
