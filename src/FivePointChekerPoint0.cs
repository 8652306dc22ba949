/*
 * Tracks the objects that overlap this trigger. Each main object from FindReferences maps to a
 * contact score and the largest grabber opening seen while touching it.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;

public class FivePointChekerPoint0 : FivePointCheker
{
    public Dictionary<GameObject, KeyValuePair<int, int>> touchedObjects = new Dictionary<GameObject, KeyValuePair<int, int>>();

    protected override void OnTriggerEnter(Collider other) {
        GameObject mainGameObject;
        if(!FindReferences(other, out mainGameObject))
            return;
        // Each enter adds 2, clamped to 0..6, and keeps the higher of the stored value and the
        // current GrabberOpenValue cast to int. A new object starts at 2.
        if(touchedObjects.ContainsKey(mainGameObject))
            touchedObjects[mainGameObject] = new KeyValuePair<int, int>(Mathf.Clamp(touchedObjects[mainGameObject].Key + 2, 0, 6), Mathf.Max(touchedObjects[mainGameObject].Value, (int)MonoSingleton<CrainManipulation>.Instance.GrabberOpenValue));
        else touchedObjects.Add(mainGameObject, new KeyValuePair<int, int>(2, (int)MonoSingleton<CrainManipulation>.Instance.GrabberOpenValue));
    }
    protected override void OnTriggerExit(Collider other) {
        GameObject mainGameObject;
        if(!FindReferences(other, out mainGameObject))
            return;
        if(touchedObjects.ContainsKey(mainGameObject)) {
            touchedObjects[mainGameObject] = new KeyValuePair<int, int>(Mathf.Clamp(touchedObjects[mainGameObject].Key - 2, 0, 6), touchedObjects[mainGameObject].Value);
            // Two enters then two exits give 2, 4, 2, 0, and at 0 the entry is removed. After
            // three overlapping enters the score stays at 6.
            if(touchedObjects[mainGameObject].Key == 0)touchedObjects.Remove(mainGameObject);
        }
    }
}
