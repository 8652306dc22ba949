/*
 * Each LateUpdate reads the player's horizontal speed on the ground. When it is too low, this
 * transform eases back to rest; otherwise a phase advances and the transform is offset along a bob
 * curve. Awake records the rest position, and OnDisable puts the transform back there.
 */
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>Bobs the first-person objects (this transform) while the player walks on the ground; more when running.</summary>
    public class FPMotion : PlayerBehaviour
    {
        [SerializeField] private float m_BobAmount = 0.02f;
        [SerializeField] private float m_BobSpeed = 8f;
        [SerializeField] private float m_RunMultiplier = 1.5f;

        private Vector3 m_RestPosition;
        private float m_Phase;

        private void Awake()
        {
            // Offsets are always taken from this recorded local position, so they never build up.
            m_RestPosition = transform.localPosition;
        }

        private void OnDisable()
        {
            transform.localPosition = m_RestPosition;
        }

        private void LateUpdate()
        {
            if (Player == null)
                return;
            Vector3 velocity = Player.Velocity.Get();
            // Only horizontal movement counts; while airborne the speed is treated as zero.
            velocity.y = 0f;
            float speed = Player.IsGrounded.Get() ? velocity.magnitude : 0f;
            if (speed < 0.1f)
            {
                transform.localPosition = Vector3.Lerp(transform.localPosition, m_RestPosition, Time.deltaTime * m_BobSpeed);
                return;
            }
            float multiplier = Player.Run.Active ? m_RunMultiplier : 1f;
            m_Phase += Time.deltaTime * m_BobSpeed * multiplier;
            float amount = m_BobAmount * multiplier;
            // The sideways offset uses cos and the upward offset uses abs(sin). With bob 0.02 and
            // running 1.5, the amount is 0.03, so at phase π/2 the offset is (0, 0.03, 0), and y
            // never drops below rest.
            transform.localPosition = m_RestPosition + new Vector3(Mathf.Cos(m_Phase) * amount, Mathf.Abs(Mathf.Sin(m_Phase)) * amount, 0f);
        }
    }
}
