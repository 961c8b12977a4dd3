/*
 * Sets the alpha of the sprite, particle, trail and line renderers on this object from the global
 * attack transparency setting, and keeps their RGB values. The components are looked up once in
 * Awake. The alpha is applied again each time the object is enabled, and on every frame while the
 * game is paused, so a change made while paused shows at once.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class AttackTransparencyUpdater : MonoBehaviour
    {
        private SpriteRenderer m_spriteRenderer;
        private ParticleSystem m_particles;
        private TrailRenderer m_trail;
        private LineRenderer m_line;


        private void Awake()
        {
            m_spriteRenderer = GetComponent<SpriteRenderer>();
            m_particles = GetComponent<ParticleSystem>();
            m_trail = GetComponent<TrailRenderer>();
            m_line = GetComponent<LineRenderer>();
        }

        private void Update()
        {
            // Only while paused; during play, the alpha set in OnEnable stays in place.
            if (GameStateManager.Instance.IsPaused)
            {
                SetHitboxAlphaColor();
            }
        }

        private void OnEnable()
        {
            SetHitboxAlphaColor();
        }

        private void SetHitboxAlphaColor()
        {
            // A transparency of 0.25 gives an alpha of 0.75; a transparency of 0 leaves the
            // renderers fully opaque.
            float alpha = 1 - GlobalSettingsData.Instance.SettingsData.attackTransparency;
            // Each renderer type is optional. A component missing from the object stays null and
            // is skipped.
            if (m_spriteRenderer)
            {
                Color finalColor = m_spriteRenderer.color;
                finalColor.a = alpha;
                m_spriteRenderer.color = finalColor;
            }

            if (m_particles)
            {
                // Only the particle start colour changes, so particles already emitted keep their
                // old alpha.
                Color finalColor = m_particles.startColor;
                finalColor.a = alpha;
                m_particles.startColor = finalColor;
            }

            if (m_trail)
            {
                // Trails and lines get the same alpha at both ends, so the alpha is constant along
                // their length.
                Color finalColor = m_trail.startColor;
                finalColor.a = alpha;
                m_trail.startColor = finalColor;

                finalColor = m_trail.endColor;
                finalColor.a = alpha;
                m_trail.endColor = finalColor;
            }

            if (m_line)
            {
                Color finalColor = m_line.startColor;
                finalColor.a = alpha;
                m_line.startColor = finalColor;

                finalColor = m_line.endColor;
                finalColor.a = alpha;
                m_line.endColor = finalColor;
            }
        }
    }
}
