/*
 * Plays the rock-destroyed dust effect over this rock's mesh. It spawns the shared particle prefab
 * and points the shape of its root and first-child particle systems at the rock's MeshRenderer. It
 * then scales particle size and burst count, moves the renderer under the effect, and hides it.
 * Nothing is spawned when no renderer is found.
 */
using UnityEngine;

public class RockParticleSpawner : MonoBehaviour
{
    public bool meshFromSelf = false;
    MeshRenderer thunderEffectsElement;

    [ContextMenu("SpawnParticles")]
    public void SpawnParticles()
    {
        GameObject thunderEffect = DataManager.Instance.transform.GetComponent<RockHolder>().rockDestroyedParticle;

        if (meshFromSelf)
        {
            thunderEffectsElement = transform.GetComponent<MeshRenderer>();
        }
        else
        {
            thunderEffectsElement = transform.GetChild(0).transform.GetComponent<MeshRenderer>();
        }

        if (thunderEffectsElement == null) { return; }

        GameObject tmp = Instantiate(thunderEffect);

        ParticleSystem tmpParticle = tmp.transform.GetComponent<ParticleSystem>();
        ParticleSystem tmpParticle2 = tmp.transform.GetChild(0).GetComponent<ParticleSystem>();
        ParticleSystem.ShapeModule tmpParticleShape = tmpParticle.shape;
        ParticleSystem.ShapeModule tmpParticleShape2 = tmpParticle2.shape;

        tmpParticleShape.shapeType = ParticleSystemShapeType.MeshRenderer;
        tmpParticleShape.meshRenderer = thunderEffectsElement;

        tmpParticleShape2.shapeType = ParticleSystemShapeType.MeshRenderer;
        tmpParticleShape2.meshRenderer = thunderEffectsElement;


        var tmpParticleEmission = tmpParticle.emission;
        // The burst is a struct copy, so it is written back with SetBurst after its count changes.
        var tmpParticleEmissionBurst = tmpParticleEmission.GetBurst(0);


        if (dustScale != 1)
        {
            tmpParticle.startSize *= dustScale; 

        }

        // Half the x scale is clamped to 1–10, so a rock scaled 6 gives 25 × 3 = 75 particles, and
        // any scale of 2 or less gives 25.
        tmpParticleEmissionBurst.count = dustSizeElements * Mathf.Clamp((transform.localScale.x/2),1,10);

        tmpParticleEmission.SetBurst(0, tmpParticleEmissionBurst);

        thunderEffectsElement.transform.SetParent(tmpParticle.transform);
        thunderEffectsElement.gameObject.SetActive(false);
    }

    public int dustSizeElements = 25;
    public float dustScale = 1;

}
