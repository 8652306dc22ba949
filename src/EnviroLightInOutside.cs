/*
 * Fades UniStorm's RewriteLerp between 0 and 1 when the player goes in or out, acting on either
 * the game's UniStorm or a serialized main-menu one depending on isMenu. StartInEffect marks that
 * system as inside at once, and Update then runs InEffect each frame until the fade completes.
 * StartOutEffect fades back, and only StopOutEffect clears the system's inside flag. With instant
 * set, each direction jumps straight to its end value.
 */
using UnityEngine;
using UltimateSurvivalMod;

public class EnviroLightInOutside : MonoBehaviour
{
    [SerializeField] private UniStorm.UniStormSystem unistormMainMenu;

    /// <summary>
    /// The fade takes 1 / speed seconds: the default 0.25 gives 4 seconds.
    /// </summary>
    public float speed = 0.25f;
    bool inside, outside;
    public bool isMenu, instant;
    /// <summary>
    /// False until the first frame of a fade has recorded startTime; both the in and out fades
    /// share it.
    /// </summary>
    bool calc;

    public float LerpTime;
    public float timeNow;
    public float startTime;

    private void Update()
    {
        if (inside)
        {
            InEffect();
        }
        if (outside)
        {
            OutEffect();
        }
    }

    [ContextMenu("StartInEffect")]
    public void StartInEffect()
    {
        inside = true;
        if (!isMenu)
        {
            UltimateSurvivalMod.GameControllerSecond.unistorm.inside = true;
        }
        else
        {
            unistormMainMenu.inside = true;
        }
        if (instant)
        {
            InstantIn();
        }
    }
    void InstantIn()
    {
        if (!isMenu)
        {
            UltimateSurvivalMod.GameControllerSecond.unistorm.RewriteLerp = 1f;
        }
        else
        {
            unistormMainMenu.RewriteLerp = 1;
        }
        StopInEffect();
    }

    public void StopInEffect()
    {
        // Leaves LerpTime at the fade-in end value.
        inside = false; calc = false; LerpTime = 1;
    }

    [ContextMenu("StartOutEffect")]
    public void StartOutEffect()
    {
        // StartOutEffect does not clear inside, so if it is called during a fade-in both fades run
        // and share startTime and calc.
        if (!instant)
            outside = true;
        else
            InstantOut();
    }
    void InstantOut()
    {
        if (!isMenu)
        {
            UltimateSurvivalMod.GameControllerSecond.unistorm.RewriteLerp = 0f;
        }
        else
        {
            unistormMainMenu.RewriteLerp = 0;
        }
        StopOutEffect();
    }
    public void StopOutEffect()
    {
        outside = false; calc = false; LerpTime = 0;
        if (!isMenu)
            UltimateSurvivalMod.GameControllerSecond.unistorm.inside = false;
        else
        {
            unistormMainMenu.inside = false;
        }

    }
    /// <summary>
    /// The first call only records startTime. Later calls compute LerpTime as (now - start) ×
    /// speed, e.g. after 2 s at speed 0.25 the value is 0.5.
    /// </summary>
    void InEffect()
    {
        if (calc)
        {
            timeNow = Time.time;
            LerpTime = (timeNow - startTime) * speed;
            if (!isMenu)
                UltimateSurvivalMod.GameControllerSecond.unistorm.RewriteLerp = Mathf.Lerp(0f, 1f, LerpTime);
            else
            {
                unistormMainMenu.RewriteLerp = Mathf.Lerp(0f, 1f, LerpTime);
            }
            if (LerpTime >= 1)
            {
                StopInEffect();
            }
        }
        else
        {
            startTime = Time.time;
            calc = true;
        }
    }
    /// <summary>
    /// The same timing as InEffect with the lerp reversed, so RewriteLerp goes from 1 to 0.
    /// </summary>
    void OutEffect()
    {
        if (calc)
        {
            timeNow = Time.time;
            LerpTime = (timeNow - startTime) * speed;
            if (!isMenu)
                UltimateSurvivalMod.GameControllerSecond.unistorm.RewriteLerp = Mathf.Lerp(1f, 0f, LerpTime);
            else
            {
                unistormMainMenu.RewriteLerp = Mathf.Lerp(1f, 0f, LerpTime);
            }
            if (LerpTime >= 1)
            {
                StopOutEffect();
            }
        }
        else
        {
            startTime = Time.time;
            calc = true;
        }
    }
}
