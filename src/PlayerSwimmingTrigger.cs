/*
 * Swaps the player's sprite material between a swimming material and the default material captured
 * at Start, and toggles the shadow sprite, when the player's body collider enters or exits this
 * trigger. Enter and exit each reuse one fixed SwimTriggerData built in Start, holding a material,
 * a shadow flag and an event. ResolveTrigger filters the collider by layer and tag and skips
 * shaders that already match, then fires the event and passes the data on. If the sprite shows
 * some third shader, the change is stored and one coroutine applies the latest stored change once
 * the default or swimming shader returns. DisableWaterShader forces the exit state without firing
 * onTriggerExited and ignores later triggers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// Triggers on water tiles and swaps the player's material and shadow visibility
    /// </summary>
    public class PlayerSwimmingTrigger : MonoBehaviour
    {
        [SerializeField]
        Material swimmingMat;
        Material m_defaultMat;

        SwimTriggerData m_startSwimData;
        SwimTriggerData m_endSwimData;
        SwimTriggerData m_storedTriggerSwimData;
        SpriteRenderer m_playerSprite;
        SpriteRenderer m_playerShadowSprite;
        Coroutine m_delayedTriggerRoutine;

        public UnityEvent onTriggered = new UnityEvent();
        public UnityEvent onTriggerExited = new UnityEvent();
        private bool m_enabled = true;

        private void Start()
        {
            m_playerSprite = Singleton<PlayerComponents>.Instance.PlayerSprite;
            m_playerShadowSprite = Singleton<PlayerComponents>.Instance.PlayerShadowSprite;
            // The sprite's material at Start becomes the baseline that exit restores and that the
            // checks below use to spot other shaders.
            m_defaultMat = m_playerSprite.sharedMaterial;

            m_startSwimData = new SwimTriggerData(swimmingMat, false, onTriggered);
            // Exit re-enables the shadow and entering hides it, so the shadow is shown only out of
            // water.
            m_endSwimData = new SwimTriggerData(m_defaultMat, true, onTriggerExited);
        }

        private void OnTriggerEnter2D(Collider2D a_collision)
        {
            ResolveTrigger(a_collision, m_startSwimData);
        }

        private void OnTriggerExit2D(Collider2D a_collision)
        {
            ResolveTrigger(a_collision, m_endSwimData);
        }

        public void DisableWaterShader()
        {
            ProcessTriggerDataChange(m_endSwimData);
            m_enabled = false;
        }

        private void ResolveTrigger(Collider2D a_collision, SwimTriggerData a_triggerData)
        {
            if(!m_enabled) {
                return;
            }

            PlayerComponents playerComponents = Singleton<PlayerComponents>.Instance;
            Shader currentShader = m_playerSprite.sharedMaterial.shader;

            //Wrong trigger or current shader is already the new shader
            if(a_collision.gameObject.layer != playerComponents.PlayerLayer || !a_collision.CompareTag(playerComponents.BodyTag) || currentShader == a_triggerData.newMat.shader) {
                return;
            }

            // The event fires here even when the material change itself is then deferred.
            a_triggerData.callback?.Invoke();
            ProcessTriggerDataChange(a_triggerData);            
        }

        private void ProcessTriggerDataChange(SwimTriggerData a_triggerData)
        {
            Shader currentShader = m_playerSprite.sharedMaterial.shader;

            //Delay shader shift when the player appearance animations are playing
            if(currentShader != m_defaultMat.shader && currentShader != swimmingMat.shader) {
                // Only the latest request is kept. An enter followed by an exit during the
                // animation leaves just the exit data to apply.
                m_storedTriggerSwimData = a_triggerData;
                //No delayed trigger is active
                if(m_delayedTriggerRoutine == null) {
                    // At most one waiting routine runs; later requests only overwrite the stored
                    // data it will read.
                    m_delayedTriggerRoutine = StartCoroutine(DelayedTriggerResolutionRoutine());
                }
                return;
            }

            OnConfirmedTrigger(a_triggerData);
        }

        private void OnConfirmedTrigger(SwimTriggerData a_triggerData)
        {            
            // Assigned as the shared material, which the comparisons above read, so no copy is made.
            m_playerSprite.sharedMaterial = a_triggerData.newMat;
            m_playerShadowSprite.enabled = a_triggerData.enableShadow;
        }

        IEnumerator DelayedTriggerResolutionRoutine()
        {
            yield return new WaitUntil(() => m_playerSprite.sharedMaterial.shader == m_defaultMat.shader ||
                m_playerSprite.sharedMaterial.shader == swimmingMat.shader);

            OnConfirmedTrigger(m_storedTriggerSwimData);            
            // Clearing the handle lets a later deferred request start a new routine.
            m_delayedTriggerRoutine = null;
        }
    }
}
