/*
 * Shows a stack of seed bag images for a seed buy option and hides bags as its stock sells.
 * InitSeedBagSprites must run first, because it records the starting stock that
 * UpdateSeedBagSprites scales against.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class SeedBagFillPool : MonoBehaviour
    {
        [SerializeField] private SeedBuyOption seedOption = default;

        private List<Image> bagSprites = new List<Image>();

        private Seed m_seed;
        private int m_startStock;


        private void Awake()
        {
            // Includes inactive children and any Image on this object itself.
            GetComponentsInChildren<Image>(true, bagSprites);
        }

        public void InitSeedBagSprites()
        {
            m_seed = seedOption.BoundSeed;
            m_startStock = seedOption.AvailableQuantity;

            Debug.Log(m_startStock);

            if (!m_seed)
            {
                Debug.LogWarning("Seed ref missing");
                return;
            }

            if (bagSprites.Count <= 0)
            {
                return;
            }

            foreach (Image image in bagSprites)
            {
                image.sprite = m_seed.seedBagSprite;
            }
        }

        public void UpdateSeedBagSprites()
        {
            // With 10 images, a starting stock of 8 and 4 left, round(4 / 8 * 10) = 5, so the
            // images at indices 9 down to 6 are hidden; none are reactivated here.
            int shown = Mathf.RoundToInt((float)seedOption.AvailableQuantity / m_startStock * bagSprites.Count);

            for (int i = bagSprites.Count - 1; i > shown; i--)
            {
                bagSprites[i].gameObject.SetActive(false);
            }
        }
    }
}
