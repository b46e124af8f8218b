/*
 * Spawns one LanguageBtn prefab under this transform for each definition from Loc.GetLanguages,
 * names it after the language and passes it the definition.
 */
using UnityEngine;
using SollaVik;

public class LanguageList : MonoBehaviour {
	public GameObject languageBtnPrefab;

	void Start() {
		LanguageDefinition[] defs = Loc.GetLanguages();
		foreach (var def in defs) {
			GameObject go = GOAssembler.Instantiate(languageBtnPrefab).SetName(def.language.ToString()).SetParent(transform, true).gameObject;
			LanguageBtn btn = go.GetComponent<LanguageBtn>();
			btn.SetLanguage(def);
		}
	}
}
