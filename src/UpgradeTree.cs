/*
 * Runs the persistent upgrade-tree menu. Nodes report hover and click here, and the tree copies
 * the chosen node's sprite, cost, tier count and buy/refund state into the shared purchase prompt,
 * both every frame and after each transaction. Opening and closing fade the child UI. Closing
 * first stores the cached upgrade file and then raises onMenuClose. A back press first moves focus
 * from a clicked node's buy or sell button back to the node itself, and only a later press closes
 * the menu, subject to the pause-menu guard.
 */
using UnityEngine;
using TMPro;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public class UpgradeTree : Singleton<UpgradeTree>
    {
        [SerializeField]
        private TMP_Text currencyDisplay;
        [SerializeField]
        private UpgradeTreePurchasePrompt purchasePrompt;

        /// <summary>
        /// Fetched in Awake and again in OpenMenu if still missing.
        /// </summary>
        private FadeChildUI m_fadeUI;

        /// <summary>
        /// The node whose data the prompt shows, set by both hover and click.
        /// </summary>
        private UpgradeTreeNode m_selectedNode;
        /// <summary>
        /// The node whose transaction buttons were last opened; it stays set after other nodes are
        /// hovered.
        /// </summary>
        private UpgradeTreeNode m_clickedNode;

        private PauseMenu m_pauseMenu;
        private PlayerControls m_controls;
        private InputAction m_back;

        public bool IsOpened { get; private set; }

        public UnityEvent onMenuClose = new UnityEvent();


        protected override void Awake()
        {
            base.Awake();
            m_fadeUI = GetComponent<FadeChildUI>();
            m_pauseMenu = FindObjectOfType<PauseMenu>();
            // Created here because OnEnable, which Unity calls after Awake on the same object,
            // reads its Back action.
            m_controls = new();
            UpdateCurrencyDisplay();
        }

        private void OnEnable()
        {
            m_back = m_controls.Player.Back;
            m_back.Enable();
            m_back.performed += OnBackInput;
        }

        private void OnDisable()
        {
            // Mirrors OnEnable, so a disabled tree no longer reacts to back presses.
            m_back.performed -= OnBackInput;
            m_back.Disable();
        }

        private void Update()
        {
            // Refreshing each frame keeps the prompt in step with currency or tiers changed
            // elsewhere; it does nothing until a node has been hovered or clicked.
            UpdateSelectedNodeData();
        }

        public void OpenMenu()
        {
            if (!m_fadeUI) { m_fadeUI = GetComponent<FadeChildUI>(); }
            IsOpened = true;
            m_fadeUI.FadeIn();
        }

        public void CloseMenu()
        {
            // Purchases are persisted before the fade starts, so leaving the menu always saves
            // them.
            PersistentUpgrades.StoreCachedFile();
            IsOpened = false;
            m_fadeUI.FadeOut();
            onMenuClose?.Invoke();
        }

        public void ExecuteBackInput()
        {
            // Focus goes back to the node button only when it is on that node's buy or sell button
            // and the event system is not mid-selection; in every other case the press falls
            // through to closing the menu.
            if (m_clickedNode && m_clickedNode.IsTransactionButtonSelected())
            {
                EventSystem currentEventSystem = EventSystem.current;

                if (m_clickedNode && !currentEventSystem.alreadySelecting &&
                    currentEventSystem.currentSelectedGameObject != m_clickedNode.ButtonObject)
                {
                    currentEventSystem.SetSelectedGameObject(m_clickedNode.ButtonObject);
                    return;
                }
            }

            ExecuteEscapeInput();
        }

        public void ExecuteEscapeInput()
        {
            // The 0.1 second guard stops the same back press that just unpaused the game from also
            // closing this menu; a menu already closed (still fading out) is left alone.
            if (IsOpened && !m_pauseMenu.IsPaused && m_pauseMenu.LastTimeSincePause > 0.1f)
            {
                CloseMenu();
            }
        }
        private void OnBackInput(InputAction.CallbackContext a_context)
        {
            ExecuteBackInput();
        }

        public void HoverNode(UpgradeTreeNode a_node)
        {
            // Hovering a different node hides the transaction buttons of the node that was clicked
            // earlier.
            if (m_clickedNode && m_clickedNode != a_node)
            {
                m_clickedNode.OnDeselect();
            }

            // Hovering the clicked node again re-selects it, which shows the prompt once more.
            if (m_clickedNode == a_node)
            {
                SelectNode(a_node, false);
                return;
            }

            m_selectedNode = a_node;
            UpdateSelectedNodeData();
        }

        public void SelectNode(UpgradeTreeNode a_node, bool a_selectTransactionButton = true)
        {
            // The prompt becomes visible, and the node becomes both the displayed node and the
            // clicked node.
            purchasePrompt.SetVisibility(true);
            m_selectedNode = a_node;
            m_clickedNode = a_node;
            UpdateSelectedNodeData();
        }

        public void RefundAllNodes()
        {
            // Passing true includes inactive nodes, so hidden branches are refunded too.
            var nodes = FindObjectsOfType<UpgradeTreeNode>(true);
            for (int i = 0; i < nodes.Length; i++)
            {
                // ForceRefund skips the CanRefund dependency check, so each node is stripped tier
                // by tier down to zero regardless of order, without sound.
                while (nodes[i].CurrentTier > 0)
                {
                    nodes[i].ForceRefund(false);
                }
            }

            // The success feedback plays once for the whole refund rather than once per tier.
            nodes[0].PlayTransactionSuccessFeedbacks();

            UpdateSelectedNodeData();
        }

        public void UpdateSelectedNodeData()
        {
            if (!m_selectedNode) { return; }
            string statChangeLine = m_selectedNode.UpgradeData.GetStatChangeLine();
            // A maxed node passes cost 0, which the prompt shows as a blank cost.
            int cost = m_selectedNode.IsMaxTier ? 0 : m_selectedNode.Cost;
            string amount = m_selectedNode.CurrentTier.ToString() + " / " + m_selectedNode.MaxTier.ToString();

            purchasePrompt.PopulateFields(m_selectedNode.DisplaySprite, statChangeLine, cost, amount);

            purchasePrompt.SetBuyButtonUsable(m_selectedNode.CanBuy());
            purchasePrompt.SetRefundButtonUsable(m_selectedNode.CanRefund());

            UpdateCurrencyDisplay();
        }

        public void UpdateCurrencyDisplay()
        {
            // The shown value is capped at 999999999 so it never exceeds nine digits.
            currencyDisplay.text = Mathf.Min(PersistentUpgrades.Instance.Currency, 999999999).ToString();
        }
    }
}
