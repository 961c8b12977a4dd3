/*
 * Shows and hides a set of buy buttons, and a static field tracks which single group is the active
 * one across the scene. EnableButtons remembers what had focus, hides the previously active group
 * and focuses its own first button. SelectPriorSelectedObject later hands focus back to the
 * remembered object, and DisableButtons clears the active slot.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

namespace Elvinor.FrogeSurvivors
{
    public class ShopBuyButtonGroup : MonoBehaviour
    {
        /// <summary>
        /// Index 0 is the default focus target, so the array must hold at least one button.
        /// </summary>
        [SerializeField] UIButtonJuice[] buyButtons = new UIButtonJuice[ 0 ];
        public static ShopBuyButtonGroup ActiveGroup => s_activeGroup;

        GameObject m_priorSelectedObject = null;

        static List<ShopBuyButtonGroup> s_usedButtonGroups =
            new List< ShopBuyButtonGroup >( 10 );

        static ShopBuyButtonGroup s_activeGroup = null;

        public void SnapSelectButton()
        {
            if (buyButtons[0].Clickable)
            {
                EventSystem.current.SetSelectedGameObject(
                    buyButtons[ 0 ].gameObject );
            }
        }

        public bool IsBuyButtonSelected()
        {
            GameObject selectedObject =
                EventSystem.current.currentSelectedGameObject;

            foreach (UIButtonJuice buyButton in buyButtons)
            {
                if (selectedObject == buyButton.gameObject)
                    return true;
            }

            return false;
        }

        public void EnableButtons()
        {
            // When the active group is enabled again, focus moves back to its first button only if
            // it has left every one of its buttons, and the remembered prior selection is kept.
            if (s_activeGroup == this)
            {
                if (!IsBuyButtonSelected())
                {
                    EventSystem.current.SetSelectedGameObject(
                        buyButtons[0].gameObject);
                }

                return;
            }

            // Captured before this group takes focus, so it refers to whatever held focus when the
            // group opened.
            m_priorSelectedObject =
                EventSystem.current.currentSelectedGameObject;

            if (!s_usedButtonGroups.Contains(this))
                s_usedButtonGroups.Add(this);

            if (s_activeGroup && s_activeGroup != this)
                s_activeGroup.DisableButtons();

            s_activeGroup = this;

            foreach (UIButtonJuice buyButton in buyButtons)
            {
                buyButton.gameObject.SetActive(true);
            }

            EventSystem.current.SetSelectedGameObject(
                buyButtons[0].gameObject );
        }

        public void DisableButtons()
        {
            if (s_activeGroup == this)
            {
                s_activeGroup = null;
            }

            foreach (UIButtonJuice buyButton in buyButtons)
            {
                buyButton.gameObject.SetActive(false);
            }
        }

        public void SetButtonsClickable(bool a_clickable)
        {
            foreach (UIButtonJuice buyButton in buyButtons)
            {
                buyButton.SetButtonClickable(a_clickable);
            }
        }

        public void SelectPriorSelectedObject()
        {
            EventSystem eventSystem = EventSystem.current;

            // Returns early when nothing is remembered or the EventSystem is already partway
            // through a selection change, and moves focus only while one of this group's buttons
            // holds it.
            if (!m_priorSelectedObject || eventSystem.alreadySelecting)
                return;

            if (IsBuyButtonSelected())
            {
                eventSystem.SetSelectedGameObject(
                    m_priorSelectedObject);
            }
        }
    }
}
