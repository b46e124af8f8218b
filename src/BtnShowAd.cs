/*
 * Button that dispatches a CShowAd message carrying a follow-up message chosen in the inspector:
 * show the default panel, or reload the current level.
 */
using Zalvivo;
using Zalvivo.Data;
using UnityEngine;
using UnityEngine.UI;
using SollaVik;

public class BtnShowAd : MonoBehaviour
{
    [SerializeField]
    NextPanel nextPanel;

    CShowAd showAd;

    void Start()
    {
        showAd = new CShowAd();
        // The follow-up is chosen once in Start, so changing nextPanel afterwards has no effect.
        switch(nextPanel)
        {
            case NextPanel.GAME:     showAd.nextMessage = new CShowPanel(null, Zalvivo.UI.UIPanelType.DEFAULT); break;
            case NextPanel.RELOAD:     showAd.nextMessage = new CLoadLevel(string.Empty, GenericStatus.CURRENT, false); break;
        }

        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        Messenger.Dispatch(showAd);
    }

    enum NextPanel
    {
        GAME,
        RELOAD
    }
}
