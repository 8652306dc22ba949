/*
 * Derives a target pulse for the helmet display from the player's health, stamina and oxygen, plus
 * a stress value. Lower vitals give a higher pulse. It does nothing until the backpack is
 * initialised.
 */
using UnityEngine;
using UltimateSurvival;

public class StressController : MonoBehaviour
{

    public float _StressValue {
        get => _stressValue;
        set => _stressValue = value;
    }
    
    const float MAX_HEALTH = 100f;
    const float MAX_STAMINA = 100f;

    [SerializeField] float minPulse = 60;
    [SerializeField] float _stressValue;
        
    [SerializeField] float _healthModifier = 4f;
    [SerializeField] float _staminaModifier = 4f;
    [SerializeField] float _oxygenModifier = 2.5f;
    
    [SerializeField] float maxPulse = 150;
    [SerializeField] float _healthToSet;
    [SerializeField] float _staminaToSet;

    KeepNeerAngel _pulse;
    PlayerEventHandler _player;
    
    void Start()
    {
        _player = GetComponent<PlayerEventHandler>();
        // Stress starts at 100, which biases the ratio toward a calm pulse.
        _stressValue = MAX_HEALTH;
        _pulse = UltimateSurvivalMod.GameControllerSecond.helmetGUI.pulse;
    }

    public void GenerateStressfullPulse( int pulse) {
        if (MonoSingleton<PlayerOxygenUsage>.Instance.IsInitBackpack()) {
            float health = _player.Health.Get();
            float stamina = _player.Stamina.Get();

            // Values above 50 count as full, so only low health or stamina raises the pulse.
            health = health > 50f ? MAX_HEALTH : health;
            stamina = stamina > 50f ? MAX_STAMINA : stamina;

            float oxygen = Mathf.Clamp(MonoSingleton<PlayerOxygenUsage>.Instance.GetCurrentOxygenValue(), 0f, 266f);

            // Weighted sum over 266. With full health, full stamina and 266 oxygen, this is
            // 25+25+106.4+100=256.4, giving a ratio of about 0.96.
            float ratio = Mathf.Clamp01((health / _healthModifier + stamina / _staminaModifier + oxygen / _oxygenModifier +
                _stressValue) / 266f);

            // Subtracts the squared deficit divided by the modifier. At stamina 20 the deficit is
            // 0.8, so 0.64/4=0.16 comes off.
            ratio = Mathf.Clamp01(ratio - FindPercentageValue(stamina, MAX_STAMINA) * FindPercentageValue(stamina, MAX_STAMINA) / _staminaModifier);
            ratio = Mathf.Clamp01(ratio - FindPercentageValue(health, MAX_HEALTH) * FindPercentageValue(health, MAX_HEALTH) / _healthModifier);

            float pulseRatio = 1f - ratio;

            // An inverted ratio near 0 eases the pulse toward minPulse, and a ratio near 1 eases
            // it toward maxPulse.
            _pulse.KeepNear = (int) Mathfx.Sinerp(minPulse, maxPulse, pulseRatio);
            pulse = _pulse.KeepNear;
        }
    }

    float FindPercentageValue(float modifiedValue, float maxValue) {
        // Returns the missing fraction: 20 out of 100 gives 0.8.
        return (maxValue - modifiedValue) / maxValue;
    }

}
