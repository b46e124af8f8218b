/*
 * Builds and maintains the main menu's level-select grids, driven mostly by messages registered in
 * Awake. Defaults must be received before setup completes, since setup reads them to cap the level
 * count and to decide whether star progression applies. Setup creates one grid per levelsPerGrid
 * levels and fills it with level buttons. UpdateLevelButtonScores then sums best stars from save
 * data, draws the star icons and locks every grid beyond the number the star total unlocks. Each
 * Show recounts stars and, when more groups are unlocked than before, runs a coroutine that
 * scrolls to the newest grid and animates its buttons unlocking one by one.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using SollaVik;
using SA.Common.Pattern;
using Zalvivo.Data;
using Zalvivo.Managers;


namespace Zalvivo.UI 
{
	public class MenuPanel : UIPanel 
	{
		/// <summary>
		/// Buttons per grid; also the stride that maps a grid index to its button indices and sets
		/// the opened-level count.
		/// </summary>
		public int levelsPerGrid = 4;
		public GameObject gridPrefab;
		public LoadLevelButton levelPrefab;

		public Transform gridContainer;
		public ModuleRefs modules;
		public RectTransform lockedInfoBox;
		public Text lockedInfoText;
		public Text totalStarsText;
		public RectTransform starCounter;
		public RectTransform languageButton;
		public RectTransform facebookButton;
		public RectTransform highscoreButton;
		public RectTransform achievementsButton;
		/// <summary>
		/// Sum of best stars over all level buttons, recomputed by UpdateLevelButtonScores; Show
		/// compares it before and after to detect newly unlocked groups.
		/// </summary>
		[HideInInspector] public int totalStars = 0;
		public SplashPanel splashPanel;
		public ScrollRect scrollView;
		public GameObject unlockAnimation;
		public Button zalvivoAd;
		public RectTransform scrollContent;


		private List<LoadLevelButton> levelButtons;
		private List<GameObject> gridGroups;
		/// <summary>
		/// Localized template split on spaces; GetLockedInfoText substitutes [X] and [Y] word by
		/// word. Stays null until the Loc.Get callback runs.
		/// </summary>
		private string[] lockedString;
		/// <summary>
		/// Stays false until OnSetupComplete has built the buttons; Show does nothing beyond
		/// base.Show before then.
		/// </summary>
		private bool didSetup = false;
		private StringBuilder lockedSB;
		private DefaultData defaults;
		
		
		private void Awake()
		{
			gridGroups = new List<GameObject>(20);
			levelButtons = new List<LoadLevelButton>(50);
			
			Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
			Messenger.AddListener<NDefaultDataLoaded>(OnDefaultsLoaded);
			Messenger.AddListener<NSetupComplete>(OnSetupComplete);
			Messenger.AddListener<CScrollMainMenu>(OnScrollMenu);
		}
		
		
		private void Start()
		{
			unlockAnimation.SetActive(false);
			
			if (!splashPanel.didSplash)
			{
				splashPanel.Show();
			}

			StartPush();

			lockedSB = new StringBuilder();
			Loc.Get(1009, (str)=>{

				lockedString = str.Split(' ');
			});
		}
		
		
		public static void StartPush()
		{
			Singleton<GoogleCloudMessageService>.Instance.Init();
		}
		
		
		public override void Show()
		{
			BackButtonManager.state = BackButtonManager.State.MENU;
			
			base.Show();
			
			// Before setup there are no buttons to rescore, and without progression nothing can
			// unlock.
			if (!didSetup) return;
			if (!defaults.unlockLevelsWithProgression) return;

			int beforeTotalStars = totalStars;
			UpdateLevelButtonScores();
			int afterTotalStars = totalStars;

			// Only a strictly larger unlocked-group count after rescoring triggers the unlock
			// animation.
			if (SaveDataManager.getUnlockedGroups(beforeTotalStars) < SaveDataManager.getUnlockedGroups(afterTotalStars))
			{
				D.Log("SHOW ANIMATION FOR UNLOCKING LEVELS!!!!");
				StartCoroutine("UnlockLevels");
			}
			
		}


		void OnScrollMenu(CScrollMainMenu msg)
		{
			// Scroll messages that arrive with no content assigned are ignored.
			if (scrollContent == null) return;

			scrollContent.anchoredPosition = msg.position;
		}
		
		
		private void OnDefaultsLoaded(NDefaultDataLoaded msg)
		{
			defaults = msg.data;
			if (!defaults.unlockLevelsWithProgression)
			{
				lockedInfoBox.gameObject.SetActive(false);
				starCounter.gameObject.SetActive(false);
			}
				

			// The language button only appears when defaults set no language override.
			languageButton.gameObject.SetActive(defaults.languageOverride == SystemLanguage.Unknown);
			
			highscoreButton.gameObject.SetActive(defaults.enableSocialServices);
			facebookButton.gameObject.SetActive(defaults.enableSocialServices);
			achievementsButton.gameObject.SetActive(defaults.enableSocialServices);
		}


		/// <summary>
		/// Runs after UpdateLevelButtonScores has already opened the new grid. It takes the grid
		/// whose index equals the unlocked-group count, scrolls to it and shows its buttons as
		/// locked again. For each button in turn it moves the particle effect there, plays every
		/// particle system and dispatches the sequence number. After 0.1 s it swaps the button to
		/// active, then waits 0.3 s, so four buttons take about 1.6 s.
		/// </summary>
		private IEnumerator UnlockLevels()
		{
			// includeInactive is true because Start deactivates unlockAnimation, so its systems
			// may still be inactive here.
			var ps = unlockAnimation.GetComponentsInChildren<ParticleSystem>(true);

			int unlockedGrids = SaveDataManager.getUnlockedGroups(totalStars);
			var lastUnlocked = gridGroups.ToArray()[unlockedGrids].transform;
			var buttons = lastUnlocked.GetComponentsInChildren<LoadLevelButton>();

			SnapTo(lastUnlocked.GetComponent<RectTransform>());

			// Only the look is reverted; interactable was already set to true by
			// UpdateLevelButtonScores.
			foreach (var b in buttons)
			{
				b.activeButton.SetActive(false);
				b.lockedButton.SetActive(true);
			}

			int i = 0;
			foreach (var b in buttons) 
			{
				unlockAnimation.SetActive(true);
				SetUnlockAnimationTo(b.gameObject);
				foreach (var p in ps)
				{
					p.Play();
				}

				// sequence is the button's zero-based position within the grid.
				Messenger.Dispatch(new NUnlockLevelButton(){sequence = i});

				yield return new WaitForSeconds(0.1f);

				b.lockedButton.SetActive(false);
				b.activeButton.SetActive(true);

				yield return new WaitForSeconds(0.3f);

				i++;
			}

			yield return null;
		}


		private void SetUnlockAnimationTo(GameObject go)
		{
			// GetComponentInChildren also checks the object itself, so a button with its own
			// RectTransform uses that rect.
			var target = go.GetComponentInChildren<RectTransform>();

			if (target != null) SetUnlockAnimationTo(target);
			else D.Warn("No recttransform found in " + go);
		}

		
		/// <summary>
		/// GetWorldCorners fills bottom-left, top-left, top-right and bottom-right, so averaging
		/// corners 1 and 3 gives the centre; corners (100,300) and (200,200) give (150,250), passed
		/// to ScreenToWorldPoint with z 20.
		/// </summary>
		private void SetUnlockAnimationTo(RectTransform target)
		{
			Vector3[] corners = new Vector3[4];
			target.GetWorldCorners(corners);
			Vector3 pos = new Vector3((corners[1].x+corners[3].x)/2, (corners[1].y+corners[3].y)/2, 20);
			unlockAnimation.transform.position = Camera.main.ScreenToWorldPoint(pos);
		}


		/// <summary>
		/// Reads defaults.playableLevelsCap and unlockLevelsWithProgression, so NDefaultDataLoaded
		/// must have been handled first.
		/// </summary>
		private void OnSetupComplete(NSetupComplete msg)
		{
			didSetup = true;
			modules = msg.modules;

			// Clones copy this inactive state, so each clone is activated only after it is
			// configured.
			levelPrefab.gameObject.SetActive(false);
			
			gridGroups.Clear();
			
			var levelList = modules.saveData.LevelList;

			// A playableLevelsCap of zero or less means no cap, so every level in the list gets a
			// button; a cap above the level count also gives every level one.
			int totalLevels = defaults.playableLevelsCap <= 0 ? levelList.Count : Mathf.Min(defaults.playableLevelsCap, levelList.Count);
			levelButtons.Capacity = totalLevels;
			
			// Example: 10 levels at 4 per grid gives CeilToInt(2.5) = 3 grids, the last holding 2
			// buttons.
			int requiredGrids = Mathf.CeilToInt((float)totalLevels/levelsPerGrid);
			int levelIndex = 0;
			for (int i = 0; i < requiredGrids; i++)
			{
				GameObject lvlGrid = GOAssembler.Instantiate(gridPrefab).SetParent(gridContainer, false).gameObject;
				gridGroups.Add(lvlGrid);
				
				// levelIndex carries across grids, so the inner loop stops early on the last,
				// partly filled grid.
				for (int j = 0; j < levelsPerGrid && levelIndex < totalLevels; j++, levelIndex++)
				{
					var levelName = levelList[levelIndex].levelName;
					int levelNumber;
					// A name must start with two digits, so "07..." shows 7. Otherwise setup
					// returns with the grids built so far and skips scoring.
					if (int.TryParse(levelName.Substring(0, 2), out levelNumber) == false)
					{
						D.Err("Error in loading level list");
						return;
					}

					var newLoadButton = Instantiate(levelPrefab);
					// levelName is declared inside the loop, so each listener captures its own
					// level's name.
					newLoadButton.button.onClick.AddListener(() => 
					{
						Messenger.Dispatch(new NGUIButtonClick());
						Messenger.Dispatch(new CLoadLevel(levelName));
					});

					newLoadButton.levelNumber.text = levelNumber.ToString();
					newLoadButton.levelName = levelName;
					levelButtons.Add(newLoadButton);
					
					newLoadButton.button.interactable = true;
					newLoadButton.activeButton.SetActive(true);
					newLoadButton.lockedButton.SetActive(false);
					
					foreach (var score in newLoadButton.scoreImages)
					{
						score.active.gameObject.SetActive(false);
						score.inactive.gameObject.SetActive(false);
					}

					newLoadButton.gameObject.SetActive(true);
					newLoadButton.transform.SetParent(lvlGrid.transform, false);
				}
				lvlGrid.SetActive(true);
			}

			if (defaults.unlockLevelsWithProgression)
			{
				UpdateLevelButtonScores();
			}
		}
		
		
		private void OnLevelLoaded(NLevelLoaded msg)
		{
			Messenger.Dispatch(new CShowPanel(null, UIPanelType.DEFAULT));
		}

		
		/// <summary>
		/// Example: an unlocked-group count of 1 at 4 per grid leaves grids 0 and 1 open, sets
		/// numOpenedLevels to 8 and locks grid 2 onward.
		/// </summary>
		private void UpdateLevelButtonScores()
		{
			totalStars = 0;
			foreach (var button in levelButtons)
			{
				var score = modules.saveData.GetLevelScore(button.levelName);
				totalStars += score.best.stars;
				for (int i = 0; i < button.scoreImages.Length; i++)
				{
					var star = button.scoreImages[i];
					// A best of 2 stars with 3 images lights images 0 and 1 and shows image 2 as
					// empty.
					star.active.gameObject.SetActive(i < score.best.stars);
					star.inactive.gameObject.SetActive(i >= score.best.stars);
				}
			}
			totalStarsText.text = totalStars.ToString();
			
			
			var grids = gridGroups.ToArray();
			var lvlButtons = levelButtons.ToArray();

			// Moving the box to the front first means that placing it later at the last open
			// grid's index puts it directly after that grid.
			lockedInfoBox.SetSiblingIndex(0);
			int lockInfoSiblingIndex = 0;
			
			int unlockedGrids = SaveDataManager.getUnlockedGroups(totalStars);
			modules.saveData.numOpenedLevels = (unlockedGrids + 1) * levelsPerGrid;

			for (int i = 0; i < grids.Length; i++)
			{
				bool locked = unlockedGrids < i;
				if (!locked)
				{
					lockInfoSiblingIndex = grids[i].GetComponent<RectTransform>().GetSiblingIndex();
				}
				
				// The ad button is shown once the third grid (index 2) is open; nothing here hides
				// it again.
				if (i == 2 && !locked)
				{
					zalvivoAd.gameObject.SetActive(true);
				}
				
				// Grid i owns buttons from i*levelsPerGrid up to the next multiple, clipped to the
				// button count for the last grid.
				for (int j = i * levelsPerGrid; j < i * levelsPerGrid + levelsPerGrid && j < lvlButtons.Length; j++)
				{
					var b = lvlButtons[j];
					if (!locked)
					{
						b.activeButton.SetActive(true);
						b.button.interactable = true;
						b.lockedButton.SetActive(false);
					}
					else
					{
						b.activeButton.SetActive(false);
						b.button.interactable = false;
						b.lockedButton.SetActive(true);
					}
				}
			}

			if (!defaults.unlockLevelsWithProgression)
			{
				return;
			}
			
			// Once the star total has unlocked the last grid, the box stays visible with empty
			// text.
			if (unlockedGrids >= gridGroups.Count - 1)
			{
				lockedInfoText.text = string.Empty;

				lockedInfoBox.gameObject.SetActive(true);
				lockedInfoBox.SetSiblingIndex(lockInfoSiblingIndex);
			}
			else
			{
				// The current total fills [X] and the levelGroupCosts entry at the unlocked-group
				// count fills [Y].
				lockedInfoText.text = GetLockedInfoText(totalStars, SaveDataManager.levelGroupCosts[unlockedGrids]);
				lockedInfoBox.gameObject.SetActive(true);
				lockedInfoBox.SetSiblingIndex(lockInfoSiblingIndex);
			}
		}


		private string GetLockedInfoText(int x, int y)
		{
			// The builder is reused across calls, so it is emptied first.
			lockedSB.Remove(0, lockedSB.Length);
			
			foreach (var templateWord in lockedString)
			{
				var word = templateWord;
				word = word.Replace("[X]", x.ToString());
				word = word.Replace("[Y]", y.ToString());
				lockedSB.Append(word);
				// Every word, the last included, is followed by a space.
				lockedSB.Append(" ");
			}

			return lockedSB.ToString();
		}

		
		public void SnapTo(RectTransform target)
		{
			// Rebuilding canvases first makes target.position reflect the current layout.
			Canvas.ForceUpdateCanvases();
			
			Vector3 pos = target.position;
			pos.y += Screen.height/2;
			
			// Both points are converted into the scroll view's local space, and the content moves
			// by the offset from the raised target to the content's current position.
			scrollView.content.anchoredPosition =
				(Vector2)scrollView.transform.InverseTransformPoint(scrollView.content.position)
				- (Vector2)scrollView.transform.InverseTransformPoint(pos);
		}
	}
}
