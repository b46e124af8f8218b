/*
 * Drives the debug tools against the running game and checks what they leave behind. The cheat
 * button and the node-map debugger write stars into the save data. After that, one of them shows
 * the game-over panel and the other re-enters the menu. The system logger appends lines to
 * syslog.csv in the test's own data folder. The FPS counters are created and run for a second
 * without an exception being reported. The cheat and node-map tests create their object before
 * Boot, act on a level, and read the result from the ModuleRefs that Boot returns.
 */
using System;
using System.IO;
using SollaVik;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Debuggers;
using Zalvivo.UI;

namespace Game.Tests
{
    public class DebugToolTests : UiTest
    {
        [Fact]
        public void CheatButtonRecordsThreeStarsAndShowsTheGameOverScreen()
        {
            // The panel is made with its type set to GAME_OVER, so the Visible check below tells
            // whether the cheat ended the level on that screen.
            GameOverPanel end = Make<GameOverPanel>(screen, p => p.type = UIPanelType.GAME_OVER);
            Button cheat = Make<BtnCheat>().GetComponent<Button>();
            ModuleRefs modules = Boot();
            // The score asserted below is looked up under this same level name, the one loaded
            // before the button is pressed.
            Messenger.Dispatch(new CLoadLevel("01_01_village", GenericStatus.CUSTOM, false));

            cheat.onClick.Invoke();
            Assert.Equal(3, modules.saveData.GetLevelScore("01_01_village").best.stars);
            Assert.True(end.Visible);
        }

        [Fact]
        public void NodeMapDebuggerCompletesALevelAndReentersTheMenu()
        {
            NodeMapDebugger debugger = Make<NodeMapDebugger>();
            ModuleRefs modules = Boot();
            // Last is set up before CompleteLevel so that it catches the NEnterPanel sent on the
            // way back to the menu.
            Func<NEnterPanel> entered = Last<NEnterPanel>();

            debugger.CompleteLevel("01_01_village", 2);
            Assert.Equal(2, modules.saveData.GetLevelScore("01_01_village").best.stars);
            Assert.Equal(UIPanelType.MENU, entered().type);
        }

        [Fact]
        public void SystemLoggerWritesAMemoryLineToSyslogEveryMinute()
        {
            Make<SystemLogger>();
            // One frame gives the file its header and a first data line, hence two lines.
            Step(Frame);
            string file = Path.Combine(dataDir, "syslog.csv");
            Assert.Equal(2, File.ReadAllLines(file).Length);
            // Running a little past one minute adds exactly one line, three in all, and that line
            // has the same three ';'-separated fields as the header.
            Step(61);
            string[] lines = File.ReadAllLines(file);
            Assert.Equal("Time;Mem total;Mem allocated", lines[0]);
            Assert.Equal(3, lines.Length);
            Assert.Equal(3, lines[2].Split(';').Length);
        }

        [Fact]
        public void FpsCountersLoadTheirResourcesAsPlaceholders()
        {
            Boot();
            // After Add, an object named FPSCounter(Clone) must be in the scene, and the main
            // camera must carry a GUILayer.
            FPSCounter.Add();
            Assert.NotNull(GameObject.Find("FPSCounter(Clone)"));
            Assert.NotNull(Camera.main.GetComponent<GUILayer>());
            TestFPSCounter counter = Make<TestFPSCounter>();
            // The counter's style is read from its field by name; a non-null background shows that
            // the texture resource was loaded, as a placeholder here.
            Assert.NotNull(((GUIStyle)Serialized(counter, "style")).normal.background);
            Step(1);
            // One second of frames runs the counters; nothing reported in Errors may match
            // "Exception".
            Assert.DoesNotContain("Exception", Errors);
        }
    }
}
