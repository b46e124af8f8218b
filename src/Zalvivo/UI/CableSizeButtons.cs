/*
 * Keeps a vertical column of cable-size buttons, one per entity size, sized to fit the visible
 * ones. Buttons are found among the active children at Start. NLevelLoaded shows one button per
 * level currency, CToggleCableButton shows or hides one, and QVisibleCableButtons reports whether
 * any is active. Each change adjusts the active count and recomputes the column height.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Zalvivo.Data;
using SollaVik;

namespace Zalvivo.UI {
    public class CableSizeButtons : MonoBehaviour {

        private Dictionary<EntityType, SetCableSizeButton> buttons;
        private RectTransform rt;
        private VerticalLayoutGroup layoutGroup;
        private int activeButtons;
        private int buttonHeight;

        private void Awake()
        {
            activeButtons = 0;
            rt = GetComponent<RectTransform>();
            layoutGroup = GetComponent<VerticalLayoutGroup>();
            buttons = new Dictionary<EntityType, SetCableSizeButton>(3);
        }

        void Start ()
        {
            // Only active children are found, and two with the same size make Dictionary.Add
            // throw.
            var children = gameObject.GetComponentsInChildren<SetCableSizeButton>();
            foreach (var b in children)
            {
                this.buttons.Add(b.size, b);
                ++activeButtons;
            }

            // Every button is taken to share the first child's height.
            buttonHeight = (int)children[0].GetComponent<RectTransform>().rect.height;
      
            Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
            Messenger.AddListener<CToggleCableButton>(OnToggleCableButton);
            Messenger.AddListener<QVisibleCableButtons>(OnVisibleQuerry);
        }

        void OnVisibleQuerry(QVisibleCableButtons msg)
        {
            // ORs in its answer, so a true set by another responder is never cleared.
            msg.value |= !activeButtons.Equals(0);
        }

        void OnToggleCableButton(CToggleCableButton msg)
        {
            if (msg.hide)
            {
                HideButton(msg.type);
            }
            else
            {
                ShowButton(msg.type);
            }
        }

        void OnLevelLoaded(NLevelLoaded msg)
        {
            foreach (var item in msg.level.levelData.currencies)
            {
                ShowButton(item.type);
            }
        }

        void ShowButton(CurrencyType type)
        {
            SetCableSizeButton button;
            // Currencies map to sizes through GetEntitySize; an unknown size or an already active
            // button changes nothing, which keeps the count accurate.
            if(buttons.TryGetValue(type.GetEntitySize(), out button) && !button.gameObject.activeSelf)
            {
                button.Show();
                ++activeButtons;
                SetHeight();
            }
        }

        void HideButton(CurrencyType type)
        {
            SetCableSizeButton button;
            if (buttons.TryGetValue(type.GetEntitySize(), out button) && button.gameObject.activeSelf)
            {
                button.Hide();
                --activeButtons;
                SetHeight();
            }         
        }

        void SetHeight()
        {
            // Example: 2 buttons of height 40 with spacing 10 give 2*40 + 1*10 = 90; with no
            // buttons the result is minus the spacing, clamped to 0.
            var size = activeButtons * buttonHeight + (activeButtons-1) * layoutGroup.spacing;
            rt.sizeDelta = new Vector2(rt.rect.width, size < 0 ? 0 : size);
        }
    }
}
