/*
 * Keeps this object selected in the event system. It selects itself one frame after being enabled.
 * Whenever no active object is selected, it waits 0.1 s of real time, checks again and then
 * selects itself. A button that is not interactable is never selected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Elvinor.FrogeSurvivors
{
    public class SelectOnEnable : MonoBehaviour
    {
        private void OnEnable()
        {
            StartCoroutine(MakeSelectedRoutine());
        }

        private void Update()
        {
            if (!IsAnythingSelected())
            {
                // A new check starts on each frame in which nothing is selected.
                StartCoroutine(MakeSelectedIfNothingElseIsRoutine());
            }
        }

        private bool IsAnythingSelected()
        {
            // A selected object that is inactive in the hierarchy counts as no selection.
            return EventSystem.current.currentSelectedGameObject && EventSystem.current.currentSelectedGameObject.activeInHierarchy;
        }

        private IEnumerator MakeSelectedRoutine()
        {
            yield return null;
            MakeSelected();
        }

        private IEnumerator MakeSelectedIfNothingElseIsRoutine()
        {
            yield return new WaitForSecondsRealtime(0.1f);

            if (!IsAnythingSelected())
            {
                StartCoroutine(MakeSelectedRoutine());
            }
        }
        
        private void MakeSelected()
        {
            if (TryGetComponent(out Button button))
            {
                if (!button.IsInteractable())
                    return;
            }

            EventSystem.current.SetSelectedGameObject(this.gameObject);
        }
    }
}
