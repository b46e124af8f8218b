/*
 * Asks Loc for string id and writes each string delivered to the callback into the required
 * TextMeshPro label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SollaVik;

[RequireComponent(typeof(TextMeshPro))]
public class LocalizedTextMeshPro : MonoBehaviour {
	public int id;
	TextMeshPro label;

	void Start() {
		label = gameObject.GetComponent<TextMeshPro>();
		Loc.Get(id, UpdateLabel);
	}

	void UpdateLabel(string localized) {
		label.text = localized;
	}
}
