/*
 * Debug helper that stores the save-data manager once setup completes, so it can write a score for
 * a named level and then open the menu panel. Gizmos mark the focus target in the editor.
 */
using UnityEngine;
using SollaVik;
using Zalvivo.Managers;
using Zalvivo.Data;
using Zalvivo.UI;
using Zalvivo.Utils;

public class NodeMapDebugger : MonoBehaviour {
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private Vector3 focusTarget;

    SaveDataManager saveData;

    void Start()
    {
        Messenger.AddListener<Zalvivo.NSetupComplete>(OnSetupComplete);
    }

	void OnSetupComplete(Zalvivo.NSetupComplete setup) {
		saveData = setup.modules.saveData;
	}

    /// <summary>
    /// The setup message must arrive first, because saveData is null until then. Time and score are
    /// fixed values; only stars varies.
    /// </summary>
    public void CompleteLevel(string levelName, int stars)
    {
        saveData.UpdateScoreData(levelName, new ScoreData()
        {
            time = 1f,
            score = 100,
            stars = stars
        });

        EnterPanel();
    }

    public void EnterPanel()
    {
        Messenger.Dispatch(new Zalvivo.NEnterPanel()
        {
            type = UIPanelType.MENU
        });
    }

    public void MoveIntoFocus(Vector3 targetPos)
    {
        FocusBounds fb = cam.GetComponent<FocusBounds>();
        fb.FocusOn(focusTarget);
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawSphere(focusTarget, 0.5f);
    }
}
