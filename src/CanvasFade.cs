using UnityEngine;
using UnityEngine.UI; 
using UltimateSurvival;
using Evlemex.OccupyMars;
using GameSettings = Evlemex.OccupyMars.GameSettings;

public class CanvasFade : MonoBehaviour
{
    protected CanvasGroup _canvasGroup;
    /// <summary>
    /// Seconds between 0.1 alpha steps; at 0.1 a full fade takes ten steps, about 1 s.
    /// </summary>
    [SerializeField] protected float speed = 0.1f;

    [SerializeField] private bool ignoreHUDSettings = false;

    public bool IgnoresHUDSettings
    {
        get { return this.ignoreHUDSettings; }
    }
    
    public virtual void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>(); //Get the gameobjects canvas group. It's needed for fading mathods etc.
    }
    
    public virtual void stopFading()
    {
        // CancelInvoke stops every pending Invoke on this component, so both fade directions halt.
        CancelInvoke();
    }

    public virtual void ChangeFade(bool _on) {
        CancelInvoke();
        if (_on) {
            // With the HUD disabled, turning on hides at once, unless this panel ignores HUD
            // settings.
            if(GameSettings.Values.Interface.ENABLE_HUD || this.ignoreHUDSettings)
                FadeOn();
            else
                _canvasGroup.alpha = 0f;
        }
        else
            FadeOff();
    }

    [ContextMenu("ON")]
    public virtual void FadeOn()
    {
        _canvasGroup.alpha += 0.1f; //We increase the canvas groups alpha, making the ui element more and more visible with each call.
        if (_canvasGroup.alpha < 1) //If the element is not fully faded yet, it will call the same method again after speed seconds. Until the ui element has perfect opacity.
        {
            // Invoke looks the method up by name, so renaming FadeOn or FadeOff breaks the repeat.
            Invoke("FadeOn", speed);
        }
    }

    [ContextMenu("OFF")]
    public virtual void FadeOff()
    {
        _canvasGroup.alpha -= 0.1f; //If the canvas alpha is canged to 0, the ui will be invisible.
        if (_canvasGroup.alpha > 0)
        {
            Invoke("FadeOff", speed);
        }
    }
}
