/*
 * Turns a rigidbody hitting this object into damage on the piece found among its parents in Start.
 * OnCollisionEnter stores the other body's mass, its velocity and the cosine between the first
 * contact normal and that velocity. Count and Damage then read these fields in turn, so they
 * depend on that call having run first.
 */
using System;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;

public class PieceHitCollision : MonoBehaviour {
    private PieceParameters pieceParameters;
    private Vector3 velocity;
    private Vector3 normal;
    private float cosinus;

    private float mass;
    private float newtons;

    private void Start()
    {
        pieceParameters = GetComponentInParent<PieceParameters>();
    }
    void OnCollisionEnter(Collision collision)
    {
        if (collision.rigidbody)
        {
            Debug.Log(collision.collider.name);
            ContactPoint contact = collision.contacts[0];
            velocity = rb(collision).velocity;
            normal = contact.normal;
            normal.Normalize();

            mass = rb(collision).mass;
            float cos = Vector3.Dot(normal, velocity.normalized);
            cosinus = cos;
            Count();
        }
        
    }
    public void Count()
    {
        // Abs removes the sign of the cosine; for example, mass 2, speed 5 and cosine -0.5 give 5,
        // and Damage then passes 0.05.
        float Newtons = Mathf.Abs(mass * velocity.magnitude * cosinus);
        newtons = Newtons;
        Damage();
    }
    public Rigidbody rb(Collision collision)
    {
        return collision.transform.gameObject.GetComponent<Rigidbody>(); ;
    }

    public void Damage()
    {
        HealthEventData healthEventData = GameControllerSecond.MemoryBuffer.HealthEventData.Set(newtons / 100, null, Vector3.zero, Vector3.zero, 0f);
        pieceParameters.Entity.ChangeHealth.Try(healthEventData, EntityEventHandler.DamageType.Natural, true);
    }

}
