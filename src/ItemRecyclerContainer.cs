/*
 * Turns one stack held in a container into semi-trailer resources, then plays a sound and spawns a
 * particle. RecycleItem stores the container's SemiTrailerHandler and the stack size in fields
 * before the breakdown, because the leaf additions read both of them.
 */
using System.Collections;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.SemiTrailer;
using UltimateSurvival;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Recycles container items into the container's semi-trailer. Stack size is applied once, at the
/// leaf resource, and nested recipe amounts multiply on the way down. Example: 3 iron per
/// recipe, stack 5, roll 0.5 gives 3*5*0.5 = 7.5.
/// </summary>
public class ItemRecyclerContainer : MonoBehaviour
{
    [SerializeField] private ItemDatabase itemDatabase;
    [SerializeField] private GameObject dropParticle;
    [SerializeField] private AudioSource m_AudioSource;
    [SerializeField] private int itemsAmount;

    private ISemiTrailerHandler semiTrailerHandler;
    [SerializeField] private Container container;
    [Range(0.1f, 0.3f)] [SerializeField] private float minPercentage;
    [Range(0.3f, 1)] [SerializeField] private float maxPercentage;

    public void RecycleItem(SavableItem item)
    {
        semiTrailerHandler = container.SemiTrailerHandler;
        itemsAmount = item.CurrentInStack;
        FindItemInDatabase(item.Name);
        recyclingEffects();
    }

    /// <summary>
    /// The top level does not multiply by the stack here. A non-craftable Resource is added as the
    /// stack size with no roll, while craftable ingredients start at their recipe amount and take
    /// the stack and the roll at the leaf.
    /// </summary>
    public void FindItemInDatabase(string item)
    {
        itemDatabase.FindItemByName(item, out ItemData getedItem);
        if (getedItem.IsCraftable)
        {
            foreach (var recipeItem in getedItem.Recipe.RequiredItems)
            {
                GetResourceFromItem(recipeItem.Name, recipeItem.Amount);
            }
        }
        else
        {
            if (getedItem.Category == "Resource")
                addResources(getedItem.Name, itemsAmount);
        }
    }

    public void GetResourceFromItem(string name, int amount)
    {
        itemDatabase.FindItemByName(name, out ItemData getedItem);
        if (getedItem.IsCraftable)
        {
            foreach (var item in getedItem.Recipe.RequiredItems)
            {
                GetResourceFromItem(item.Name, item.Amount * amount);
            }
        }
        else
        {
            if (getedItem.Category == "Resource")
                addResourcesFromRecycledItems(name, amount);
        }
    }

    public void addResources(string name, int amount)
    {
        addResourcesCoreSwitchCase(name, amount);
    }

    public void addResourcesCoreSwitchCase(string name, float amount)
    {
        semiTrailerHandler.AddResources(name.GetRockResourceByItemName(), amount);
    }

    /// <summary>
    /// Gives leaf amount × stack size × roll as a float, with no rounding.
    /// </summary>
    public void addResourcesFromRecycledItems(string name, float amount)
    {
        amount = amount * itemsAmount * getRandomPercentage();

        addResourcesCoreSwitchCase(name, amount);
    }

    public float getRandomPercentage()
    {
        float min = minPercentage;
        float max = maxPercentage;
        return Random.Range(min, max);
    }

    /// <summary>
    /// The particle spawns 0.4 above the recycler and particleDestroyer removes it 4 seconds later.
    /// </summary>
    public void recyclingEffects()
    {
        SoundManager.Instance.PlayClip(m_AudioSource, SoundManager.Instance.envClips, 23, false);
        StartCoroutine(
            particleDestroyer(Instantiate(
                dropParticle,
                new Vector3(transform.position.x, transform.position.y + 0.4f, transform.position.z),
                transform.rotation)));
    }

    /// <summary>
    /// Same steps as the base recycler's rockEnumerator, but it stops no drag and destroys only
    /// this object, not its root.
    /// </summary>
    protected IEnumerator rockEnumerator(GameObject other)
    {
        other.layer = 8; //changing pickup rock layer from dragableObject to default

        if (other.GetComponent<MineableObject>())
        {
            other.GetComponent<MineableObject>().Save();
        }

        yield return new WaitForFixedUpdate();

        yield return new WaitForFixedUpdate();

        Destroy(other);
    }

    protected IEnumerator particleDestroyer(GameObject particle)
    {
        yield return new WaitForSeconds(4);
        Destroy(particle);
    }
}
