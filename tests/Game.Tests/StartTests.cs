/*
 * Boots the game through GameTest and checks the first menu, the entity pools, language switching
 * and its persistence, the idle return to the menu, and UI audio. Last<T>() returns a getter for
 * the latest message of a type, so a getter made before Boot also sees messages sent during boot.
 * ResetStatics followed by another Boot plays a later launch that keeps PlayerPrefs. Step(Frame)
 * runs a frame after UI objects are made and before they are used.
 */
using System.Linq;
using SollaVik;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalvivo;
using Zalvivo.Managers;
using Zalvivo.UI;

namespace Game.Tests
{
    /// <summary>The jobs that run at boot: setup, language, idle return and audio.</summary>
    public class StartTests : GameTest
    {
        [Fact]
        public void BootLoadsDefaultsLevelsAndShowsTheMenu()
        {
            // Both getters are made before Boot because the defaults and the first panel are sent
            // while booting.
            var defaults = Last<NDefaultDataLoaded>();
            var entered = Last<NEnterPanel>();
            ModuleRefs modules = Boot();

            Assert.Equal(UIPanelType.MENU, entered().type);
            Assert.NotNull(modules.level);
            Assert.NotNull(modules.simulator);
            Assert.NotEmpty(modules.saveData.LevelList);
            // One pool per entity type of the defaults, filled with poolSize copies.
            Transform pools = GameObject.Find("Pool").transform;
            // One pool child is expected for each distinct entity type in the defaults.
            Assert.Equal(defaults().data.entities.Select(e => e.Type).Distinct().Count(), pools.childCount);
            // Only the first pool's size is checked against poolSize.
            Assert.Equal(defaults().data.poolSize, pools.GetChild(0).childCount);
        }

        private static Text LocalizedLabel(int id)
        {
            GameObject go = new GameObject("Label");
            go.AddComponent<LocalizedText>().id = id;
            // No Text is added here, so this relies on LocalizedText bringing one with it.
            return go.GetComponent<Text>();
        }

        [Fact]
        public void ALanguageButtonSwitchesTheTextsAndTheNextBootKeepsIt()
        {
            Boot();
            Text label = LocalizedLabel(StringID.MENU_PLAY);
            GameObject buttonPrefab = new GameObject("LanguageBtn");
            buttonPrefab.AddComponent<Button>();
            buttonPrefab.AddComponent<Image>();
            buttonPrefab.AddComponent<LanguageBtn>().label = new GameObject("Label").AddComponent<Text>();
            GameObject list = new GameObject("Languages");
            // The list builds one button per language from the prefab and names each after its
            // language, which is how the Norwegian button is found by name.
            list.AddComponent<LanguageList>().languageBtnPrefab = buttonPrefab;
            Step(Frame);
            Assert.Equal("Play", label.text);

            // The click changes the label's text at once and stores the choice under
            // "localization".
            list.transform.Find("Norwegian").GetComponent<Button>().onClick.Invoke();
            string norwegian = label.text;
            Assert.NotEqual("Play", norwegian);
            Assert.Equal("Norwegian", PlayerPrefs.GetString("localization"));

            // A language the manifest does not list warns and keeps the current one, unloading nothing.
            int unloaded = 0;
            // The first callback matches every id and the second counts each unload, so any unload
            // at all would show up in unloaded.
            Loc.instance.OnUnload(id => true, text => unloaded++);
            Loc.Load(SystemLanguage.German);
            Assert.Equal(SystemLanguage.Norwegian, Loc.currentLanguage.language);
            Assert.Equal(norwegian, label.text);
            Assert.Equal(0, unloaded);

            ResetStatics();
            // The key is written again before the next launch, so that Boot starts from the stored
            // Norwegian choice.
            PlayerPrefs.SetString("localization", "Norwegian");
            Boot();
            label = LocalizedLabel(StringID.MENU_PLAY);
            Step(Frame);
            Assert.Equal(norwegian, label.text);
        }

        [Fact]
        public void IdlePlayersAreSentBackToTheMenuAndInputDefersIt()
        {
            var defaults = Last<NDefaultDataLoaded>();
            ModuleRefs modules = Boot();
            // Made after Boot, so only unloads from the level played here are seen.
            var unloading = Last<NLevelUnloading>();
            var shown = Last<CShowPanel>();
            Messenger.Dispatch(new CLoadLevel(modules.saveData.LevelList[0].levelName));
            Step(1);

            float idle = defaults().data.returnToMenuSeconds;
            Assert.True(idle > 0);
            // Each RunFrame(1) adds one second. Moving the mouse between two runs of idle - 10
            // seconds restarts the wait. With idle = 60, that is 50 s, a move, then 50 s: no
            // return. Twenty more seconds then reach 70 s without input, so the level unloads and
            // the menu is shown.
            for (float t = 0; t < idle - 10; t++) Engine.RunFrame(1);
            Input.mousePosition = new Vector3(10, 10, 0);
            for (float t = 0; t < idle - 10; t++) Engine.RunFrame(1);
            Assert.Null(unloading());

            for (int t = 0; t < 20; t++) Engine.RunFrame(1);
            Assert.NotNull(unloading());
            Assert.Equal(UIPanelType.MENU, shown().panelType);
        }

        [Fact]
        public void ButtonClicksReachTheAudioEngineAndTheSoundSwitchMutes()
        {
            Boot();
            GameObject button = new GameObject("Button");
            button.AddComponent<Button>();
            button.AddComponent<ButtonClickSound>();
            GameObject sound = new GameObject("Sound");
            sound.AddComponent<Button>();
            sound.AddComponent<AudioSwitchBtn>().soundWave = new GameObject("Wave").AddComponent<Image>();
            // One frame runs before either button is clicked.
            Step(Frame);

            button.GetComponent<Button>().onClick.Invoke();
            // The audio EventManager keeps the events posted to it, and the last one must be the
            // click sound.
            Fabric.EventManager.PostedEvent posted = Fabric.EventManager.Instance.posted.Last();
            Assert.Equal("SFX/UI/Click", posted.eventName);
            Assert.Equal(Fabric.EventAction.PlaySound, posted.action);

            // The switch toggles AudioListener.volume: the first click mutes to 0 and the second
            // brings it back to 1.
            sound.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(0f, AudioListener.volume);
            sound.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(1f, AudioListener.volume);
        }
    }
}
