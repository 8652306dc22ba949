/*
 * Highlights the hotbar slot that holds the local player's equipped item. Start runs the setup
 * coroutine on DataManager. The coroutine subscribes OnChangeItem to equipped-item changes,
 * collects the child Slot components, and after a 0.3 second wait fills the ItemContainer from the
 * hotbar's holders. Each change turns off child 2 of the previously highlighted slot and turns it
 * on for the slot whose item matches.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;

/// <summary>
/// Добавляет подсвечивание выбранной ячейки 
/// при экипировании предмета из ячейки хотбара
/// </summary>
[RequireComponent(typeof(ItemContainer))]
public class HUDHotbar : MonoBehaviour
{
    ItemContainer stack;
    List<Slot> slots = new List<Slot>();

    Slot currentEquippedSlot;
    [SerializeField] GameObject hudObjBetweenSlots;

    private void Start()
    {
        DataManager.Instance.StartCoroutine(StartEnumerator());
    }

    IEnumerator StartEnumerator()
    {
        stack = GetComponent<ItemContainer>();
        GameController.LocalPlayer.EquippedItem.AddChangeListener(new System.Action(OnChangeItem));

        // The list is filled before Setup runs, so it holds only the Slot components present at
        // this point.
        GetComponentsInChildren(slots);

        yield return new WaitForSeconds(0.3f);

        stack.Setup(GameControllerSecond.hotbar.m_HotbarContainer.GetItemHolderList());

        yield return null;

        if (stack.CreateElementsOnSetup)
        {
            for (int i = 0; i < 4; i++)
            {
                GameObject newObj = Instantiate(hudObjBetweenSlots);
                newObj.transform.SetParent(transform);
                // Each new object takes index 3 and pushes the earlier ones down, so children
                // a,b,c,d end up as a,b,c,n4,n3,n2,n1,d.
                newObj.transform.SetSiblingIndex(3);
            }
        }
    }

    void OnChangeItem()
    {
        if (GameController.LocalPlayer.EquippedItem.Get() == null)
        {
            if (currentEquippedSlot)
                currentEquippedSlot.transform.GetChild(2).gameObject.SetActive(false);

            currentEquippedSlot = null;

            return;
        }
        else
        {
            // If no slot holds the equipped item, the old highlight stays on.
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].CurrentItem == GameController.LocalPlayer.EquippedItem.Get())
                {
                    if (currentEquippedSlot != null)
                        currentEquippedSlot.transform.GetChild(2).gameObject.SetActive(false);

                    slots[i].transform.GetChild(2).gameObject.SetActive(true);

                    currentEquippedSlot = slots[i];
                    break;
                }
            }
        }
    }

    void OnDestroy()
    {
        if (GameController.LocalPlayer)
            GameController.LocalPlayer.EquippedItem.RemoveChangeListener(new System.Action(OnChangeItem));
    }
}
