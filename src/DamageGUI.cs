using UltimateSurvival;
using UnityEngine;

/// <summary>
/// The helmet's damage view: the player effect overlay (cracks, fog, frost, air leak) and whether
/// the helmet visor is cracked. A cracked helmet leaks air (the overlay's air escape, which the
/// oxygen usage reads); repairing it stops the leak. Damage to the player flashes the overlay.
/// </summary>
public class DamageGUI : MonoBehaviour
{
    public CanvasFadePlayerEffect canvasFadePlayerEffect;

    /// <summary>True while the helmet visor is cracked.</summary>
    public bool helmetCracksActive;

    [Tooltip("Air escape shown while the helmet is cracked (0..1).")]
    [SerializeField] private float crackedAirEscape = 1f;

    [Tooltip("Red flash shown when the player is hurt; fades out by itself.")]
    [SerializeField] private CanvasGroup damageFlash;

    [Tooltip("Damage that shows the flash at full strength.")]
    [SerializeField] private float fullFlashDamage = 25f;

    [Tooltip("Flash alpha lost per second.")]
    [SerializeField] private float flashFadeSpeed = 1.5f;

    private PlayerEventHandler player;

    private void Start()
    {
        player = GameController.LocalPlayer;
        if (player != null)
        {
            player.ChangeHealth.AddListener(OnSuccess_ChangeHealth);
        }
    }

    private void OnDestroy()
    {
        if (player != null)
        {
            player.ChangeHealth.RemoveListener(OnSuccess_ChangeHealth);
        }
    }

    /// <summary>
    /// Cracks the visor: the cracks show and air starts to leak. A helmet already cracked is left
    /// as it is unless force is set (a story event re-applies the look).
    /// </summary>
    public void crashHelmet(bool force)
    {
        if (helmetCracksActive && !force)
            return;

        helmetCracksActive = true;
        if (canvasFadePlayerEffect != null)
        {
            if (canvasFadePlayerEffect.cracks != null)
                canvasFadePlayerEffect.cracks.SetActive(true);
            canvasFadePlayerEffect.onChangedPressure(crackedAirEscape);
        }
    }

    /// <summary>A whole helmet again: no cracks, no leak.</summary>
    public void repairHelmet()
    {
        helmetCracksActive = false;
        if (canvasFadePlayerEffect != null)
        {
            if (canvasFadePlayerEffect.cracks != null)
                canvasFadePlayerEffect.cracks.SetActive(false);
            canvasFadePlayerEffect.onChangedPressure(0f);
        }
    }

    /// <summary>
    /// Health changed: damage flashes the screen, stronger for bigger hits (full at
    /// fullFlashDamage, at least a third). Healing and silent changes show nothing.
    /// </summary>
    public void OnSuccess_ChangeHealth(HealthEventData data, EntityEventHandler.DamageType damageType, bool silent)
    {
        if (damageFlash == null || data == null || silent || data.Delta >= 0f)
            return;

        float strength = Mathf.Clamp(-data.Delta / fullFlashDamage, 0.33f, 1f);
        damageFlash.alpha = Mathf.Max(damageFlash.alpha, strength);
    }

    private void Update()
    {
        if (damageFlash != null && damageFlash.alpha > 0f)
        {
            damageFlash.alpha = Mathf.Max(0f, damageFlash.alpha - flashFadeSpeed * Time.deltaTime);
        }
    }
}
