/*
 * Boots the game from one scene object. Awake subscribes to messenger notifications, creates the
 * global services and the input object, and fills a ModuleRefs set that it shares with the level
 * manager. Start queues additive loading of the audio, UI and node-map scenes. Once
 * NAllScenesLoaded arrives, setup finishes and the menu is shown. Each frame then ticks
 * back-button handling and the level manager.
 */
using Zalvivo.Helpers;
using Zalvivo.Interfaces;
using Zalvivo.InputSystem;
using Zalvivo.Managers;
using Zalvivo.UI;
using Zalvivo.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.IO;
using SyvoTra;
using SollaVik;
namespace Zalvivo.Behaviours
{
  [AddComponentMenu("Zalvivo/Game")]
  public class GameBehaviour : MonoBehaviour
  {
    public static bool InEditMode;
    public Managers.AudioHooks audioHooks;
    public GoogleAnalyticsTracking gaTracking;
    public FacebookBalanse facebookBalanse;

    private void Awake()
    {
      SollaVik.Messenger.AddListener<NDefaultDataLoaded>(OnDefaultsLoaded);
      
      SollaVik.Messenger.AddListener<NAllScenesLoaded>(OnAllScenesLoaded);
      gaTracking = new GoogleAnalyticsTracking();

      facebookBalanse = new FacebookBalanse();
      DeviceTable.Create();
      DeviceInfo deviceInfo = DeviceTable.Instance.GetInfo();

      // Scales the current screen size by the device's resolution factor and truncates the result,
      // so 1920x1080 with a factor of 0.5 becomes 960x540, fullscreen at 30 Hz.
      Screen.SetResolution((int)(Screen.width * deviceInfo.resolution), (int)(Screen.height * deviceInfo.resolution), true, 30);
      transform.position = Vector3.zero;
      LocalizationManager.Create();
      
      #pragma warning disable 0618
      // Warning 0618 (use of obsolete members) is suppressed around this builder chain. It creates
      // an Input object beside this one with an event system, the standalone and touch input
      // modules, and an InputModes initialised with the main camera.
      GOAssembler.Create()
        .SetParent(transform.parent)
        .SetName("Input")
        .AddComponent<UnityEngine.EventSystems.EventSystem>()
        .AddComponent<StandaloneInputModule>()
        .AddComponent<TouchInputModule>()
        .AddComponent<InputModes>((im) =>
        {
          im.Init(Camera.main);
        });
#pragma warning restore 0618

      modules = new ModuleRefs();
      modules.saveData = new SaveDataManager();
      audioHooks = new AudioHooks();
      VFXManager.Create();
      // If the activity monitor reports inactivity, ReturnToMenu sends the player back to the
      // menu.
      ActivityMonitor.Create().OnInactive(ReturnToMenu);
      modules.ui = new UIManager();
      // LevelManager receives the modules set before highScoreManager and ads are assigned to it.
      levelManager = new LevelManager(transform, modules);
      modules.highScoreManager = new HighScoreManager(modules);
      modules.ads = new AdsManager(GetComponent<Geolocation>());
    }

    private void Start()
    {
      GetComponent<SceneLoader>()
        .LoadAsync(SceneName.AUDIO, LoadSceneMode.Additive)
        .LoadAsync(SceneName.UI, LoadSceneMode.Additive)
        .LoadAsync(SceneName.NODE_MAP, LoadSceneMode.Additive);
      GoogleCloudMessageService.Instance.Init();
      modules.mobileTouchCamera = Camera.main.GetComponent<MobileTouchCamera>();
    }

    public LevelManager levelManager { get; private set; }
    public ModuleRefs modules { get; private set; }
    
    private void OnDefaultsLoaded(NDefaultDataLoaded msg)
    {
      if (msg.data.languageOverride != SystemLanguage.Unknown)
      {
        SollaVik.Loc.Load(msg.data.languageOverride);
      }
    }
    
    private void ReturnToMenu()
    {
      SollaVik.Messenger.Dispatch(new CUnloadLevel());
      SollaVik.Messenger.Dispatch(new CShowPanel(null, UIPanelType.MENU));
      SollaVik.Messenger.Dispatch(new CScrollMainMenu { position = Vector2.zero });
    }

    /// <summary>
    /// Handler for NAllScenesLoaded. Defaults are loaded before NSetupComplete hands the modules to
    /// listeners, and the menu panel is shown last.
    /// </summary>
    private void OnAllScenesLoaded(NAllScenesLoaded loaded)
    {
      levelManager.LoadDefaults();
      SollaVik.Messenger.Dispatch(new NSetupComplete() { modules = modules });
      modules.ui.ShowPanel(UIPanelType.MENU);
    }

    private void Update()
    {
      BackButtonManager.Update();
      levelManager.Update();
    }

    private void OnApplicationQuit()
    {
      levelManager.Dispose();
    }
  }
}
