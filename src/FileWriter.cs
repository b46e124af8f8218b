/*
 * Buffers text lines in a static list and writes them out as a file on request. Lines stay
 * buffered until ClearLines, so each later WriteFile writes the earlier lines again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using FullSerializer;
	
public static class FileWriter {
    
    private static string fileLoc  = "log_unity.txt";
    private static List<string> lines = new List<string>();
    private static char separator = Path.DirectorySeparatorChar;

    public static void ClearLines() {
    	lines.Clear();
    }

    public static void WriteLn(string ln) {
        lines.Add(ln);
    }

    public static void WriteFile(string file = "") {
    	// An empty or omitted path falls back to log_unity.txt in the persistent data folder.
    	file = file == string.Empty ? Application.persistentDataPath + separator + fileLoc : file;
   		File.WriteAllLines(file, lines.ToArray());
    }

    public static void WriteString(string contents, string filePath) {
    	// The path is taken relative to the Resources folder under Application.dataPath, and an
    	// existing file there is overwritten.
    	File.WriteAllText(Application.dataPath + separator + "Resources" + separator + filePath, contents);
    }
}
