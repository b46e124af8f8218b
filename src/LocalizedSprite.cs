/*
 * Asks Loc for string id and passes each delivered string to ResourceManager.LoadSprite as a
 * sprite name, showing the result on the required Image.
 */
using UnityEngine;
using UnityEngine.UI;

using SollaVik;
using Zalvivo.Managers;

[RequireComponent(typeof(Image))]
public class LocalizedSprite : MonoBehaviour {
	public int id;
	Image img;

	void Start() {
		img = gameObject.GetComponent<Image>();
		Loc.Get(id, UpdateLabel);
	}

	void UpdateLabel(string localized) {
		img.sprite = ResourceManager.LoadSprite(localized);
	}
}
