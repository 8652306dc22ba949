using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// Moves the player with a CharacterController from the movement input: walking, running (while Run is active), crouching
    /// (a lower controller, slower), jumping and gravity. Pushes from outside (wind, storms) are added for one frame through
    /// addNewMoveOffset. Falling below LimitY puts the player back where it last stood. Velocity and IsGrounded are told to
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

            Vector3 input = Vector3.ClampMagnitude(Player.MovementInput.Get(), 1f);
            float multiplier = Player.Crouch.Active ? m_CrouchSpeedMultiplier : (Player.Run.Active ? m_RunSpeedMultiplier : 1f);
            Vector3 target = transform.TransformDirection(new Vector3(input.x * m_SidewaysSpeed, 0f, input.z * m_ForwardSpeed)) * multiplier;

            Vector3 horizontal = Vector3.Lerp(new Vector3(m_CurrentVelocity.x, 0f, m_CurrentVelocity.z), target, Mathf.Clamp01(m_Acceleration * dt));
            float vertical = m_CurrentVelocity.y;
            if (grounded)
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
            vertical -= m_Gravity * dt;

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
