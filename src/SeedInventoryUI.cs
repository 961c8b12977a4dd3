/*
 * Shows seeds as a scrollable selector split into two lists: forward entries, whose first item is
 * the selected seed, and backward entries on the other side. SeedInventory calls OnSeedAdded and
 * OnSeedRemoved, which place new entries or rebalance after removals. Scroll input moves entries
 * between the ends of the two lists. Structural changes redraw every slot from list order, while
 * amount-only changes refresh the quantity labels.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class SeedInventoryUI : MonoBehaviour
    {
        /// <summary>
        /// Needs at least one forward entry, because the List indexer throws on an empty list.
        /// </summary>
        public InventoryEntry SelectedEntry => m_forwardEntries[0];


        [SerializeField] private GameObject displayRoot;

        [SerializeField]
        [Tooltip("Forward slot index 0 is considered the selected seed index")]
        private Image[] forwardSeedSlots  = new Image[0];

        [SerializeField] private Image[] backwardSeedSlots = new Image[0];

        private List<InventoryEntry> m_forwardEntries  = new List<InventoryEntry>(10);
        private List<InventoryEntry> m_backwardEntries = new List<InventoryEntry>(10);

        private TMP_Text[] m_forwardQuantities;
        private TMP_Text[] m_backwardQuantities;

        private PlayerControls m_controls;
        private InputAction m_scrollForwardDigital;
        private InputAction m_scrollBackwardDigital;
        private InputAction m_scrollAnalog;


        private void Awake()
        {
            // Created in Awake so the actions exist before OnEnable subscribes to them.
            m_controls = new PlayerControls();

            displayRoot.SetActive(false);

            m_forwardQuantities = new TMP_Text[forwardSeedSlots.Length];
            m_backwardQuantities = new TMP_Text[backwardSeedSlots.Length];

            // The selected slot stays active; every other slot starts hidden until an entry fills
            // it.
            m_forwardQuantities[0] = forwardSeedSlots[0].GetComponentInChildren<TMP_Text>();
            forwardSeedSlots[0].gameObject.SetActive(true);

            for (int i = 0; i < backwardSeedSlots.Length; ++i)
            {
                m_forwardQuantities[i + 1] = forwardSeedSlots[i + 1].GetComponentInChildren<TMP_Text>();
                forwardSeedSlots[i + 1].gameObject.SetActive(false);

                m_backwardQuantities[i] = backwardSeedSlots[i].GetComponentInChildren<TMP_Text>();
                backwardSeedSlots[i].gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            m_scrollForwardDigital = m_controls.Player.ScrollSeedForwardDigital;
            m_scrollForwardDigital.Enable();
            m_scrollForwardDigital.performed += OnScrollForwardDigitalInput;

            m_scrollBackwardDigital = m_controls.Player.ScrollSeedBackwardDigital;
            m_scrollBackwardDigital.Enable();
            m_scrollBackwardDigital.performed += OnScrollBackwardDigitalInput;

            m_scrollAnalog = m_controls.Player.ScrollSeedAnalog;
            m_scrollAnalog.Enable();
            m_scrollAnalog.performed += OnScrollAnalogInput;
        }

        private void OnDisable()
        {
            m_scrollForwardDigital.performed -= OnScrollForwardDigitalInput;
            m_scrollForwardDigital.Disable();
            m_scrollBackwardDigital.performed -= OnScrollBackwardDigitalInput;
            m_scrollBackwardDigital.Disable();
            m_scrollAnalog.performed -= OnScrollAnalogInput;
            m_scrollAnalog.Disable();
        }


        public void OnSeedAdded(ref InventoryEntry a_entry, bool a_newEntry)
        {
            if (a_newEntry)
            {
                // New entries go forward while that side has no more entries than the backward
                // side. So the first goes forward, the second backward and the third forward.
                if (m_forwardEntries.Count < m_backwardEntries.Count + 1)
                    PopulateSlot(ref a_entry, ref m_forwardEntries, ref forwardSeedSlots, ref m_forwardQuantities);
                else
                    PopulateSlot(ref a_entry, ref m_backwardEntries, ref backwardSeedSlots, ref m_backwardQuantities);
            }
            else UpdateAllQuantities();
        }

        public void OnSeedRemoved(ref InventoryEntry a_entry, bool a_removedEntry)
        {
            if (a_removedEntry)
            {
                // Removing the only remaining entry empties the forward list and hides the whole
                // display.
                if (m_forwardEntries.Count <= 1 && m_backwardEntries.Count <= 0)
                {
                    m_forwardEntries.RemoveAt(0);
                    displayRoot.SetActive(false);

                    return;
                }

                if (m_forwardEntries.Remove(a_entry))
                {
                    // After a forward removal, the last backward entry moves to the end of forward
                    // unless backward is smaller. For example, forward 2 and backward 2 becomes 1
                    // and 2, then 2 and 1.
                    if (m_backwardEntries.Count >= m_forwardEntries.Count)
                    {
                        int lastBackwardIndex = m_backwardEntries.Count - 1;
                        MoveEntryBetweenLists(lastBackwardIndex, ref m_backwardEntries, ref m_forwardEntries, false);
                    }
                }
                else if (m_backwardEntries.Remove(a_entry))
                {
                    // After a backward removal, the last forward entry moves to the end of
                    // backward when forward leads by two or more. For example, forward 2 and
                    // backward 1 becomes 2 and 0, then 1 and 1.
                    if (m_forwardEntries.Count >= m_backwardEntries.Count + 2)
                    {
                        int lastForwardIndex = m_forwardEntries.Count - 1;
                        MoveEntryBetweenLists(lastForwardIndex, ref m_forwardEntries, ref m_backwardEntries, false);
                    }
                }
                else Debug.LogError($"Tried removing entry for seed \"{a_entry.seed.seedName}\", but UI entry does not exist");

                UpdateAllSlotPositions();
            }
            else UpdateAllQuantities();
        }

        /// <summary>
        /// Searches forward entries before backward ones, each in list order; returns null when no
        /// weapon seed is present.
        /// </summary>
        public InventoryEntry FirstWeaponEntry()
        {
            for (int i = 0; i < m_forwardEntries.Count; ++i)
            {
                if (m_forwardEntries[i].seed.IsWeapon) return m_forwardEntries[i];
            }

            for (int i = 0; i < m_backwardEntries.Count; ++i)
            {
                if (m_backwardEntries[i].seed.IsWeapon) return m_backwardEntries[i];
            }

            return null;
        }


        private void PopulateSlot(ref InventoryEntry a_entry, ref List<InventoryEntry> a_seedEntries, ref Image[] a_seedSlots, ref TMP_Text[] a_slotQuantities)
        {
            a_seedEntries.Add(a_entry);
            // The new entry's one-based position picks its slot; entries past the last slot are
            // stored but not shown.
            int index = a_seedEntries.Count;
            if (index <= a_seedSlots.Length)
            {
                a_seedSlots[index - 1].sprite = a_entry.seed.seedBagSprite;
                a_slotQuantities[index - 1].text = a_entry.amount.ToString();
                a_seedSlots[index - 1].gameObject.SetActive(true);
            }

            displayRoot.SetActive(true);
        }

        private void UpdateAllSlotPositions()
        {
            bool hasForwardEntries = m_forwardEntries.Count > 0;
            // The display is hidden whenever no forward entry exists, since there is no selected
            // seed to show.
            displayRoot.SetActive(hasForwardEntries);
            if (!hasForwardEntries) return;

            forwardSeedSlots[0].sprite   = m_forwardEntries[0].seed.seedBagSprite;
            m_forwardQuantities[0].text = m_forwardEntries[0].amount.ToString();

            for (int i = 0; i < backwardSeedSlots.Length; ++i)
            {
                // Forward slot i + 1 needs at least i + 2 forward entries, and backward slot i
                // needs i + 1 backward entries; slots without an entry are hidden.
                bool displayForwardSlot = m_forwardEntries.Count >= i + 2;
                if (displayForwardSlot)
                {
                    forwardSeedSlots[i + 1].sprite = m_forwardEntries[i + 1].seed.seedBagSprite;
                    m_forwardQuantities[i + 1].text = m_forwardEntries[i + 1].amount.ToString();
                }
                forwardSeedSlots[i + 1].gameObject.SetActive(displayForwardSlot);

                bool displayBackwardSlot = m_backwardEntries.Count >= i + 1;
                if (displayBackwardSlot)
                {
                    backwardSeedSlots[i].sprite = m_backwardEntries[i].seed.seedBagSprite;
                    m_backwardQuantities[i].text = m_backwardEntries[i].amount.ToString();
                }
                backwardSeedSlots[i].gameObject.SetActive(displayBackwardSlot);
            }
        }

        private void UpdateAllQuantities()
        {
            // Nothing is shown while empty. Every visible label is rewritten because the caller
            // does not say which entry changed.
            if (m_forwardEntries.Count <= 0) return;

            m_forwardQuantities[0].text = m_forwardEntries[0].amount.ToString();
            for (int i = 0; i < m_backwardQuantities.Length; ++i)
            {
                if (m_forwardEntries.Count >= i + 2) m_forwardQuantities[i + 1].text = m_forwardEntries[i + 1].amount.ToString();
                if (m_backwardEntries.Count >= i + 1) m_backwardQuantities[i].text = m_backwardEntries[i].amount.ToString();
            }
        }

        private void MoveEntryBetweenLists(int a_entryIndex, ref List<InventoryEntry> a_from, ref List<InventoryEntry> a_to, bool a_insertAtBeginning)
        {
            InventoryEntry entry = a_from[a_entryIndex];
            a_from.RemoveAt(a_entryIndex);
            if (a_insertAtBeginning) a_to.Insert(0, entry);
            else                     a_to.Add(entry);
        }


        private void OnScrollForwardDigitalInput(InputAction.CallbackContext a_context)
        {
            if (Singleton<GameStateManager>.Instance.IsPaused) return;

            PerformScrollForward();
        }

        private void OnScrollBackwardDigitalInput(InputAction.CallbackContext a_context)
        {
            if (Singleton<GameStateManager>.Instance.IsPaused) return;

            PerformScrollBackward();
        }

        private void OnScrollAnalogInput(InputAction.CallbackContext a_context)
        {
            if (Singleton<GameStateManager>.Instance.IsPaused) return;

            Vector2 scrollInput = a_context.ReadValue<Vector2>();
            // Either axis past 0.5 counts, with positive checked first, so a diagonal with one
            // positive and one negative axis scrolls forward.
            if (scrollInput.x > 0.5f || scrollInput.y > 0.5f) PerformScrollForward();
            else if (scrollInput.x < -0.5f || scrollInput.y < -0.5f ) PerformScrollBackward();
        }

        private void PerformScrollForward()
        {
            // With one or no entries there is nothing to rotate.
            if (m_forwardEntries.Count + m_backwardEntries.Count <= 1) return;

            // With no backward entries, forward holds at least two here, so swapping its first two
            // changes the selection.
            if (m_backwardEntries.Count <= 0)
            {
                // Cycle with backward entries easily
                m_forwardEntries.Reverse(0, 2);
            }
            else
            {
                // The selected entry moves to the front of backward, and backward's last entry
                // wraps to the end of forward, keeping both counts. For example, forward A,B and
                // backward C becomes forward B,C and backward A, selecting B.
                MoveEntryBetweenLists(0, ref m_forwardEntries, ref m_backwardEntries, true);
                MoveEntryBetweenLists(m_backwardEntries.Count - 1, ref m_backwardEntries, ref m_forwardEntries, false);
            }

            UpdateAllSlotPositions();
        }

        private void PerformScrollBackward()
        {
            if (m_forwardEntries.Count + m_backwardEntries.Count <= 1) return;

            if (m_backwardEntries.Count <= 0)
            {
                // Cycle with backward entries easily
                m_forwardEntries.Reverse(0, 2);
            }
            else
            {
                // Mirrors scrolling forward: backward's first entry becomes selected, and
                // forward's last entry moves to the end of backward. For example, forward A,B and
                // backward C becomes forward C,A and backward B.
                MoveEntryBetweenLists(0, ref m_backwardEntries, ref m_forwardEntries, true);
                MoveEntryBetweenLists(m_forwardEntries.Count - 1, ref m_forwardEntries, ref m_backwardEntries, false);
            }

            UpdateAllSlotPositions();
        }
    }
}
