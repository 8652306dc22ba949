/*
 * Stack of ItemPickup objects tagged with an Id and a RockName. Pickups come back in the reverse
 * order of Add, and Pop on an empty stack throws InvalidOperationException.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

[System.Serializable]
public class PickableItemHelper : MonoBehaviour
{
    public int Id { get; set; }
    public string RockName { get; set; }

    private Stack<ItemPickup> rocksToCollect = new Stack<ItemPickup>();

    public void Add(ItemPickup pickup)
    {
        rocksToCollect.Push(pickup);
    }

    public ItemPickup Pop()
    {
        return rocksToCollect.Pop();
    }

    public int Count()
    {
        return rocksToCollect.Count;
    }
}
