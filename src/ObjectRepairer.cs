using UnityEngine;

/// <summary>
/// Something the player repairs with a tool: each hit adds to hp until maxHp is reached, then
/// doSomethingOnMaxHP runs once (a subclass does the repair itself).
/// </summary>
public class ObjectRepairer : MonoBehaviour
{
    public float hp;
    public float maxHp = 100f;

    [SerializeField] private KeyTranslation translationName;

    private bool repaired;

    /// <summary>The name shown on the repair progress circle.</summary>
    public string GetTranslationName()
    {
        return Language.Get(translationName);
    }

    /// <summary>Adds value to hp (capped at maxHp); reaching maxHp repairs the object.</summary>
    public void changeHP(float value)
    {
        if (repaired)
            return;

        hp = Mathf.Clamp(hp + value, 0f, maxHp);
        if (hp >= maxHp)
        {
            repaired = true;
            doSomethingOnMaxHP();
        }
    }

    /// <summary>Runs once when the object is fully repaired.</summary>
    public virtual void doSomethingOnMaxHP()
    {
    }
}
