/*
 * Button that asks, by message, for the achievements view and a click sound, and switches itself
 * off whenever Game Center integration is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using SollaVik;

public class AchievementBtn : MonoBehaviour
{
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    void OnEnable()
    {
        if (Zalvivo.Managers.HighScoreManager.HideGamecenterIntegration)
        {
            gameObject.SetActive(false);
        }
    }

    void OnClick()
    {
        Messenger.Dispatch(new Zalvivo.CShowAchievements());
        Messenger.Dispatch(new Zalvivo.NGUIButtonClick());
    }
}
