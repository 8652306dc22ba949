/*
 * Links the player's stats to four post-process effects on the outside profile held by
 * GameControllerSecond. Start gathers the player components and the profile, then initialises each
 * effect. UpdateEffects feeds thirst, hunger, health and oxygen into the effects, and on destroy
 * or quit every effect is set back to its base value. The effect objects are serialized fields, so
 * their ranges come from the inspector.
 */
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace UltimateSurvival
{
    public class PlayerEffectController : MonoBehaviour
    {
        private PlayerEventHandler player;

        [SerializeField]
        private GameObject currentCamera;

        public GameObject CurrentCamere
        {
            get
            {
                return currentCamera;
            }
        }

        private PostProcessVolume currentProfile;

        [Header("Params")]
        [SerializeField]
        private OxygenPostprocessEffect oxygenEffect;

        [SerializeField]
        private HydrationPostprocessEffect hydrationEffect;

        [SerializeField]
        private ColdPostprocessEffect coldEffect;

        [SerializeField]
        private HungerPostprocessEffect hungerEffect;

        private PlayerOxygenUsage oxygenUsage;

        private float currentOxygen;

        public OxygenPostprocessEffect OxygenEffect
        {
            get
            {
                return oxygenEffect;
            }
        }

        public HydrationPostprocessEffect HydrationEffect
        {
            get
            {
                return hydrationEffect;
            }
        }

        public ColdPostprocessEffect ColdEffect
        {
            get
            {
                return coldEffect;
            }
        }

        public HungerPostprocessEffect HungerEffect
        {
            get
            {
                return hungerEffect;
            }
        }

        void Start()
        {
            player = GetComponent<PlayerEventHandler>();
            // All four effects share this one volume, so it must be fetched before
            // InitializeEffects runs.
            currentProfile = MonoSingleton<GameControllerSecond>.Instance.profileOutside;
            oxygenUsage = GetComponent<PlayerOxygenUsage>();

            InitializeEffects();
        }

        void InitializeEffects()
        {
            oxygenEffect.Init(currentProfile);
            hydrationEffect.Init(currentProfile);
            coldEffect.Init(currentProfile);
            hungerEffect.Init(currentProfile);
        }

        void UpdateEffects()
        {
            hydrationEffect.ModifyEffect(player.Thirst.Get(), currentProfile);
            hungerEffect.ModifyEffect(player.Hunger.Get(), currentProfile);
            // The cold effect is driven by health rather than by a temperature stat.
            coldEffect.ModifyEffect(player.Health.Get(), currentProfile);

            // Oxygen changes the image only once the backpack reports it is initialised; until
            // then the grain keeps its current values.
            if(oxygenUsage != null && oxygenUsage.IsInitBackpack())
            {
                oxygenEffect.ModifyEffect(oxygenUsage.GetCurrentOxygenValue(), currentProfile);
            }
        }

        void SetEffectsBaseValue()
        {
            hydrationEffect.SetBaseEffectValue(currentProfile);
            hungerEffect.SetBaseEffectValue(currentProfile);
            coldEffect.SetBaseEffectValue(currentProfile);
            oxygenEffect.SetBaseEffectValue(currentProfile);
        }

        void OnDestroy()
        {
            // Restores base values so the shared volume does not keep the last stat-driven look.
            SetEffectsBaseValue();
        }

        void OnApplicationQuit()
        {
            SetEffectsBaseValue();
        }
    }
}
