/*
 * Attached to a button, it dispatches the same NGUIButtonClick message instance on each click.
 */
using Zalvivo;
using UnityEngine;
using UnityEngine.UI;
using SollaVik;

public class ButtonClickSound : MonoBehaviour
{
    NGUIButtonClick btnClick;

    void Start()
    {
        btnClick = new NGUIButtonClick();
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        Messenger.Dispatch(btnClick);
    }
}
