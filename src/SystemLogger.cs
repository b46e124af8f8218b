/*
 * Writes a semicolon-separated log of memory use. Start adds the background FPS counter, then
 * overwrites syslog.csv with a header and one row. Update appends a row once more than 60 seconds
 * of game time have passed.
 */
using CodeStage.AdvancedFPSCounter;
using System;
using System.IO;
using UnityEngine;

public class SystemLogger : MonoBehaviour {
  const float logInterval = 60;
  string file;
  float lastTime;

	// Use this for initialization
	void Start () {
    AFPSCounter.AddToScene();
    AFPSCounter.Instance.OperationMode = OperationMode.Background;
    
    file = Application.persistentDataPath + "/syslog.csv";
    // File.CreateText truncates any earlier log, so each run starts a fresh file.
    using (StreamWriter sw = File.CreateText(file)) {
      sw.WriteLine(@"Time;Mem total;Mem allocated");
      WriteLine(sw);
    }
    lastTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
	  if (Time.time - lastTime > logInterval) {
      using (StreamWriter sw = File.AppendText(file)) {
        WriteLine(sw);
      }
      lastTime = Time.time;
    }
	}

  void WriteLine(StreamWriter sw) {
    sw.WriteLine("{0};{1};{2}", 
                 DateTime.Now, 
                 AFPSCounter.Instance.memoryCounter.LastTotalValue, 
                 AFPSCounter.Instance.memoryCounter.LastAllocatedValue);
  }
}
