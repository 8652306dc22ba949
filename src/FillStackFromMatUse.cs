/*
 * When Set runs, from the context menu or the DataManager start-button event, it unsubscribes
 * itself. If the object is active, it then adds every required component of every building stage
 * to the Stack container, one item per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;

public class FillStackFromMatUse : MonoBehaviour
{
    public BuldingStages[] MatUseList;
    public ItemContainer Stack;
    public string note = "Przykładowy tekst z informacją";
    private bool isFill = false;

    [ContextMenu("FILL")]
    public void Set()
    {
        // Removing the handler on the first call keeps a later start-button click from filling
        // again.
        DataManager.OnStartButtonClick -= Set;
        if (gameObject.activeSelf)
        {
            StartCoroutine(Fill());
        }
    }

    private IEnumerator Fill()
    {
        for(int k = 0; k< MatUseList.Length; k++)
        {
            for(int i = 0; i< MatUseList[k].m_RequiredComponents.Count; i++)
            {
                SavableItem components = new SavableItem(MatUseList[k].m_RequiredComponents[i].m_Components, MatUseList[k].m_RequiredComponents[i].m_ComonentsAmmount, null);
                // The result of TryAddItem is ignored, and the loop moves on either way.
                Stack.TryAddItem(components);
                // One frame per added item; for example, 3 stages with 4 components each take 12
                // frames.
                yield return null;
            }
        }
    }
}
