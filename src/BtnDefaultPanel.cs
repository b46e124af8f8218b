/*
 * Button that dispatches the same prebuilt CShowPanel message for the DEFAULT panel on every
 * click.
 */
using Zalvivo;
using UnityEngine;
using UnityEngine.UI;
using Zalvivo.UI;
using SollaVik;

public class BtnDefaultPanel : MonoBehaviour
{
    CShowPanel msgShowPanel;
    
    void Awake()
    {
        // Built once in Awake and reused for each click.
        msgShowPanel = new CShowPanel(null, UIPanelType.DEFAULT);

        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        Messenger.Dispatch(msgShowPanel);
    }
}
