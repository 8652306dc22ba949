using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// Moves the player with a CharacterController from the movement input: walking, running (while Run is active), crouching
    /// (a lower controller, slower), jumping and gravity. Pushes from outside (wind, storms) are added for one frame through
    /// addNewMoveOffset. In jetpack flight (Fly) the input's y lifts the player and burns the jetpack's fuel. Falling below LimitY puts the player back where it last stood. Velocity and IsGrounded are told to
    /// the player's event hub every frame.
    /// </summary>
    public class CCDrivenController : PlayerBehaviour
    {
        public CharacterController m_Controller;

        [Header("Speeds")]
        public float m_ForwardSpeed = 4f;
        public float m_SidewaysSpeed = 3.5f;
        [SerializeField] private float m_RunSpeedMultiplier = 1.8f;
        [SerializeField] private float m_CrouchSpeedMultiplier = 0.5f;
        [SerializeField] private float m_Acceleration = 8f;

        [Header("Jump and gravity")]
        [SerializeField] private float m_JumpHeight = 1f;
        public float m_Gravity = 9.81f;

        [Header("Jetpack")]
        [SerializeField] private float m_FlySpeed = 7.2f;

        [Header("Crouch")]
        [SerializeField] private float m_CrouchHeight = 1f;

        /// <summary>Lowest height the player may fall to.</summary>
        public float LimitY = -100f;

        public Vector3 m_CurrentVelocity;

        private Vector3 m_MoveOffset;
        private float m_StandingHeight;
        private Vector3 m_LastGroundedPosition;
        private bool m_Jumping;

        private void Awake()
        {
            if (m_Controller == null)
                m_Controller = GetComponent<CharacterController>();
            m_StandingHeight = m_Controller != null ? m_Controller.height : 2f;
            m_LastGroundedPosition = transform.position;
        }

        private void Start()
        {
            Player.Jump.AddStartTryer(() => Player.IsGrounded.Get() && !Player.Crouch.Active);
            Player.Run.AddStartTryer(() => !Player.Crouch.Active && Player.Stamina.Get() > 0f);
            Player.Crouch.AddStartListener(() => SetHeight(m_CrouchHeight));
            Player.Crouch.AddStopListener(() => SetHeight(m_StandingHeight));
            Player.Fly.AddStartTryer(() => Jetpack.Instance != null && Jetpack.Instance.use && Jetpack.Instance.oxygen > 0f && Jetpack.Instance.methane > 0f);
        }

        /// <summary>Pushes the player by the offset in the next move.</summary>
        public void addNewMoveOffset(Vector3 offset)
        {
            m_MoveOffset += offset;
        }

        public void forceStopCrouch()
        {
            Player.Crouch.ForceStop();
        }

        private void SetHeight(float height)
        {
            if (m_Controller == null)
                return;
            m_Controller.height = height;
            m_Controller.center = new Vector3(0f, height / 2f, 0f);
            if (MouseLook.Instance != null)
                MouseLook.Instance.SetHeight(height < m_StandingHeight);
        }

        private void Update()
        {
            if (m_Controller == null || Player == null)
                return;
            float dt = Time.deltaTime;
            bool grounded = m_Controller.isGrounded;

            Vector3 move = Player.MovementInput.Get();
            Vector3 input = Vector3.ClampMagnitude(new Vector3(move.x, 0f, move.z), 1f);
            // In flight the input's y is the jetpack's thrust: it lifts and burns; out of fuel or landed, the flight ends.
            if (Player.Fly.Active && (Jetpack.Instance.oxygen <= 0f || Jetpack.Instance.methane <= 0f || (grounded && move.y <= 0f)))
                Player.Fly.ForceStop();
            bool lifting = Player.Fly.Active && move.y > 0f;
            if (Jetpack.Instance != null && Jetpack.Instance.use)
            {
                if (lifting) Jetpack.Instance.playJetParticle();
                else Jetpack.Instance.stopJetParticle();
            }
            float multiplier = Player.Crouch.Active ? m_CrouchSpeedMultiplier : (Player.Run.Active ? m_RunSpeedMultiplier : 1f);
            Vector3 target = transform.TransformDirection(new Vector3(input.x * m_SidewaysSpeed, 0f, input.z * m_ForwardSpeed)) * multiplier;

            Vector3 horizontal = Vector3.Lerp(new Vector3(m_CurrentVelocity.x, 0f, m_CurrentVelocity.z), target, Mathf.Clamp01(m_Acceleration * dt));
            float vertical = m_CurrentVelocity.y;
            if (lifting)
                vertical += 3f * m_Gravity * dt;   // gravity taken below: the thrust climbs at 2 g up to m_FlySpeed
            else if (grounded)
            {
                vertical = -0.5f;
                if (m_Jumping)
                {
                    // Landed.
                    m_Jumping = false;
                    Player.Jump.ForceStop();
                }
                else if (Player.Jump.Active)
                {
                    m_Jumping = true;
                    vertical = Mathf.Sqrt(2f * m_JumpHeight * m_Gravity);
                }
            }
            vertical = Mathf.Min(vertical - m_Gravity * dt, lifting ? m_FlySpeed : float.MaxValue);

            m_CurrentVelocity = new Vector3(horizontal.x, vertical, horizontal.z);
            m_Controller.Move(m_CurrentVelocity * dt + m_MoveOffset * dt);
            m_MoveOffset = Vector3.zero;

            if (m_Controller.isGrounded)
                m_LastGroundedPosition = transform.position;
            if (transform.position.y < LimitY)
            {
                transform.position = m_LastGroundedPosition;
                m_CurrentVelocity = Vector3.zero;
            }

            if (Player.Run.Active && input.sqrMagnitude < 0.01f)
                Player.Run.ForceStop();
            Player.IsGrounded.Set(m_Controller.isGrounded);
            Player.Velocity.Set(m_CurrentVelocity);
        }
    }
}
