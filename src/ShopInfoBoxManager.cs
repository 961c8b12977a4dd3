/*
 * Coordinates the five shop info panels under this object. Only one panel is shown at a time, the
 * most recently selected panel is restored when a hover ends, and back input closes the active buy
 * button group. The panels report selections and hover ends here, and the display object list
 * keeps them in a fixed order for showing and hiding.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class ShopInfoBoxManager : MonoBehaviour
    {
        List< GameObject > m_displayObjects = new List< GameObject >( 5 );

        ExpSeedInfoDisplay    m_expSeedDisplay    = null;
        WeaponSeedInfoDisplay m_weaponSeedDisplay = null;
        PlotBuyInfoDisplay    m_plotDisplay       = null;
        PetBuyInfoDisplay     m_petDisplay        = null;
        RerollBuyInfoDisplay  m_rerollDisplay     = null;

        GameObject m_selectedDisplay = null;

        void Awake()
        {
            // Inactive children are included, since OnInfoDisplayed keeps all but one panel
            // deactivated.
            m_expSeedDisplay    = GetComponentInChildren< ExpSeedInfoDisplay    >( true );
            m_weaponSeedDisplay = GetComponentInChildren< WeaponSeedInfoDisplay >( true );
            m_plotDisplay       = GetComponentInChildren< PlotBuyInfoDisplay    >( true );
            m_petDisplay        = GetComponentInChildren< PetBuyInfoDisplay     >( true );
            m_rerollDisplay     = GetComponentInChildren< RerollBuyInfoDisplay  >( true );

            m_displayObjects.Add( m_expSeedDisplay.gameObject    );
            m_displayObjects.Add( m_weaponSeedDisplay.gameObject );
            m_displayObjects.Add( m_plotDisplay.gameObject       );
            m_displayObjects.Add( m_petDisplay.gameObject        );
            m_displayObjects.Add( m_rerollDisplay.gameObject     );
        }

        void OnDisable()
        {
            // Leaving the shop hides any shown buy buttons and clears every panel's remembered
            // selection.
            if (ShopBuyButtonGroup.ActiveGroup)
                ShopBuyButtonGroup.ActiveGroup.DisableButtons();

            m_expSeedDisplay.   ResetSelected();
            m_weaponSeedDisplay.ResetSelected();
            m_plotDisplay.      ResetSelected();
            m_petDisplay.       ResetSelected();
            m_rerollDisplay.     ResetSelected();
        }

        public void OnInfoDisplayed( GameObject a_displayObject )
        {
            // A display object that is not in the list hides all five panels.
            foreach (GameObject displayObject in m_displayObjects)
            {
                displayObject.SetActive(displayObject == a_displayObject);
            }
        }

        /// <summary>
        /// The hovered object is not used; the choice rests only on the panels' selection times.
        /// </summary>
        public void OnHoverEnd(GameObject a_hoveredObject)
        {
            //Select the last thing we hovered / earliest hovered.
            bool hoveredWeaponSeed = false;
            bool hoveredPlot = false;
            bool hoveredPet  = false;
            bool hoveredReroll  = false;

            // Because the comparisons are strictly greater-than, ties go to the panel earlier in
            // this order. For example, exp 3, weapon 5 and plot 4 set only the weapon flag, so the
            // weapon panel is restored. If no later time beats the exp time, the exp panel is
            // asked.
            float latestSelectTime = m_expSeedDisplay.LastSelectionTime;

            float weaponSelectTime = m_weaponSeedDisplay.LastSelectionTime;
            if (weaponSelectTime > latestSelectTime)
            {
                latestSelectTime = weaponSelectTime;
                hoveredWeaponSeed   = true;
            }

            float plotBuyTime = m_plotDisplay.LastSelectionTime;
            if (plotBuyTime > latestSelectTime)
            {
                latestSelectTime = plotBuyTime;
                hoveredPlot = true;
            }

            float petBuyTime = m_petDisplay.LastSelectionTime;
            if (petBuyTime > latestSelectTime)
            {
                latestSelectTime = petBuyTime;
                hoveredPet = true;
            }

            float rerollBuyTime = m_rerollDisplay.LastSelectionTime;
            if (rerollBuyTime > latestSelectTime)
            {
                latestSelectTime = rerollBuyTime;
                hoveredReroll    = true;
            }

            // Each flag set by a later comparison wins, so the flags are checked from the last
            // comparison back.
            if (hoveredReroll)
                m_rerollDisplay.    TrySelectPrevious();
            else if (hoveredPet)
                m_petDisplay.       TrySelectPrevious();
            else if (hoveredPlot)
                m_plotDisplay.      TrySelectPrevious();
            else if (hoveredWeaponSeed)
                m_weaponSeedDisplay.TrySelectPrevious();
            else
                m_expSeedDisplay.   TrySelectPrevious();
        }

        /// <param name="a_selectedDisplay">The display holding the
        /// last-selected display.</param>
        public void OnSelection(GameObject a_selectedDisplay)
        {
            m_selectedDisplay = a_selectedDisplay;
        }

        public void HandleBackInput()
        {
            ShopBuyButtonGroup activeGroup = ShopBuyButtonGroup.ActiveGroup;

            // With the reroll panel selected the group is left alone. Otherwise back input returns
            // focus to the item that opened the group, then hides the group.
            if (activeGroup && m_selectedDisplay != m_rerollDisplay.gameObject)
            {
                // SelectPriorSelectedObject moves focus only while one of the group's buy buttons
                // holds it, so it is called before DisableButtons.
                activeGroup.SelectPriorSelectedObject();
                activeGroup.DisableButtons();
            }
        }
    }
}
