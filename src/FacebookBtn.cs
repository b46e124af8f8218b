/*
 * Button that calls FacebookBalanse.ShareGame on each click.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacebookBtn : MonoBehaviour
{
    void Start(){
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        FacebookBalanse.ShareGame();
    }
}
