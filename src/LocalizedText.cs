/*
 * Asks Loc for string id and writes each string delivered to the callback into the required Text.
 */
using UnityEngine;
using UnityEngine.UI;
using SollaVik;

[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour {
	public int id;
	Text label;

	void Start() {
		label = gameObject.GetComponent<Text>();
		Loc.Get(id, UpdateLabel);
	}

	void UpdateLabel(string localized) {
		label.text = localized;
	}
}
