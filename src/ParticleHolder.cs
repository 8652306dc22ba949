/*
 * Only holds inspector-assigned arrays of particle effect objects, grouped by field; it has no
 * behaviour of its own.
 */
using UnityEngine;



public class particleHolder : MonoBehaviour
{
    //PARTICLE EFFECTS

    public GameObject[] OdayC;

    public GameObject[] OdayCadd;

    public GameObject[] AlphaBlended;

    public GameObject[] KriptoFxParticle;

    public GameObject[] DustStorm;

    public GameObject[] Additive;
}
