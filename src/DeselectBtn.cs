/*
 * Button that dispatches a new CDeselectEntity message on each click.
 */
using Zalvivo;
using UnityEngine;
using UnityEngine.UI;
using SollaVik;

public class DeselectBtn : MonoBehaviour {

    void Start()
    {
        Button button = GetComponent<Button>();

        button.onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        Messenger.Dispatch(new CDeselectEntity());
    }
}
