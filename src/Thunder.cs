/*
 * Places a lightning particle effect above a point and destroys it after 3 s; where its particles
 * hit a building piece that has thunderEffects, it spawns HitEffect emitting from that mesh.
 */
using UnityEngine;
using UltimateSurvival;

public class Thunder : MonoBehaviour
{
    public GameObject HitEffect;
    Vector3 target;

    public void SetTarget(Vector3 _target, float _height = 400)
    {
        // Raised _height units above the target, 400 by default.
        transform.position = new Vector3(_target.x, _target.y+_height, _target.z);
        var noise = GetComponent<ParticleSystem>().noise;
        noise.enabled = false;
        Invoke("Disable", 3f);
    }

    private void Disable()
	{
        Destroy(gameObject);
	}

    private void OnParticleCollision(GameObject other)
    {
        
        Debug.Log("Uderzyłem w " + other.name+ " par "+transform.parent);
        if (other.GetComponentInParent<UltimateSurvival.PieceVitals>())
		{
            PieceVitals pv;
            pv = other.GetComponentInParent<UltimateSurvival.PieceVitals>();
            // Pieces without a thunderEffects renderer get no hit effect.
            if(pv.thunderEffects==null)
                return;
            var effect = Instantiate(HitEffect).GetComponent<ParticleSystem>();
            var shape = effect.shape;
            shape.shapeType = ParticleSystemShapeType.MeshRenderer;
            shape.meshRenderer = pv.thunderEffects;
		}

    }
}
