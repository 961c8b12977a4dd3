/*
 * Shows or hides a house decoration together with its linked objects, according to whether its
 * cosmetic asset's saved data marks it as selected. Init applies that saved state once, from the
 * first OnEnable or from an earlier outside call, and SetVisible changes it afterwards.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class DecorCosmeticObject : MonoBehaviour
    {
        #region Properties

        public HouseCosmeticProps CosmeticProps
        {
            get => cosmeticProps;
            set => cosmeticProps = value;
        }
        
        #endregion

        #region Members

        [SerializeField]
        private HouseCosmeticProps cosmeticProps;
        [SerializeField]
        private GameObject[]       linkedObjects = new GameObject[0];

        /// <summary>
        /// Keeps Init to one run, so reactivating the object later does not reapply the saved state
        /// over a visibility chosen through SetVisible.
        /// </summary>
        private bool               m_didInit;

        #endregion
        
        #region Methods

        /// <summary>Calls Init.</summary>
        private void OnEnable()
        {
            Init();
        }

        /// <summary>Decides whether to show or hide based on the saved data.</summary>
        public void Init()
        {
            if (m_didInit)
            {
                return;
            }

            m_didInit = true;
            
            if (cosmeticProps)
            {
                SetVisible(cosmeticProps.saveData.selected);
            }
        }

        /// <summary>Sets this object and its linked objects to visible or hidden.</summary>
        public void SetVisible(bool a_visible)
        {
            // Without a cosmetic asset nothing changes, neither this object nor any linked object.
            if (!cosmeticProps)
            {
                return;
            }

            // Hiding deactivates this object itself; its later reactivation calls OnEnable, but
            // the init flag stops saved data from being applied again.
            gameObject.SetActive(a_visible);

            for (int linkedObjectIndex = 0; linkedObjectIndex < linkedObjects.Length; linkedObjectIndex++)
            {
                linkedObjects[linkedObjectIndex].SetActive(a_visible);
            }
        }

        #endregion
    }
}
