/*
 * Moves a tornado toward a target once started, lifts a held character to the Kidnapper's height
 * and releases it, then destroys itself after a delay.
 */
using UnityEngine;

public class Tornado : MonoBehaviour
{
    [Header("prędkość ruchu")]
    public float speed;

    public Transform Kidnapper;
    private Vector3 target;
    private GameObject kidnapped;
    private Transform malePlayer;

    public void StartTornado()
    {
        // Integer Random.Range excludes its max, so x and z are scaled by values from -100 to 99.
        target = new Vector3(transform.position.x * Random.Range(-100, 100), transform.position.y, transform.position.z * Random.Range(-100, 100));
        // Enabling the component lets FixedUpdate run the movement.
        enabled = true;
    }

    public void StartTornado(Vector3 _target)
    {
        target = _target;
        enabled = true;
    }

    private void FixedUpdate()
    {
        float step = speed * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, target, step);

        // if tornado kidnap the player or another character
        if (kidnapped != null)
        {
            if (kidnapped.transform.position.y < Kidnapper.transform.position.y)
            {
                // One unit per physics step until the Kidnapper's height is reached.
                kidnapped.transform.Translate(0, 1, 0);
            }
            else
            {
                kidnapped.transform.parent = null;
                kidnapped.GetComponent<PlayerData>().StartGame();
                kidnapped = null;
                Invoke("Disable", 1.5f);
            }
        }
    }

    private void OnParticleCollision(GameObject other)
    {
    }

    private void OnTriggerEnter(Collider other)
    {
    }

    public void StopTornado()
    {
        GetComponent<ParticleSystem>().Stop();
        // Particles stop emitting; the object is destroyed three seconds later.
        Invoke("Disable", 3);
    }

    private void Disable()
    {
        Destroy(gameObject);
    }
}
