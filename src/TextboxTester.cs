/*
 * Test component that shows a text box with fixed text and a button, anchored to the given rect at
 * start and to the button when it is clicked.
 */
using UnityEngine;
using Zalvivo;
using SollaVik;
using UnityEngine.UI;

public class TextboxTester : MonoBehaviour {
    public Button btn;
    public RectTransform rectTransform;

    void Start()
    {
        if (btn != null)
            btn.onClick.AddListener(OnClick);

        if (rectTransform != null)
            Messenger.Dispatch(new CShowTextBox()
            {
                uiElement = rectTransform,
                text = "Hallo hallo!",
                buttonLabel = "Hadet på badet",
                showButton = true
            });
    }

    /// <summary>
    /// Start subscribes this only when btn is set; the box is anchored to the button's own rect.
    /// </summary>
    public void OnClick()
    {
        Messenger.Dispatch(new CShowTextBox()
        {
            uiElement = btn.GetComponent<RectTransform>(),
            text = "Hallo hallo!",
            buttonLabel = "Hadet på badet",
            showButton = true
        });
    }
}
