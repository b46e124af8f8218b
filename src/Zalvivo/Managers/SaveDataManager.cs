/*
 * Holds the level list and the player's saved progress. The constructor reads every level asset
 * whose name yields a world and a number, then loads per-level score records from the JSON file
 * saveData in the persistent data path. User settings live in a separate userData file, which is
 * reloaded before each read or write and saved after each write. Score records are keyed by the
 * level name derived from a file name and are saved right after each change. The star total
 * decides how many level groups are unlocked, measured against a static cost table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalvivo.Data;
using Zalvivo.Helpers;
using Zalvivo.Utils;
using UnityEngine;

namespace Zalvivo.Managers {
	public class SaveDataManager
	{
		public int numOpenedLevels = 4;
		/// <summary>
		/// Static, but refilled by every constructor call; holds ascending star thresholds, one per
		/// level group.
		/// </summary>
		public static int[] levelGroupCosts;

		private Dictionary<string, LevelScoreData> scoreDatas;
		private Dictionary<string, string> userDatas;

		public List<Level> LevelList
		{
			get;
			private set;
		}
		public Dictionary<string, LevelScoreData> ScoreData
		{
			get
			{
				// Each read reloads the score file first, replacing the dictionary with whatever
				// the load callback delivers.
				LoadScoreData();
				return scoreDatas;
			}
		}

		public SaveDataManager()
		{

			userDatas = new Dictionary<string, string>();
			scoreDatas = new Dictionary<string, LevelScoreData>();
			levelGroupCosts = new int[] { 10, 20, 30, 40, 50, 60, 70, 80, 200 };
			LoadLevels();
			LoadScoreData();

		}

		private void LoadLevels()
		{
			LevelList = new List<Level>();
			TextAsset[] levelAssets = ResourceManager.GetLevels();
			
			foreach (TextAsset cur in levelAssets)
			{
				// Assets whose name gives a negative world or number are skipped, but every asset
				// is unloaded once looked at.
				if (LevelHelper.GetWorld(cur.name) >= 0 && LevelHelper.GetNumber(cur.name) >= 0)
				{
					Level level = SerializationUtil.Deserialize<Level>(cur.text);
					level.levelName = cur.name;
				
					LevelList.Add(level);
				}
				
				Resources.UnloadAsset(cur);
			}
		}

		public LevelScoreData GetLevelScore(string fileName)
		{
			LevelScoreData data;

			// A level with no record yields a fresh, unsaved LevelScoreData rather than null.
			return scoreDatas.TryGetValue(LevelHelper.GetName(fileName), out data) ? data : new LevelScoreData();
		}

		private void LoadScoreData()
		{
			SerializationUtil.LoadJSON<Dictionary<string, LevelScoreData>>(
				Application.persistentDataPath + "/",
				"saveData",
				data => { scoreDatas = data; });
		}

		private void LoadUserData()
		{
			SerializationUtil.LoadJSON<Dictionary<string, string>>(
				Application.persistentDataPath + "/",
				"userData",
				data => { userDatas = data; });
		}

		private void SaveScoreData()
		{
			SerializationUtil.SaveJSON("saveData", scoreDatas, false);
		}

		private void SaveUserData()
		{
			SerializationUtil.SaveJSON("userData", userDatas, false);
		}

		public void SetUserSetting(string key, string value)
		{
			LoadUserData();

			// Keys and values are both lower-cased, so lookups ignore case and stored values lose
			// their case.
			userDatas[key.ToLower()] = value.ToLower();

			SaveUserData();
		}

		public bool GetUserSetting(string key, out string value)
		{
			LoadUserData();

			if (!userDatas.ContainsKey(key.ToLower()))
			{
				value = string.Empty;
				return false;
			}

			value = userDatas[key.ToLower()];

			return true;
		}

		public bool GetSettingBool(string key, bool defaultValue = false)
		{
			string value = string.Empty;

			if(!GetUserSetting(key.ToLower(), out value))
			{
				return defaultValue;
			}

			// Only the text "true", in any case, counts as true; any other stored value gives
			// false rather than the default.
			return value.ToLower() == "true";
		}

		public LevelScoreData UpdateScoreData(string fileName, ScoreData newData)
		{
			LevelScoreData data = null;
			string name = LevelHelper.GetName(fileName);

			if (!scoreDatas.TryGetValue(name, out data))
			{
				data = new LevelScoreData();
				scoreDatas.Add(name, data);		
			}

			data.last = newData;
			// Best keeps the lowest time and the highest score and stars across runs, while last
			// is replaced every time.
			data.best.time = Mathf.Min(data.best.time, data.last.time);
			data.best.score = Mathf.Max(data.best.score, data.last.score);
			data.best.stars = Mathf.Max(data.best.stars, data.last.stars);

			SaveScoreData();
			return data;
		}

		public bool SetScoresToSubmitted(string fileName)
		{
			LevelScoreData data = null;
			string name = LevelHelper.GetName(fileName);

			if (!scoreDatas.TryGetValue(name, out data))
			{
				return false;
			}

			data.best.isSubmitted = true;
			data.last.isSubmitted = true;
			SaveScoreData();

			return true;
		}

		/// <summary>
		/// Find the next level.
		/// 
		/// Get the next level in the list if the current one is unlocked.
		/// </summary>
		/// <param name="levelName">Level name.</param>
		public string GetNextLevel(string levelName) {
			//return the next level only if it is unlocked (open)
			for (int i = 1; i < LevelList.Count && i < numOpenedLevels; i++) {
				// Only indexes below numOpenedLevels can be returned; with the default of 4, index
				// 3 is the last successor handed out, and asking for the level after index 3 gives
				// null.
				if (LevelList [i - 1].levelName == levelName)
					return LevelList [i].levelName;
			}
		
			return null; //return null if there's no next level
		}

		/// <summary> 
		/// Gets the amount of collected stars, from all the levels.
		/// </summary> 
		public int GetTotalStars() 
		{
			int stars = 0; 
			foreach (var kvp in ScoreData)
			{
				// Reading through ScoreData reloads the save file before the best stars are
				// summed.
				stars += kvp.Value.best.stars; 
			}		
			return stars; 
		}

		/// <summary>
		/// Returns how many level groups/containers/boxes are unlocked. 
		/// </summary>
		/// <returns>Total amount of unlocked level groups/containers/boxes</returns>
		/// <param name="stars">The total amount of collected stars.</param>
		public static int getUnlockedGroups(int stars) {
			// Returns the index of the first cost the stars fall short of; for example, 25 stars
			// fails at 30 and unlocks 2 groups, while 200 or more unlocks all 9.
			for (int i = 0; i < levelGroupCosts.Length; i++) {
				if (stars < levelGroupCosts [i])
					return i; 
			}			 
			return levelGroupCosts.Length;
		}

	}
}
