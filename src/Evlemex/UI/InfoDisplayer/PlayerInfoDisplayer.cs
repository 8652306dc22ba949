/*
 * Shows the local player's nickname, health bar, altitude and a crouch or stand sprite. The first
 * InitPanel call loads the profile name and subscribes Refresh to health changes and the crouch
 * handlers to crouch start and stop; later calls only refresh. OnDestroy removes those listeners.
 */
using PlayerProfile;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Evlemex.UI.InfoDisplayer
{
    public class PlayerInfoDisplayer : BaseInfoDisplayer
    {
        [SerializeField] private TextMeshProUGUI nickText;
        [SerializeField] private Image HPSlider;
        [SerializeField] private Animator spritesAnimator;
        [SerializeField] private TextMeshProUGUI altitudeValue;
        [SerializeField] private TextMeshProUGUI suit;
        private PlayerEventHandler player;
        private GenericVitals vitals;
        private bool IsInitialised;

        public override void InitPanel(GenericVitals stats)
        {
            base.InitPanel(stats);
            if (!IsInitialised)
            {
                IsInitialised = true;
                // If loading the profile throws, the error is swallowed and the nick text is left
                // as it was.
                try
                {
                    var playerDataProfile = PlayerProfileDataLoader.GetPlayerProfileData();
                    nickText.text = playerDataProfile.profileName;
                }
                catch
                {
                }
                
                // Only the first call's vitals are kept, so the maximum health always comes from
                // them.
                vitals = stats;
                player = GameController.LocalPlayer;
                player.Health.AddChangeListener(Refresh);
                player.Crouch.AddStartListener(CrouchStart);
                player.Crouch.AddStopListener(CrouchEnd);
                suit.text = Language.Get(KeyTranslation.Suit);
            }

            Refresh();
        }

        private void Refresh()
        {
            // Example: health 50 with m_MaxHealth 100 gives a fill of 0.5. Altitude is the world y
            // position shown with two decimals.
            HPSlider.fillAmount = player.Health.Get() / vitals.m_MaxHealth;
            altitudeValue.text = player.transform.position.y.ToString("F2");
            // A clip plays only when the animator's Crouch bool disagrees with the player's real
            // crouch state; when the two agree, nothing is played.
            if (!spritesAnimator.GetBool("Crouch") && player.Crouch.Active)
            {
                spritesAnimator.Play("Crouch");
            }
            else if (spritesAnimator.GetBool("Crouch") && !player.Crouch.Active)
            {
                spritesAnimator.Play("Stand");
            }
        }

        private void CrouchStart()
        {
            spritesAnimator.SetBool("Crouch", true);
        }
        private void CrouchEnd()
        {
            spritesAnimator.SetBool("Crouch", false);
        }

        private void OnDestroy()
        {
            if (player != null)
            {
                player.Health.RemoveChangeListener(Refresh);
                player.Crouch.RemoveStartListener(CrouchStart);
                player.Crouch.RemoveStopListener(CrouchEnd);
            }
        }
    }
}
