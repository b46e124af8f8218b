using Zalvivo;
using Zalvivo.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using SollaVik;

/// <summary>
/// Selects the entity of a notification icon when clicked, as the player's own selection.
/// </summary>
public class SelectBtn : MonoBehaviour {

    public IGameEntityBehaviour entity;

    void Start()
    {
        Button button = GetComponent<Button>();

        button.onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        // NotificationWindow disables this while its icon is an off-screen arrow.
        if (!enabled || entity == null)
            return;
        Messenger.Dispatch(new CSelectEntity() { entity = entity, byUser = true });
    }
}
