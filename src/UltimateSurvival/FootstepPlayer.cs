/*
 * Start gets an audio source and listens for grounded changes. Update adds up horizontal distance
 * while grounded and plays a step each time it passes the current stride length. PlayFootstep
 * casts down to find the surface under the player and lets that surface's data play a footstep
 * sound.
 */
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// Plays the surface's footstep sound every stride while the player walks on the ground (strides are shorter when
    /// running, steps quieter when crouching), and a step on landing.
    /// </summary>
    public class FootstepPlayer : PlayerBehaviour
    {
        [SerializeField] private ItemSelectionMethod m_FootstepSelectionMethod = ItemSelectionMethod.RandomlyButExcludeLast;
        [SerializeField] private LayerMask m_Mask = Physics.DefaultRaycastLayers;
        [SerializeField] private float m_WalkStepLength = 1.6f;
        [SerializeField] private float m_RunStepLength = 2.4f;
        [SerializeField] private float m_WalkVolume = 0.5f;
        [SerializeField] private float m_RunVolume = 1f;
        [SerializeField] private float m_CrouchVolume = 0.2f;

        private AudioSource m_AudioSource;
        private float m_AccumulatedDistance;

        private void Start()
        {
            // A source from GameController.Audio is preferred when it exists; otherwise this
            // object's own AudioSource is used.
            if (GameController.Audio != null)
                m_AudioSource = GameController.Audio.CreateAudioSource(transform.name + " footstep", transform, new Vector3(0f, 0.03f, 0f), false, 1f, 3f);
            else
                m_AudioSource = GetComponent<AudioSource>();
            Player.IsGrounded.AddChangeListener(On_GroundedChanged);
        }

        private void OnDestroy()
        {
            if (Player != null)
                Player.IsGrounded.RemoveChangeListener(On_GroundedChanged);
        }

        private void On_GroundedChanged()
        {
            // Runs on every grounded change, but only becoming grounded (a landing) plays a step,
            // at the run volume, and not while this component is disabled.
            if (enabled && Player.IsGrounded.Get())
                PlayFootstep(m_RunVolume);
        }

        private void Update()
        {
            if (!Player.IsGrounded.Get())
                return;
            Vector3 velocity = Player.Velocity.Get();
            velocity.y = 0f;
            float speed = velocity.magnitude;
            if (speed < 0.1f)
                return;

            // For example, walking at 4 m/s adds 4 per second, so a 1.6 stride plays a step every
            // 0.4 s.
            m_AccumulatedDistance += speed * Time.deltaTime;
            float stepLength = Player.Run.Active ? m_RunStepLength : m_WalkStepLength;
            if (m_AccumulatedDistance < stepLength)
                return;
            // The overshoot is dropped, not carried into the next stride.
            m_AccumulatedDistance = 0f;
            // Crouching takes priority over running when the volume is chosen.
            float volume = Player.Crouch.Active ? m_CrouchVolume : (Player.Run.Active ? m_RunVolume : m_WalkVolume);
            PlayFootstep(volume);
        }

        private void PlayFootstep(float volume)
        {
            if (m_AudioSource == null || GameController.SurfaceDatabase == null)
                return;
            // The ray starts 0.1 above this transform and reaches 1 down, so a step with no
            // surface in that range plays nothing.
            var surface = GameController.SurfaceDatabase.GetSurfaceData(new Ray(transform.position + Vector3.up * 0.1f, Vector3.down), 1f, m_Mask);
            if (surface != null)
                surface.PlaySound(m_FootstepSelectionMethod, SoundType.Footstep, volume, m_AudioSource);
        }
    }
}
