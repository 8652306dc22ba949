/*
 * Plays a resettable explosion on a set of tomato rigidbodies and lights. G or the Explode context
 * menu restarts both particle systems, flickers each light in a coroutine and arms the push that
 * FixedUpdate applies. R or the Restart context menu puts every tomato back at rest and turns the
 * lights on again. Start builds the Plant list from tomatoes, so tomatoes added later get no Plant
 * entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Restart_Belrodor : MonoBehaviour
{
    [SerializeField]
    private List<Light> lights = new List<Light>();
    
    private List<Plant> plants = new List<Plant>();
    
    public List<Transform> tomatoes = new List<Transform>();
    
    public float explosionForce = 1f;
    
    public float radius = 1f;

    public float maxDelay;
    public float minDelay;
    public ParticleSystem decompression;
    public ParticleSystem explosion;
    
    private bool exploded = false;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            Restart();
        }
        
        if (Input.GetKeyDown(KeyCode.G))
        {
            Explode();
        }
            
    }

    /// <summary>
    /// Toggles the light's object five times, with a fresh random wait between minDelay and
    /// maxDelay each time, so it ends in the opposite state from where it began.
    /// </summary>
    private IEnumerator switchLight(Light light)
    {
        light.p.Stop();
        light.p.Play();
        
        for (int i = 0; i < 5; i++)
        {
            var delay = Random.Range(minDelay, maxDelay);
            yield return new WaitForSeconds(delay);
            light.t.gameObject.SetActive(!(light.t.gameObject.activeInHierarchy));
        }
    }

    private void Setup()
    {
        foreach(var tomato in tomatoes)
        {
            tomato.gameObject.SetActive(true);
        }
    }

    private void Start()
    {
        foreach(var tomato in tomatoes)
        {
            plants.Add(new Plant(){ rb = tomato.GetComponent<Rigidbody>(), change = false});
        }
    }

    [ContextMenu("Restart")]
    void Restart()
    {
        Setup();
        exploded = false;
        foreach(var plant in plants)
        {
            plant.rb.velocity = Vector3.zero;
            plant.rb.angularVelocity = Vector3.zero;
            // Positions are local, so each tomato goes back to its parent's origin.
            plant.rb.transform.localPosition = Vector3.zero;
            plant.rb.transform.localRotation = Quaternion.identity;
            plant.change = false;
        }

        foreach (var light in lights)
        {
            light.t.gameObject.SetActive(true);
        }
    }

    [ContextMenu("Explode")]
    void Explode()
    {
        exploded = true;
        decompression.Stop();
        decompression.Play();
        explosion.Stop();
        explosion.Play();

        foreach (var light in lights)
        {
            StartCoroutine(switchLight(light));
        }
    }

    private void FixedUpdate()
    {
        if (exploded)
        {
            foreach(var plant in plants)
            {
                var direction = (plant.rb.transform.position - transform.position);
                // Outside radius, a tomato is pushed away from this object by direction times
                // explosionForce over the distance clamped to [radius, 4]. With radius 1 and force
                // 1, a distance of 2 gives a push of size 1, and a distance of 8 gives size 2.
                // Once inside radius, it switches until Restart to a steady push along
                // transform.forward.
                if (direction.magnitude > radius && !plant.change)
                {
                    plant.rb.AddForce(direction * explosionForce / Mathf.Clamp(direction.magnitude, radius, 4f));
                }
                else
                {
                    plant.change = true;
                }
                
                if (plant.change)
                {
                    plant.rb.AddForce(transform.forward * explosionForce);
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        DrawArrow.ForGizmo(transform.position, -transform.forward, 0.25f, 20f);
        Gizmos.DrawWireSphere(transform.position, radius);
    }


    private class Plant
    {
        public Rigidbody rb;
        public bool change;
    }

    [System.Serializable]
    private class Light
    {
        public Transform t;
        public ParticleSystem p;
    }
}
