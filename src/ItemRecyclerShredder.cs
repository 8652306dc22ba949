/*
 * Recycler that feeds a ShredderBase, with power taken from the shredder. Rocks are split into
 * sub-resources by mass, recycled items go to the shredder with no capacity cap, and each recycled
 * object is destroyed through rockEnumerator with a sound and a particle.
 */
using System.Collections;
using Evlemex.OccupyMars.Core;
using UnityEngine;

public class ItemRecyclerShredder : ItemRecycler
{
    [SerializeField] private ShredderBase shredder;

    [SerializeField] protected int[] currAmmount = new int[5];

    [SerializeField] private Collider[] colliders;

    /// <summary>
    /// Refresh/create collider insede colliders array, via set false and true, set some delay
    /// </summary>
    public void RefreshColliders()
    {
        StartCoroutine(RefreshCollidersEnumerator());
    }

    /// <summary>
    /// Refresh/create collider insede colliders array, via set false and true, set some delay
    /// </summary>
    private IEnumerator RefreshCollidersEnumerator()
    {
        foreach (Collider collider in colliders)
        {
            collider.enabled = false;
        }

        // Two fixed updates let at least one physics step run with the colliders off before they
        // come back.
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();

        foreach (Collider collider in colliders)
        {
            collider.enabled = true;
        }
    }

    protected override bool CheckPowerCondition()
    {
        return shredder.HasEnoughPower();
    }

    /// <summary>
    /// For position i, adds round(mass × share for i) to the slot named by indexes[i], clamped so
    /// the running total never exceeds howManyCanAdd. For example, mass 100 with a 0.25 share adds
    /// 25. Returns the total added.
    /// </summary>
    private int AddToCurrentAmount(float mass, RockResources[] indexes, int howManyCanAdd)
    {
        int amount = 0;
        for (int i = 0; i < indexes.Length; i++)
        {
            currAmmount[(int)indexes[i]] += Mathf.Clamp(
                Mathf.RoundToInt(mass *
                                 RockExtensions.GetProcentageSubcomponentByIndex(i)),
                0,
                howManyCanAdd - amount);
            amount += Mathf.Clamp(Mathf.RoundToInt(mass *
                                                   RockExtensions.GetProcentageSubcomponentByIndex(i)), 0,
                howManyCanAdd - amount);
        }

        return amount;
    }


    protected override void RockAddMethodBody(Transform other, RockStats RS)
    {
        base.RockAddMethodBody(other, RS);
        // Slots are reset for each rock, and every positive slot is sent to the shredder and then
        // zeroed, so nothing carries over between rocks.
        currAmmount = new int[5];


        // Mass is the rock's maxHP passed through MultiplyRockMassByConditions and rounded. The
        // int.MaxValue below means no cap.
        int mass = Mathf.RoundToInt(RockExtensions.MultiplyRockMassByConditions(RS.maxHP));

        AddToCurrentAmount(mass, RockExtensions.GetSubComponentsByRockResource(RS.getResources()), int.MaxValue);

        for (int i = 0; i < currAmmount.Length; i++)
        {
            if (currAmmount[i] > 0)
            {
                shredder.AddResources((RockResources)i, currAmmount[i]);
                currAmmount[i] -= currAmmount[i];
            }
        }

        RecyclingEffects(other);
    }

    protected override void AddResourcesFromRecycledItems(string name, int amount,
        bool multiplyByRandom = false)
    {
        if (multiplyByRandom)
        {
            amount = Mathf.RoundToInt(amount * getRandomPercentage());
        }

        AddResourcesCoreSwitchCase(name, amount);
    }

    private void AddResourcesCoreSwitchCase(string name, float amount)
    {
        shredder.AddResources(name.GetRockResourceByItemName(), amount);
    }

    protected override void RecyclingEffects(Transform item)
    {
        // Destruction starts first but happens two physics steps later, so the item's position
        // read for the particle is still valid.
        StartCoroutine(rockEnumerator(item.gameObject));

        SoundManager.Instance.PlayClip(m_AudioSource, SoundManager.Instance.envClips, 23, false);
        StartCoroutine(
            particleDestroyer(Instantiate(
                dropParticle,
                new Vector3(item.transform.position.x, item.transform.position.y, item.transform.position.z),
                transform.rotation)));
    }
}
