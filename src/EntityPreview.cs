/*
 * Preview card with a thumbnail and a title whose visibility is reference-counted: each Show must
 * be matched by a Hide before the card deactivates.
 */
using Zalvivo.Data;
using Zalvivo.Interfaces;
using Zalvivo.UI;
using UnityEngine;
using UnityEngine.UI;
using SollaVik;

public class EntityPreview : MonoBehaviour
{
    public Image thumb;
    public Sprite defaultSprite;
    public Text entityTitle;

    private int showCounter;

    public void SetSprite(Sprite sprite)
    {
        thumb.sprite = sprite;
    }

    public void SetSprite(string spriteName)
    {
        SpriteCacher.Get(spriteName, SetSprite);
    }

    public void Show()
    {
        showCounter++;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Two Shows then one Hide leave it visible; the second Hide drops the count to 0 and
    /// deactivates it, and extra Hides clamp at 0.
    /// </summary>
    public void Hide()
    {
        showCounter--;
        if (showCounter <= 0) {
            showCounter = 0;
            gameObject.SetActive(false);
        }
    }
}
