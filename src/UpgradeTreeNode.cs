/*
 * A single purchasable node of the persistent upgrade tree, whose tier lives in
 * PersistentUpgrades. A node with no source nodes starts available; any other node becomes
 * available once any of its sources holds a tier, and turns unavailable again when none does. In
 * Awake each node registers itself as a destination on its sources and listens to their onBuy and
 * onRefund events, so a purchase unlocks its children. Buying or refunding changes the stored tier
 * and currency, then refreshes the tier pips, the tree's prompt and the node's own buy and sell
 * buttons. A source cannot give up its last tier if that would leave a bought destination with no
 * bought source.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using MoreMountains.Feedbacks;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class UpgradeTreeNode : MonoBehaviour
    {
        /// <summary>
        /// Raised only after the stored tier has changed; destination nodes and UpgradeTreeDeco
        /// subscribe to these.
        /// </summary>
        public UnityAction onBuy;
        public UnityAction onRefund;

        /// <summary>
        /// Parent nodes; a tier in any one of them is enough to make this node available.
        /// </summary>
        [SerializeField]
        private List<UpgradeTreeNode> sourceNodes = new List<UpgradeTreeNode>();

        [SerializeField]
        private PersistentStatUpgrade upgradeData;
        [SerializeField]
        private MMF_Player transactionSuccessFeedbacks;

        [Header("Node UI Elements")]
        [SerializeField]
        private Button nodeButton;
        /// <summary>
        /// These are tier pips, used in parallel with displayImages, one entry per tier; both lists
        /// need at least MaxTier entries, and displayImages needs at least as many entries as
        /// buttonImages.
        /// </summary>
        [SerializeField]
        private List<Image> buttonImages = new List<Image>();
        [SerializeField]
        private List<Image> displayImages = new List<Image>();
        [SerializeField]
        private Sprite defaultSprite;
        [SerializeField]
        private Sprite maxedOutButtonSprite;
        [SerializeField]
        private Sprite defaultButtonSprite;

        [SerializeField]
        private GameObject transactionRoot;
        [SerializeField]
        private UIButtonJuice buyButton;
        [SerializeField]
        private UIButtonJuice sellButton;

        [Header("Colors")]
        [SerializeField]
        private Color unavailableColor = Color.grey;
        [SerializeField]
        private Color availableColor = Color.white;
        [SerializeField]
        private Color darkColor = Color.black;
        [SerializeField]
        private Color maxedOutColor = Color.yellow;
        [Header("Node Links")]
        [SerializeField]
        private List<Image> linkImages = new List<Image>();

        private const int MIN_TIER = 0;

        /// <summary>
        /// Filled by child nodes during their Awake; CanRefund asks each of them before the last
        /// tier is removed.
        /// </summary>
        private List<UpgradeTreeNode> m_destinationNodes = new List<UpgradeTreeNode>();
        private bool m_isAvailable;

        public StatType StatType => upgradeData.statData.statToChange;
        public PersistentStatUpgrade UpgradeData => upgradeData;
        public GameObject ButtonObject => nodeButton.gameObject;
        public bool IsAvailable => m_isAvailable;
        /// <summary>
        /// The stat each tier changes and by how much.
        /// </summary>
        public CustomStatOption StatOption => upgradeData.statData;
        public int BaseCost => upgradeData.baseCost;
        public int CostIncreasePerTier => upgradeData.costIncreasePerTier;
        /// <summary>
        /// Read live from PersistentUpgrades on each access, so it reflects changes immediately.
        /// </summary>
        public int CurrentTier => PersistentUpgrades.Instance.GetStatTier(upgradeData);
        public int MaxTier => upgradeData.maxTier;
        public bool IsMaxTier => CurrentTier >= MaxTier;
        public Sprite DisplaySprite => displayImages[0].sprite;
        /// <summary>
        /// This is the price of the next tier. For example, a base of 100 with an increase of 50 at
        /// tier 2 gives 100 + 50 × 2 = 200.
        /// </summary>
        public int Cost => BaseCost + (CostIncreasePerTier * CurrentTier);

        private void Awake()
        {
            SetTransactionButtonsVisible(false);

            // A node with no sources is a root and is always available.
            if (sourceNodes.Count <= 0)
            {
                MakeAvailable();
            }
            else
            {
                foreach (var node in sourceNodes)
                {
                    node.AddDestinationNode(this);
                    node.onBuy += OnSourceNodeBuy;
                    node.onRefund += OnSourceNodeRefund;
                }
            }

            InitializeQuantityDisplay();
            // The pips are recoloured only when the node is available; an unavailable node keeps
            // its grey pips until Start or a source purchase changes that.
            UpdateQuantityDisplay();
        }

        private void Start()
        {
            // Start runs after every node's Awake. A node with a saved source tier becomes
            // available here, and a non-root node with no bought source is greyed out.
            foreach (var node in sourceNodes)
            {
                if (node.CurrentTier > MIN_TIER)
                {
                    MakeAvailable();
                    // Needed because the UpdateQuantityDisplay call in Awake returned early while
                    // the node was unavailable.
                    UpdateQuantityDisplay();
                }
            }

            if (!m_isAvailable)
            {
                MakeUnavailable();
            }
        }

        public void OnHover()
        {
            UpgradeTree.Instance.HoverNode(this);
        }

        /// <summary>
        /// Focus moves back to the node button before the buttons are hidden, so it is not left on
        /// a deactivated object.
        /// </summary>
        public void OnDeselect()
        {
            if (IsTransactionButtonSelected())
            {
                EventSystem.current.SetSelectedGameObject(nodeButton.gameObject);
            }

            SetTransactionButtonsVisible(false);
        }

        /// <summary>
        /// Usability is set before snapping focus, so the snap can pick the first clickable button.
        /// </summary>
        public void OnSelected()
        {
            UpgradeTree.Instance.SelectNode(this);
            SetTransactionButtonsVisible(true);
            SetBuyButtonUsable(CanBuy());
            SetSellButtonUsable(CanRefund());
            SnapSelectTransactionButton();
        }

        public void MakeAvailable()
        {
            m_isAvailable = true;
            // Links take the available colour, and the pips are reset to dark display and
            // unavailable button colours until UpdateQuantityDisplay marks the bought tiers.
            SetColors(availableColor);

            for (int i = 0; i < buttonImages.Count; i++)
            {
                displayImages[i].color = darkColor;
                buttonImages[i].color = unavailableColor;
            }
        }

        public void MakeUnavailable()
        {
            m_isAvailable = false;
            SetColors(unavailableColor);

            for (int i = 0; i < buttonImages.Count; i++)
            {
                displayImages[i].color = unavailableColor;
                buttonImages[i].color = darkColor;
            }
        }

        private void OnSourceNodeBuy()
        {
            // Further source purchases change nothing once the node is available.
            if (m_isAvailable)
            {
                return;
            }

            MakeAvailable();
        }

        private void OnSourceNodeRefund()
        {
            // The node stays available while any source still holds a tier.
            foreach (var node in sourceNodes)
            {
                if (node.CurrentTier > MIN_TIER) { return; }
            }

            MakeUnavailable();
        }

        private void AddDestinationNode(UpgradeTreeNode a_destinationNode)
        {
            // The check keeps a destination from being added twice when a source appears twice in
            // a child's list.
            if (m_destinationNodes.Contains(a_destinationNode)) { return; }

            m_destinationNodes.Add(a_destinationNode);
        }

        private void SetColors(Color a_newColor)
        {
            for (int i = 0; i < linkImages.Count; i++)
            {
                linkImages[i].color = a_newColor;
            }
        }

        /// <summary>
        /// A purchase needs the node to be available, enough currency for Cost, and a tier below
        /// the maximum.
        /// </summary>
        public bool CanBuy()
        {
            var upgrades = PersistentUpgrades.Instance;
            if (!m_isAvailable) { return false; }
            if (upgrades.Currency < Cost) { return false; }
            if (IsMaxTier) { return false; }

            return true;
        }

        public bool CanRefund()
        {
            // The check only matters when the last tier would go. For example, if A and B both
            // feed C, C has tier 1, A has tier 1 and B has 0, then C refuses A and A cannot
            // refund; if B had a tier, A could.
            if (CurrentTier <= 1)
            {
                foreach (var dest in m_destinationNodes)
                {
                    if (!dest.CanRefundSourceNode(this)) { return false; }
                }
            }

            if (CurrentTier <= MIN_TIER) { return false; }
            return true;
        }

        public void TryBuy()
        {
            var upgrades = PersistentUpgrades.Instance;
            // Cost is captured before the tier rises, because Cost grows with CurrentTier; at tier
            // 2 this charges 200, not the tier-3 price of 250.
            int cost = Cost;

            if (!CanBuy()) { return; }

            // Currency is taken only if the store accepts the tier change.
            if (!upgrades.ChangeStatTier(upgradeData, 1))
            {
                return;
            }
            upgrades.ChangeCurrency(-cost);

            onBuy?.Invoke();
            UpdateQuantityDisplay();
            UpgradeTree.Instance.UpdateSelectedNodeData();
            PlayTransactionSuccessFeedbacks();

            SetBuyButtonUsable(CanBuy());
            SetSellButtonUsable(CanRefund());
        }

        public void TryRefund()
        {
            if (!CanRefund()) { return; }

            ForceRefund(true);
        }

        /// <summary>
        /// Unlike TryRefund, this skips CanRefund; RefundAllNodes uses it to strip every tier.
        /// </summary>
        public void ForceRefund(bool a_playSound = true)
        {
            var upgrades = PersistentUpgrades.Instance;

            if (!upgrades.ChangeStatTier(upgradeData, -1))
            {
                return;
            }
            // Cost is read after the tier drops, so the refund equals what was paid; going from
            // tier 3 to tier 2 returns 100 + 50 × 2 = 200.
            upgrades.ChangeCurrency(Cost);

            onRefund?.Invoke();
            UpdateQuantityDisplay();
            UpgradeTree.Instance.UpdateSelectedNodeData();
            if (a_playSound)
            {
                PlayTransactionSuccessFeedbacks();
            }

            SetBuyButtonUsable(CanBuy());
            SetSellButtonUsable(CanRefund());
        }

        public void PlayTransactionSuccessFeedbacks()
        {
            transactionSuccessFeedbacks.PlayFeedbacks();
        }

        private void InitializeQuantityDisplay()
        {
            // One pip is activated per tier, up to MaxTier; pips beyond that keep their scene
            // state.
            for (int i = 0; i < MaxTier; i++)
            {
                buttonImages[i].gameObject.SetActive(true);
                displayImages[i].sprite = defaultSprite;
                buttonImages[i].sprite = defaultButtonSprite;
            }
        }

        private void UpdateQuantityDisplay()
        {
            // Returning early leaves MakeUnavailable's grey colouring in place.
            if (!m_isAvailable) { return; }

            for (int i = 0; i < MaxTier; i++)
            {
                displayImages[i].color = darkColor;
                // Pips with an index below CurrentTier show as bought; for MaxTier 3 and
                // CurrentTier 2, pips 0 and 1 are lit and pip 2 is not.
                if (i <= CurrentTier - 1)
                {
                    buttonImages[i].sprite = defaultButtonSprite;
                    buttonImages[i].color = availableColor;
                }
                else
                {
                    buttonImages[i].sprite = defaultButtonSprite;
                    buttonImages[i].color = unavailableColor;
                }
            }

            // Set images to maxed out coloration
            if (CurrentTier >= MaxTier)
            {
                for (int i = 0; i < MaxTier; i++)
                {
                    displayImages[i].color = maxedOutColor;
                    buttonImages[i].sprite = maxedOutButtonSprite;
                }
            }
        }

        /// <summary>
        /// Called on a destination node. It returns true if this node holds no tier, or if a source
        /// other than a_sourceNode still holds a tier.
        /// </summary>
        public bool CanRefundSourceNode(UpgradeTreeNode a_sourceNode)
        {
            if (CurrentTier <= MIN_TIER) { return true; }
            
            foreach (var node in sourceNodes)
            {
                if (node == a_sourceNode) { continue; }
                if (node.CurrentTier > MIN_TIER) { return true; }
            }

            return false;
        }

        public void SetTransactionButtonsVisible(bool a_visible)
        {
            transactionRoot.SetActive(a_visible);
        }

        public void SetBuyButtonUsable(bool a_usable)
        {
            // If the focused button is being disabled, focus moves to the node button first, so
            // controller navigation is not left on a dead button.
            if (EventSystem.current.currentSelectedGameObject == buyButton.gameObject && !a_usable)
            {
                EventSystem.current.SetSelectedGameObject(nodeButton.gameObject);
            }

            // Both the juice effect and the Button's interactable flag are switched together.
            buyButton.SetButtonClickable(a_usable);
            buyButton.GetComponent<Button>().interactable = a_usable;
        }

        public void SetSellButtonUsable(bool a_usable)
        {
            if (EventSystem.current.currentSelectedGameObject == sellButton.gameObject && !a_usable)
            {
                EventSystem.current.SetSelectedGameObject(nodeButton.gameObject);
            }

            sellButton.SetButtonClickable(a_usable);
            sellButton.GetComponent<Button>().interactable = a_usable;
        }

        public void SnapSelectTransactionButton()
        {
            // The buy button is preferred, with the sell button as a fallback; if neither is
            // clickable, focus stays where it is.
            if (buyButton.Clickable)
            {
                EventSystem.current.SetSelectedGameObject(buyButton.gameObject);
                return;
            }

            if (sellButton.Clickable)
            {
                EventSystem.current.SetSelectedGameObject(sellButton.gameObject);
            }
        }

        public bool IsTransactionButtonSelected()
        {
            var go = EventSystem.current.currentSelectedGameObject;
            return go == buyButton.gameObject || go == sellButton.gameObject;
        }
    }
}
