/*
 * One entry in the language picker. SetLanguage stores a definition, shows its name and colors the
 * button by whether it matches Loc's current language; Toggle is also handed to Loc.OnSwitch. A
 * click loads that language and dispatches a show-menu command.
 */
using UnityEngine;
using UnityEngine.UI;
using Zalvivo;
using SollaVik;
using Zalvivo.UI;

public class LanguageBtn : MonoBehaviour {
	public Text label;

	LanguageDefinition lang;
	Image bg;
	Color transparent;
	void Awake() {
		GetComponent<Button>().onClick.AddListener(OnClick);
		bg = gameObject.GetComponent<Image>();
		transparent = new Color(1f, 1f, 1f, 0.2f);
	}

	/// <summary>
	/// Must run before any click or Toggle, because both read lang.
	/// </summary>
	public void SetLanguage(LanguageDefinition definition) {
		lang  = definition;
		label.text = lang.name;
		Toggle(Loc.currentLanguage);
		Loc.OnSwitch(Toggle);
	}

	void OnClick() {
		Loc.Load(lang.language);

		Messenger.Dispatch(new CShowPanel(null, UIPanelType.MENU));
	}

	void Toggle(LanguageDefinition current) {
		bg.color = lang == current ? Color.white : transparent;
		label.color = lang == current ? Color.black : Color.white;
	}
}
