/*
 * Blinks either a whole MeshRenderer or one colour property of a material while enabled, switching
 * every timeDelay seconds. On enable, it installs mat in the renderer's slot matIndex and then
 * works on the instance read back from the renderer's materials. Disabling stops all of its
 * coroutines.
 */
using UnityEngine;

public class SimpleEmiss : MonoBehaviour
{
    public bool meshRendererFlikering;
    public Material mat;
    public int matIndex;

    private MeshRenderer renderer;

    public string fieldName = "_emissColor";

    public float timeDelay = 0.1f;

    public Color TurnedOn = Color.red;

    public Color TurnedOff = Color.black;

    private void OnEnable()
    {
        if (meshRendererFlikering)
        {
            Material[] mats = GetComponent<MeshRenderer>().materials;
            mats[matIndex] = mat;
            GetComponent<MeshRenderer>().materials = mats;
            // Reads the material back so colour changes hit the renderer's own instance rather
            // than the assigned asset.
            mat = GetComponent<MeshRenderer>().materials[matIndex];
            mat.SetColor(fieldName, TurnedOn);
            renderer = GetComponent<MeshRenderer>();
            StartCoroutine(FlikeringMesh());
        }
        else
        {
            Material[] mats = GetComponent<MeshRenderer>().materials;
            mats[matIndex] = mat;
            GetComponent<MeshRenderer>().materials = mats;
            mat = GetComponent<MeshRenderer>().materials[matIndex];
            StartCoroutine(FlikeringLight());
        }
    }
    private void OnDisable()
    {
        this.StopAllCoroutines();
    }

    System.Collections.IEnumerator FlikeringLight()
    {
        yield return null;
        mat.SetColor(fieldName, TurnedOff);
        yield return new WaitForSeconds(timeDelay);
        mat.SetColor(fieldName, TurnedOn);
        yield return new WaitForSeconds(timeDelay);
        // Each cycle starts a fresh coroutine instead of looping, and OnDisable's
        // StopAllCoroutines ends the chain.
        StartCoroutine(FlikeringLight());
    }


    System.Collections.IEnumerator FlikeringMesh()
    {
        renderer.enabled = false;
        yield return new WaitForSeconds(timeDelay);
        renderer.enabled = true;
        yield return new WaitForSeconds(timeDelay);
        StartCoroutine(FlikeringMesh());
    }

}
