/*
 * Shows a smoothed frame rate and two static timings as labels: Update measures fps over windows
 * of 1/updateRate seconds, and OnGUI draws it beside values other code sets through the static
 * setters.
 */
using UnityEngine;

using Zalvivo;

public class TestFPSCounter : MonoBehaviour 
{
  float updateRate = 4.0f;

  int  frameCount = 0;
  float dt = 0.0f;
  float fps = 0.0f;
  GUIStyle style;

  void Awake()
  {
    var styleTex = Resources.Load("Black75") as Texture2D;
    style = new GUIStyle();
    style.normal.background = styleTex;
    style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
  }

  void Update()
  {
    frameCount++;
    dt += Time.deltaTime;
    // With updateRate 4 the window is 0.25 s; at 60 frames per second, frame 16 gives dt about
    // 0.267, so fps is 16/0.267, about 60, and the 0.017 s excess carries into the next window.
    if (dt > 1.0f/updateRate)
    {
      fps = frameCount / dt;
      frameCount = 0;
      dt -= 1.0f / updateRate;
    }
  }

  static float circuitRunTime;
  public static void SetCircuitRunTime(float t) {
    circuitRunTime = t;
  }

  static float circuitAnalyzeTime;
  public static void SetCircuitAnalyzeTime(float t) {
    circuitAnalyzeTime = t;
  }

  // Messy but quick and dirty way of showing FPS in a GUI style
  void OnGUI() 
  {
    GUI.Label(new Rect(10, Screen.height - 40 -  140 - 100, 80, 20), "FPS " + fps.ToString("00"), style);
    GUI.Label(new Rect(10, Screen.height - 40 - 120 - 100, 200, 20), "Circuit run " + circuitRunTime.ToString("00"));
    GUI.Label(new Rect(10, Screen.height - 40 -  100 - 100, 200, 20), "Circuit analyze " + circuitAnalyzeTime.ToString("00"));
  }
}
