using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// Turns the player with the look input: yaw on the player's body, pitch on this (camera) transform, smoothed, clamped to
    /// the vertical look limits. While sitting, yaw and pitch stay within the sitting limits around the pose the player sat
    /// down in; locked stops the look; SensitivityScale slows or blocks it.
    /// </summary>
    public class MouseLook : PlayerBehaviour
    {
        public static MouseLook Instance { get; private set; }

        [SerializeField] private Transform m_LookRoot;
        [SerializeField] private Transform m_PlayerRoot;
        [SerializeField] private float m_Sensitivity = 2f;
        [SerializeField] private float m_SmoothSteps = 10f;
        /// <summary>Lowest and highest pitch (degrees, down is positive).</summary>
        [SerializeField] private Vector2 m_DefaultLookLimits = new Vector2(-80f, 80f);
        [SerializeField] private float m_StandingHeight = 1.7f;
        [SerializeField] private float m_CrouchHeight = 1f;

        /// <summary>Current pitch (x) and yaw (y).</summary>
        public Vector2 m_LookAngles;
        /// <summary>Look input of this frame after smoothing.</summary>
        public Vector2 m_CurrentMouseLook;
        public float m_CurrentRollAngle;

        public bool locked;
        /// <summary>Limits the yaw too (sitting, driving).</summary>
        public bool limitX;
        public bool isSitting;
        public Transform TransformToKeep;
        public float SensitivityScale { get; set; } = 1f;

        private Vector2 m_SittingLimitsX;
        private Vector2 m_SittingLimitsY = new Vector2(-80f, 80f);
        private Vector2 m_SitStartAngles;
        private Vector2 m_SmoothMove;
        private bool m_WasSitting;

        public Transform LookRoot => m_LookRoot != null ? m_LookRoot : transform;
        public Vector2 DefaultLookLimits => m_DefaultLookLimits;
        public bool IsTPP { get; private set; }

        private void Awake()
        {
            Instance = this;
            if (m_PlayerRoot == null && Player != null)
                m_PlayerRoot = Player.transform;
            m_LookAngles = new Vector2(LookRoot.localEulerAngles.x, m_PlayerRoot != null ? m_PlayerRoot.eulerAngles.y : 0f);
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        /// <summary>While sitting: yaw within <paramref name="horizontal"/> and pitch within <paramref name="vertical"/> of the sitting pose.</summary>
        public void SetSittingAngleLimits(Vector2 horizontal, Vector2 vertical)
        {
            m_SittingLimitsX = horizontal;
            m_SittingLimitsY = vertical;
        }

        /// <summary>Moves the camera to the crouching or the standing height.</summary>
        public void SetHeight(bool crouch)
        {
            var position = LookRoot.localPosition;
            position.y = crouch ? m_CrouchHeight : m_StandingHeight;
            LookRoot.localPosition = position;
        }

        public void CameraChange(CameraTypeToggler.CameraType type)
        {
            IsTPP = type == CameraTypeToggler.CameraType.TPP;
        }

        /// <summary>The smoothed look movement of the last frame.</summary>
        public Vector2 GetSmoothMove()
        {
            return m_SmoothMove;
        }

        /// <summary>How far the look moves toward the target each frame.</summary>
        public float GetLerpFactor()
        {
            return Mathf.Clamp01(Time.deltaTime * m_SmoothSteps);
        }

        private void LateUpdate()
        {
            if (Player == null)
                return;
            if (isSitting && !m_WasSitting)
                m_SitStartAngles = m_LookAngles;
            m_WasSitting = isSitting;

            if (locked)
            {
                m_SmoothMove = Vector2.zero;
                return;
            }

            Vector2 input = Player.ViewLocked.Get() ? Vector2.zero : Player.LookInput.Get() * m_Sensitivity * SensitivityScale;
            m_CurrentMouseLook = Vector2.Lerp(m_CurrentMouseLook, input, GetLerpFactor());
            m_SmoothMove = m_CurrentMouseLook;

            m_LookAngles.y += m_CurrentMouseLook.x;
            m_LookAngles.x -= m_CurrentMouseLook.y;

            if (isSitting)
            {
                m_LookAngles.y = Mathf.Clamp(m_LookAngles.y, m_SitStartAngles.y + m_SittingLimitsX.x, m_SitStartAngles.y + m_SittingLimitsX.y);
                m_LookAngles.x = Mathf.Clamp(m_LookAngles.x, -m_SittingLimitsY.x, m_SittingLimitsY.y - 90f);
            }
            else if (limitX)
                m_LookAngles.y = Mathf.Clamp(m_LookAngles.y, m_SitStartAngles.y - 90f, m_SitStartAngles.y + 90f);
            m_LookAngles.x = Mathf.Clamp(m_LookAngles.x, m_DefaultLookLimits.x, m_DefaultLookLimits.y);

            LookRoot.localRotation = Quaternion.Euler(m_LookAngles.x, 0f, m_CurrentRollAngle);
            if (m_PlayerRoot != null)
                m_PlayerRoot.rotation = Quaternion.Euler(0f, m_LookAngles.y, 0f);
            if (TransformToKeep != null)
                TransformToKeep.rotation = LookRoot.rotation;
        }
    }
}
