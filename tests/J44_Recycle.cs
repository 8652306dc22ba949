using System.Reflection;
using Evlemex.OccupyMars.Core;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>
/// J44: recycling. A pickup of a craftable item dropped into the rover's bucket (ItemRecycler.OnTriggerEnter, as the
/// engine calls it) is broken into its recipe's resources at the recycler's return rate half a second later, and the
/// pickup is gone; a full bucket (as loaded from a save) leaves the next pickup lying.
/// </summary>
public class J44_Recycle : EngineTest
{
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    [Fact]
    public void CraftedItemIsBrokenIntoItsResourcesUntilTheBucketIsFull()
    {
        var scene = GameScene.Build();
        scene.AddItem("Iron", 80, 100).Category = "Resource";
        var plate = scene.AddItem("SteelPlate", 81, 50);
        plate.Recipe = new InventoryRecipe { RequiredItems = new[] { new RequiredItem("Iron", 10) } };

        // The rover's bucket (capacity 1000 before the world's wealth setting scales it) and its recycler, which
        // returns half of the resources.
        var bucketGo = new GameObject("Bucket");
        bucketGo.SetActive(false);
        bucketGo.AddComponent<AudioSource>();
        var bucket = bucketGo.AddComponent<RoverBucket>();
        Set(bucket, "maxRB", 1000);
        var model = Child(bucketGo, "Model").AddComponent<MeshRenderer>();
        model.material = new Material((Shader)null);
        Set(bucket, "bucket", model);
        Set(bucket, "tipperTrigger", Child(bucketGo, "Tipper").AddComponent<BoxCollider>());
        var recycler = Child(bucketGo, "Recycler").AddComponent<ItemRecyclerRoverBucket>();
        Set(recycler, "bucket", bucket);
        Set(recycler, "itemDatabase", scene.Database);
        Set(recycler, "m_AudioSource", recycler.gameObject.AddComponent<AudioSource>());
        var particle = new GameObject("RecycleParticle");
        particle.SetActive(false);
        Set(recycler, "dropParticle", particle);
        Set(bucket, "dropParticle", particle);
        Set(recycler, "canRecyclePickups", true);
        Set(recycler, "canRecycleRocks", false);
        Set(recycler, "minPercentage", 0.3f);
        Set(recycler, "maxPercentage", 0.5f);
        Set(recycler, "alwaysReturnMaxResources", true);
        GameScene.Deserialized(bucketGo);
        bucketGo.SetActive(true);
        Frames(1);
        var enter = typeof(ItemRecycler).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic);

        GameObject Drop(int plates)
        {
            var go = new GameObject("SteelPlatePickup");
            go.SetActive(false);
            go.AddComponent<Rigidbody>();
            var collider = go.AddComponent<BoxCollider>();
            var pickup = go.AddComponent<ItemPickup>();
            Set(pickup, "m_DefaultItem", "SteelPlate");
            Set(pickup, "m_DefaultAmount", plates);
            GameScene.Deserialized(go);
            go.SetActive(true);
            enter.Invoke(recycler, new object[] { collider });
            Frames(60); // a second
            return go;
        }

        // 3 plates of 10 iron each, half returned.
        Assert.False(Drop(3));
        Assert.Equal(15, bucket.ActualRB);
        Assert.Equal(15, bucket.CurrAmmount[(int)RockResources.Iron]);

        // A saved game's full bucket (loaded): the next pickup stays.
        bucket.FromLoad(new RoverBucketES2_V15 { actualRb = bucket.MaxRB, mass = new[] { 0, bucket.MaxRB, 0, 0, 0 } });
        Assert.True(bucket.IsFull());
        var left = Drop(1);
        Assert.True(left);
        Assert.Equal(bucket.MaxRB, bucket.ActualRB);
    }
}
