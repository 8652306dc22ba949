/*
 * Tallies the rocks in the scene, or only those directly under chunkHolder, by resource type. It
 * counts them, sums their masses and estimates what the shredder would yield of each material.
 * RockDestroyer3 rocks take their mass from RockHolder by rock name, while RockDestroyer rocks sum
 * the masses of their child rigidbodies. Both go through Count, which adds to the fields shown in
 * the inspector.
 */
using Pyramid.States;
using UnityEngine;

public class RockInfo : MonoBehaviour
{
    [Header("Ilość skał na scenie")]
    [Space(10)]
    

    public int Iron, Sylicon, Aluminium, Calcium, Uranium;


    

    [Space(20)]
    [Header("Ile dostaniemy z kruszarki")]
    [Space(10)]
    public float trueIron;
    public float trueSylicon, trueAluminium, trueCalcium, trueUranium;

    [Space(20)]
    [Header("Masa Rigidbody")]
    [Space(10)]
    

    public float allMass;
    [Space(1)]

    public float ironMass;
    [Space(1)]
    public float syliconMass;

    [Space(1)]
    public float aluminiumMass;
    [Space(1)]
    public float calciumMass;
    
    [Space(1)]
    public float uraniumMass;

    [Space(20)]
    [Header("Parametr z kruszarki")]
    public float shredderParam = 60;
    [Space(20)]
    [Header("Obliczenia z pojedyńczego chunka")]
    [Tooltip("Czy liczyć ze zdefiniowanego czunka")]
    public bool countSingleChunk = false;
    public Transform chunkHolder;
    #region bool hmm

    /// <summary>
    /// Set only for the very first Start, so that run is put off by 0.3 seconds. Calls made later,
    /// such as from the context menu, run straight away.
    /// </summary>
    bool isTrueStart = true;

    #endregion



    [ContextMenu("Przelicz raz jeszcze")]
    void Start()
    {

        
        if (isTrueStart)
        {
            isTrueStart = false;
            Invoke("Start", .3f);
            return;
        }


        // All totals are cleared first, so a rerun replaces the previous figures instead of adding
        // to them.
        Iron = Sylicon = Aluminium = Calcium = Uranium = 0;
        trueIron = trueAluminium = trueSylicon = trueCalcium = trueUranium = 0;
        allMass = 0;
        ironMass = syliconMass = aluminiumMass = calciumMass = uraniumMass = 0;

        RockDestroyer3[] allRocks = null;

        if (!countSingleChunk)
        {   
            allRocks = FindObjectsOfType<RockDestroyer3>();
        }
        else
        {
            if (!chunkHolder)
            {
                Debug.LogError("Nie ma chunka do policzenia");
                return;
            }
            RockDestroyer3[] find = FindObjectsOfType<RockDestroyer3>();

            System.Collections.Generic.List<RockDestroyer3> list = new System.Collections.Generic.List<RockDestroyer3>();

            for (int i = 0; i < find.Length; i++)
            {
                // Only direct children of chunkHolder count, so rocks nested deeper under it are
                // left out.
                if (find[i].transform.parent == chunkHolder) list.Add(find[i]);
              
            }
            
            allRocks = list.ToArray();

        }


            for (int i = 0; i < allRocks.Length; i++)
            {
            Debug.Log(allRocks[i].rockName + " :: " + RockHolder.instance.GetMass(allRocks[i].rockName));
            // RockHolder.instance must exist, since every RockDestroyer3 rock's mass is looked up
            // there.
            Count(allRocks[i].resources, RockHolder.instance.GetMass(allRocks[i].rockName));

        }
        
        RockDestroyer[] allRocksAlone = null;

        if (!countSingleChunk)
        {
            allRocksAlone = FindObjectsOfType<RockDestroyer>();
        }
        else
        {
            RockDestroyer[] find = FindObjectsOfType<RockDestroyer>();

            System.Collections.Generic.List<RockDestroyer> list = new System.Collections.Generic.List<RockDestroyer>();

            for (int i = 0; i < find.Length; i++)
            {
                if (find[i].transform.parent == chunkHolder) list.Add(find[i]);

            }

            allRocksAlone = list.ToArray();

        }



        for (int i = 0; i < allRocksAlone.Length; i++)
        {
            
            float mass = 0;
            Rigidbody[] parts = allRocksAlone[i].GetComponentsInChildren<Rigidbody>();
            
            for (int j = 0; j < parts.Length; j++)
            {
                // Each part's mass is weighted by its x scale, so parts of mass 10 at scale 2 and
                // mass 5 at scale 1 give 25.
                mass += parts[j].mass * parts[j].transform.lossyScale.x;
            }

            
            Count(allRocksAlone[i].resources, mass);
           
        }

        Debug.Log(allMass.ToString("F0"));
    }


    void Count(RockResources type, float mass)
    {
        // With the default shredderParam of 60, a rock of mass 600 gives 10 units to share out. An
        // Iron rock then adds 7 to trueIron and 1 each to trueAluminium, trueSylicon and
        // trueCalcium.
        float trueMass = mass / shredderParam; //dostaniemy z odłamków - 60, z chunków(raz zeszlifowany) - 45
        allMass += mass;
        switch (type)
        {

            case RockResources.Aluminium:
                Aluminium++;
                aluminiumMass += mass;
                break;

            case RockResources.Calcium:
                Calcium++;
                calciumMass += mass;
                trueIron += 0.1f * trueMass;
                trueAluminium += 0.1f * trueMass;
                trueSylicon += 0.1f * trueMass;
                trueCalcium += 0.7f * trueMass;
                break;

            case RockResources.Iron:
                Iron++;
                ironMass += mass;
                trueIron += 0.7f * trueMass;
                trueAluminium += 0.1f * trueMass;
                trueSylicon += 0.1f * trueMass;
                trueCalcium += 0.1f * trueMass;
                break;

            // Rocks of type None are counted under Sylicon. Aluminium and Uranium rocks only add
            // to their count and mass, with no shredder yield.
            case RockResources.None:
                Sylicon++;
                syliconMass += mass;
                trueIron += 0.25f * trueMass;
                trueAluminium += 0.4f * trueMass;
                trueSylicon += 0.3f * trueMass;
                trueCalcium += 0.05f * trueMass;
                break;

            case RockResources.Uranium:
                Uranium++;
                uraniumMass += mass;
                break;

            default:
                break;
        }
        
    }
}
