/*
 * Builds and switches UI panels once the UI scene has loaded. It finds the root object named UI,
 * moves it 100 units forward, and collects the UIPanel components on the root's grandchildren. It
 * initialises and hides those panels, and only then starts listening for show, toggle and
 * level-loaded messages. ShowPanel makes panels of one type visible and focused and hides every
 * other visible panel, sending an exit message for each. It remembers the type so the UI can be
 * restored after a hide.
 */
using System.Collections.Generic;
using Zalvivo.Helpers;
using Zalvivo.UI;
using UnityEngine;

namespace Zalvivo.Managers
{
	public class UIManager
	{
		private Transform uiRoot;
		private List<UIPanel> panels;
		private UIPanelType curPanel; 

		private NEnterPanel enterPanel;
		private NExitPanel exitPanel;

		public UIManager()
		{
			enterPanel = new NEnterPanel();
			exitPanel = new NExitPanel();
			panels = new List<UIPanel>();

			SollaVik.Messenger.AddListener<NSceneLoaded>(OnSceneLoaded);
		}

		private void OnSceneLoaded(NSceneLoaded loaded)
		{
			if (loaded.sceneName != SceneName.UI)
				return;

			for (int i = 0; i < loaded.sceneRoots.Length; i++)
			{
				if (loaded.sceneRoots[i].name == "UI")
				{
					uiRoot = loaded.sceneRoots[i].transform;
					break;
				}
			}

			if (uiRoot == null)
			{
				D.Warn("UIManager cannot find UI root transform");
				return;
			}

			uiRoot.position = 100 * Vector3.forward;

			foreach (Transform sibling in uiRoot)
			{
				// Each child's panels are indexed, initialised and hidden, then added to the panels
				// list.
				List<UIPanel> siblingPanels = null;
				IndexPanels(sibling, ref siblingPanels);

				foreach (UIPanel panel in siblingPanels)
					panel.Init();

				HideAll(siblingPanels);
				panels.AddRange(siblingPanels);
			}

			SollaVik.Messenger.AddListener<CShowPanel>(OnShowPanel);
			SollaVik.Messenger.AddListener<CToggleUI>(OnToggleUI);
			SollaVik.Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
		}
		private void OnLevelLoaded(NLevelLoaded msg) {
			this.ShowPanel (UIPanelType.DEFAULT);
		}

		private void OnShowPanel(CShowPanel data)
		{
			ShowPanel(data.panelType);
		}

		private void OnToggleUI(CToggleUI toggle)
		{
			if (toggle.hide)
			{
				HideAll(panels);
			}
			else
			{
				// Restores the last panel type shown, which is the enum's default value if none
				// has been shown yet.
				ShowPanel(curPanel); 
			}
		}

		/// <summary>
		/// Every direct child is activated before its component is looked up, even when it holds no
		/// panel; the list is replaced rather than appended to.
		/// </summary>
		private void IndexPanels<T>(Transform root, ref List<T> list) where T : UIPanel
		{
			list = new List<T>();

			foreach (Transform child in root)
			{
				child.gameObject.SetActive(true);
				T panel = child.GetComponent<T>();

				if (panel != null)
					list.Add(panel);
			}
		}

		/// <summary>
		/// Every panel of the requested type is focused, and one already visible is not shown
		/// again.
		/// </summary>
		public UIPanel ShowPanel(UIPanelType type)
		{
			UIPanel panel = null;
			UIPanel shown = null;

			for (int i = 0; i < panels.Count; i++)
			{
				panel = panels[i];

				if (panel.type == type)
				{
					shown = panel;
					curPanel = type; 
					if (!panel.Visible)
					{
						panel.Show();
					}
					panel.Focus();
				}
				else if (panel.Visible)
				{
					panel.Hide();
					exitPanel.type = panel.type;
					SollaVik.Messenger.Dispatch(exitPanel);
				}
			}

            enterPanel.type = type;
            SollaVik.Messenger.Dispatch(enterPanel);

            // Returns the requested panel, or null with no match; the enter message still goes out.
            return shown;
        }

		private void HideAll<T>(List<T> list) where T : UIPanel
		{
			foreach (UIPanel panel in list)
				panel.Hide();
		}
	}
}
