/*
 * Pause menu panel that pauses HyperTime while it is shown and sets its buttons for either a level
 * not yet started or one in progress. The level and score managers arrive through the NLevelLoaded
 * message. Show uses both without a null check, so that message must be handled before the panel
 * is first shown. Show records whether time was already paused, so Hide only restarts time that
 * this panel paused itself.
 */
using SollaVik;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Helpers;
using Zalvivo.Managers;
using Zalvivo.UI;
using UnityEngine;
using UnityEngine.UI;

public class PausePanel : UIPanel
{
    public Text levelNumber;
    public Text levelName;
    public Text levelDescription;

    public Text playButtonText;
    public Button smallPlayButton;

    public MenuButtons menuButtons;

    /// <summary>
    /// True when HyperTime was already paused as Show ran; Hide then leaves time paused, so an
    /// outer pause is not undone.
    /// </summary>
    private bool wasAlreadyPaused;

    private LevelManager levelManager;
    private ScoreManager scoreManager;

    /// <summary>
    /// Play-button labels filled in by the Loc.Get callbacks in Start; Show writes whatever value
    /// each callback has stored by then.
    /// </summary>
    private string playBtnStopped, playBtnPlaying;

    private void Start()
    {
        Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
        Loc.Get(StringID.MENU_PLAY, str => playBtnStopped = str);
        Loc.Get(StringID.MENU_CONTINUE, str => playBtnPlaying = str);

        menuButtons.Menu.gameObject.SetActive(true);
        menuButtons.Sound.gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener<NLevelLoaded>(OnLevelLoaded);
    }

    private void OnLevelLoaded(NLevelLoaded msg)
    {
        levelManager = msg.levelManager;
        scoreManager = msg.levelManager.Modules.scoreManager;
    }

    public override void Init()
    {
        // The type is assigned before base.Init runs, so any use of it there already sees
        // MENU_PAUSE.
        type = UIPanelType.MENU_PAUSE;
        base.Init();
    }

    public override void Show()
    {
        base.Show();
        if (HyperTime.paused)
        {
            wasAlreadyPaused = true;
        }
        else
        {
            wasAlreadyPaused = false;
            HyperTime.Pause();
        }

        // The level texts are only rewritten for a current level with a non-empty levelName;
        // otherwise they keep what an earlier Show set. The number line joins the world and number
        // taken from levelName, while the name and description come from levelData.
        Level level = levelManager.CurrentLevel;
        if (level != null && !string.IsNullOrEmpty(level.levelName))
        {
            levelNumber.text = LevelHelper.GetWorld(level.levelName) + " - " + LevelHelper.GetNumber(level.levelName);
            levelName.text = level.levelData.levelName;
            levelDescription.text = level.levelData.levelDescription;
        }

        // A score time of exactly 0 counts as a level not yet started: Start is shown, and
        // Restart, Continue and the small play button are hidden. Any other time gives the pause
        // layout with those reversed. In both cases Highscore is only switched on, never off, and
        // only when the Game Center flag is clear.
        if (scoreManager.Time == 0)
        {
            BackButtonManager.state = BackButtonManager.State.START;
            menuButtons.Restart.gameObject.SetActive(false);
            if (!HighScoreManager.HideGamecenterIntegration)
            {
                menuButtons.Highscore.gameObject.SetActive(true);
            }
            menuButtons.Continue.gameObject.SetActive(false);
            menuButtons.Start.gameObject.SetActive(true);
            smallPlayButton.gameObject.SetActive(false);
            playButtonText.text = playBtnStopped;
        }
        else
        {
            BackButtonManager.state = BackButtonManager.State.PAUSE;
            menuButtons.Restart.gameObject.SetActive(true);
            smallPlayButton.gameObject.SetActive(true);
            menuButtons.Continue.gameObject.SetActive(true);
            if (!HighScoreManager.HideGamecenterIntegration)
            {
                menuButtons.Highscore.gameObject.SetActive(true);
            }
            menuButtons.Start.gameObject.SetActive(false);
            playButtonText.text = playBtnPlaying;
        }
    }

    public override void Hide()
    {
        base.Hide();
        if (!wasAlreadyPaused)
        {
            HyperTime.Start();
        }
    }
}
