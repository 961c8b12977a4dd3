/*
 * Tints a set of decorative images with availableTint only while every listed upgrade node is at
 * max tier, and with unavailableTint otherwise. The tint is checked once at Awake and again
 * whenever any listed node is bought or refunded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class UpgradeTreeDeco : MonoBehaviour
    {
        [SerializeField]
        private List<UpgradeTreeNode> sourceNodes;
        [SerializeField]
        private List<Image> sourceImages = new List<Image>();
        [SerializeField]
        private Color unavailableTint = Color.gray;
        [SerializeField]
        private Color availableTint = Color.white;

        private bool m_shelfComplete;

        private void Awake()
        {
            OnNodeChanged();
        }

        private void Start()
        {
            foreach (var node in sourceNodes)
            {
                node.onBuy += OnNodeChanged;
                node.onRefund += OnNodeChanged;
            }
        }

        private void OnNodeChanged()
        {
            // The loop stops at the first node below max tier, so the flag ends true only if all
            // nodes are maxed; with an empty list it keeps its previous value, false at first.
            foreach (var node in sourceNodes)
            {
                m_shelfComplete = node.IsMaxTier;
                if (!m_shelfComplete) { break; }
            }

            foreach (var image in sourceImages)
            {
                image.color = m_shelfComplete ? availableTint : unavailableTint;
            }
        }
    }
}
