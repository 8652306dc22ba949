using System.Collections;
using UnityEngine;

public class ExplosionSign : MonoBehaviour
{
    public AnimationCurve CutoffCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    public AnimationCurve ColorCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    public float GraphTimeMultiplier = 1f;
    public float startAplha = 1f;
    private Material mat;

    void Start()
    {
        // Get the projector out.
        var projector = GetComponent<Projector>();

        // Instantiate it's material so the original is not changed.
        projector.material = new Material(projector.material) { name = projector.material.name + " (Instance)" };
        // Project the material to the local var.
        mat = projector.material;

        // Start the update coroutine.
        StartCoroutine(updateEnumerator());
        // The end fade starts one second after the curve animation's length, when the curve loop
        // has already finished, so it starts from the final curve colour.
        Invoke("startEndCoroutine", GraphTimeMultiplier + 1);
    }

    /// <summary>
    /// IEnumerator called in the Start.
    /// </summary>
    /// <returns></returns>
    private IEnumerator updateEnumerator()
    {
        /*
         * Not sure if it helps for performance.
         * Set the property ID that will be needed in both uses when modifying the material values.
         */
        int cutoffPropertyID = Shader.PropertyToID("_Cutoff");
        int colorPropertyID = Shader.PropertyToID("_TintColor");

        // Grab the start color for the effect.
        Color startColor = mat.GetColor(colorPropertyID);
        startColor.a = startAplha;

        float time;
        float startTime = Time.time;
        // While the time perion has not ran out.
        do
        {
            time = Time.time - startTime;

            // Normalised time: 0 at start and 1 after GraphTimeMultiplier seconds. The last frame
            // can pass 1 slightly before the loop ends.
            float alpha = (time / GraphTimeMultiplier);
            float cutOffAmount = CutoffCurve.Evaluate(alpha);
            // Update the smoothness cut off amount.
            mat.SetFloat(cutoffPropertyID, cutOffAmount);

            // Update the color amount.
            float colorAmount = ColorCurve.Evaluate(alpha);
            // The colour curve scales only RGB. Alpha stays at startAplha for the whole curve
            // phase.
            Color newColor = new Color(startColor.r * colorAmount, startColor.g * colorAmount, startColor.b * colorAmount, startColor.a);
            mat.SetColor(colorPropertyID, newColor);

            yield return null;
        } while (time < GraphTimeMultiplier);
    }

    public void startEndCoroutine()
    {
        StartCoroutine(endEnumerator());
    }

    private IEnumerator endEnumerator()
    {
        int colorPropertyID = Shader.PropertyToID("_TintColor");
        Color newColor = mat.GetColor(colorPropertyID);

        // Alpha drops 0.04 every 8 seconds. From alpha 1 that is about 24 steps, roughly 190
        // seconds, before the object is destroyed.
        while (newColor.a > 0.04f)
        {
            mat.SetColor(colorPropertyID, newColor);

            yield return new WaitForSeconds(8);
            newColor.a -= 0.04f; 
        }

        newColor.a = 0.01f;
        mat.SetColor(colorPropertyID, newColor);

        yield return new WaitForSeconds(0.01f);
        Destroy(this.gameObject);
    }

    private void OnDestroy()
    {
        // The material was copied in Start and belongs to this component, so it is destroyed
        // together with it.
        if (mat != null)
            DestroyImmediate(mat);
        mat = null;
    }
}
