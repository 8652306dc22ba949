/*
 * Base component for the Christmas lights. It holds the configured modes in lightModes and the
 * active one in ALM. On Start it applies actualLightMode through setNewMode, then runs
 * automaticEnumeator, which switches to a random mode through changeMode every 4 to 14 seconds
 * while automaticChangeMode is set. The virtual methods do nothing here, so the per-light behavior
 * comes from the overrides.
 */
using System.Collections;
using UnityEngine;

public class ChristmasLight : MonoBehaviour
{
    public int actualLightMode;

    public bool automaticChangeMode = true;

    protected int counter = 0;
    protected int counter2 = 0;

    public enum LightMode
    {
        NoMode, Swap, Random, TurnOffOn, Fade
    }

    /// <summary>
    /// The settings used by each mode; actualLightMode and the mode arguments are indexes into this
    /// array.
    /// </summary>
    public ChristmasLight.LightModeClass[] lightModes;

    protected ChristmasLight.LightModeClass ALM;

    protected Coroutine autCor;

    protected Coroutine lightCor;

    [System.Serializable]
    public class LightModeClass
    {
        public Color[] colors;
        public LightMode lightMode;
        public int modeParameter = 2;
        public int modeParameter2 = 2;
        public float timeParameter = 1f;
    }

    public virtual void changeMode(int newMode)
    {
    }
    
    public IEnumerator automaticEnumeator()
    {
        while (true)
        {
            if (automaticChangeMode)
            {
                // The int overload of Range excludes the upper bound, so this covers every index
                // in lightModes and may pick the current mode again.
                int r = UnityEngine.Random.Range(0, lightModes.Length);
                changeMode(r);
            }

            // This waits 4 to 14 whole seconds, even while automatic changes are off, so turning
            // the flag back on takes effect after the current wait.
            int time = UnityEngine.Random.Range(4, 15);
            yield return new WaitForSeconds(time);
        }        
    }

    public virtual void setNewMode(int newMode)
    {
    }

    protected void Start()
    {
        setNewMode(actualLightMode);

        autCor = StartCoroutine(automaticEnumeator());
    }

    public virtual IEnumerator lightEnumerator()
    {
        yield return null;
    }
}
