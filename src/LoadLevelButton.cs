using UnityEngine;
using UnityEngine.UI;
using Zalvivo.Data;

/// <summary>
/// Class for managing level start buttons
/// </summary>
public class LoadLevelButton : MonoBehaviour {
	public Button button;
	public Text levelNumber;
	public StarImage[] scoreImages;
	public string levelName;

	public GameObject activeButton;
	public GameObject lockedButton;

	/// <summary>
	/// Pair of images per star slot, for earned and unearned.
	/// </summary>
	[System.Serializable]
	public struct StarImage {

		/// <summary>
		/// Image to show when the star is "active"
		/// </summary>
		public Image active;

		/// <summary>
		/// Image to show when the level has not been completed
		/// </summary>
		public Image inactive;
	}
}
