/*
 * Models a scrap pile whose component units are handed to the player one at a time and which is
 * destroyed once none remain. setRSDynamic splits a component list across several piles and calls
 * setStart on each. setStart copies the list into cur_ComponentAdded and sums the units into
 * Progres. RemoveComponent then takes one unit per call, delivering it to the inventory, the
 * hotbar or the ground, and RemoveParts counts Progres down. Explosions and contact with the
 * MAPMAGIC layer switch the Rigidbody between dynamic and kinematic, and explosions also raise a
 * smog level passed to child crack shaders.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UltimateSurvival;
using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvivalMod;
using System.Linq;
using Evlemex.OccupyMars.Utils.Keys;



public class ResourcesSourcesDynamic : MonoBehaviour, IExplosionEffect
{
    /// <summary>
    /// Units still held: setStart sets it to the summed total, and each removed unit lowers it by
    /// one.
    /// </summary>
    public int Progres = 0;
    public int completMax = 0;
    /// <summary>
    /// Amounts assigned to this pile; cur_ComponentAdded is the working copy that RemoveComponent
    /// depletes and that the save record reads.
    /// </summary>
    public List<BuildingRequiredComponents> m_RequiredComponents = new List<BuildingRequiredComponents>();
    public List<BuildingRequiredComponents> cur_ComponentAdded = new List<BuildingRequiredComponents>();

    [HideInInspector]
    public Rigidbody rigid;

    protected List<CracksShaderDetector> cracksSDs = new List<CracksShaderDetector>();
    private float smogLevel = 0f;
    /// <summary>
    /// Cleared after each removed unit so RemoveComponent ignores calls until the scheduled
    /// CanRemove sets it again.
    /// </summary>
    private bool canRemove = true;

    private void Awake() {
        rigid = GetComponent<Rigidbody>();
    }

    void OnCollisionEnter(Collision collision) {
        if (rigid != null && !rigid.isKinematic) {


            // Each new contact restarts a 3-second timer, so the body turns kinematic only 3
            // seconds after its latest contact with this layer.
            if (collision.collider.gameObject.layer == Values.LayerValue.MAPMAGIC) {
                CancelInvoke("disableRigid");
                Invoke("disableRigid", 3f);

            }
        }
    }

    public void disableRigid() {
        rigid.isKinematic = true;
    }

    protected void enableRigid() {
        // Cancels any pending freeze so an earlier landing timer cannot make a body kinematic
        // while it is still being thrown.
        CancelInvoke("disableRigid");
        rigid.isKinematic = false;
    }

    public void enableRigidOnTouch() {
        if (rigid != null) {
            enableRigid();
        }
    }

    public void OnExplosion(ExplosionEffect exp, Collider hit) {
        if (rigid != null) {
            enableRigid();

            if (exp.byAngle) {
                // The offset is flattened to the horizontal plane, so the signed angle around the
                // up axis ignores height and its sign shows which side of the explosion's forward
                // the object is on.
                Vector3 hitPos = transform.position - exp.transform.position;
                hitPos = new Vector3(hitPos.x, 0f, hitPos.z);
                Vector3 explForwardStraight = exp.transform.forward;
                float angleToTarget = Vector3.SignedAngle(hitPos, explForwardStraight, Vector3.up);

                // Only the first matching range in each list applies force. The explosion and
                // implosion lists are checked separately, so an angle inside both gets both
                // forces.
                foreach (ExplosionEffect.MinMax oneMM in exp.explosionMinMax) {

                    if (angleToTarget <= oneMM.max && angleToTarget >= oneMM.min) {
                        rigid.AddExplosionForce(exp.radius * 600 * exp.forceModifier, exp.transform.position, exp.radius);
                        break;
                    }
                }



                foreach (ExplosionEffect.MinMax oneMM in exp.implosionMinMax) {

                    if (angleToTarget <= oneMM.max && angleToTarget >= oneMM.min) {
                        // Mirrors the explosion point through this object, at the same distance on
                        // the far side. Pushing away from that point moves the object toward the
                        // explosion, with the same falloff.
                        Vector3 forcePosition = exp.transform.position + 2 * (rigid.transform.position - exp.transform.position);
                        rigid.AddExplosionForce(exp.radius * 600 * exp.forceModifier, forcePosition, exp.radius);
                        break;
                    }
                }


            }
            else {
                if (exp.implode) {
                    Vector3 forcePosition = exp.transform.position + 2 * (rigid.transform.position - exp.transform.position);

                    rigid.AddExplosionForce(exp.radius * 600 * exp.forceModifier, forcePosition, exp.radius);
                }
                else {
                    rigid.AddExplosionForce(exp.radius * 600 * exp.forceModifier, exp.transform.position, exp.radius);
                }

            }
        }

        if (exp.makeSmog) {
            float currentDist = Vector3.Distance(exp.transform.position, transform.position);
            if (currentDist < exp.radius) {
                // Worked example: distance 2 in radius 10 gives 0.8, and 2.5·0.8−1.5 adds 0.5.
                // Points 40% of the radius out or farther add nothing, and the total stays within
                // 0 to 1.
                float normalizedValue = 1f - currentDist / exp.radius;

                smogLevel = Mathf.Clamp(smogLevel + Mathf.Clamp(2.5f * normalizedValue - 1.5f, 0f, 1f), 0f, 1f);
                manageSmog(smogLevel);

            }
        }


    }

    /// <summary>
    /// Appends rather than replaces, so a second call would duplicate entries and double Progres.
    /// </summary>
    public void setStart() {
        for (int i = 0; i < m_RequiredComponents.Count; i++) {
            cur_ComponentAdded.Add(new BuildingRequiredComponents(m_RequiredComponents[i].m_Components, m_RequiredComponents[i].m_ComonentsAmmount));
        }

        for (int i = 0; i < m_RequiredComponents.Count; i++) {
            Progres += m_RequiredComponents[i].m_ComonentsAmmount;
        }
        completMax = Progres;
    }
    public void CanRemove() {
        canRemove = true;

    }
    public void RemoveComponent(float Efectivity) {
        if (canRemove) {
            // Walks from the last entry backwards and takes one unit from the first non-empty
            // entry it meets, then returns.
            for (int i = cur_ComponentAdded.Count - 1; i >= 0; i--) {
                if (cur_ComponentAdded[i].m_ComonentsAmmount > 0) {
                    int valueAdded = 0;
                    int valueLeftToAdd = 0;
                    cur_ComponentAdded[i].m_ComonentsAmmount--;

                    ItemData itemData;
                    MonoSingleton<InventoryController>.Instance.Database.FindItemByName(cur_ComponentAdded[i].m_Components.Name, out itemData);
                    MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(itemData, 1, out valueAdded);
                    if (valueAdded > 0) {
                        MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageItemData(cur_ComponentAdded[i].m_Components,1));
                    }
                    else {
                        // If the main inventory takes nothing, the hotbar is tried. If that also
                        // takes nothing, a no-slots notice is shown and the unit drops at this
                        // object's position.
                        GameControllerSecond.hotbar.m_HotbarContainer.TryAddItem(itemData, 1, out valueLeftToAdd);
                        if (valueLeftToAdd > 0) {
                            MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageItemData(cur_ComponentAdded[i].m_Components, 1));
                        }
                        else {
                            MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoMoreSlots), Values.NotificationValue.LOW_PRIORITY, true);
                            MonoSingleton<InventoryController>.Instance.dropItemInWorld(transform.position, itemData, 1);
                        }
                    }
                    canRemove = false;
                    // The cool-down is 2/Efectivity seconds, so Efectivity 2 allows one unit per
                    // second.
                    Invoke("CanRemove", 2f * (1f / Efectivity));
                    RemoveParts();
                    return;
                }

                // Reaching index 0 while it is empty means every later entry was empty too,
                // otherwise the loop would have returned, so the pile is used up.
                if (i == 0 && cur_ComponentAdded[i].m_ComonentsAmmount == 0) {
                    PickableItemsManager.Remove(this);
                    Destroy(gameObject);
                }
            }

        }
    }

    void RemoveParts() {
        Progres--;
        // Destroys the object at zero or below; otherwise it is added to PickableItemsManager
        // again.
        if (Progres <= 0) {
            PickableItemsManager.Remove(this);
            Destroy(gameObject);
        }
        else {
            PickableItemsManager.Add(this);
        }
    }


    /// <summary>
    /// Splits each component amount across the given pieces. All but the last get floored shares,
    /// and the last gets the rest; each piece then calls setStart.
    /// </summary>
    public static void setRSDynamic(GameObject[] RSDynamic, List<BuildingRequiredComponents> BRCList, float smogLevel = 0f) {




        // Counts, per component, the units already given to earlier pieces.
        int[] availableSpace = new int[BRCList.Count];
        float leftToDistribuate = 0;

        for (int i = 0; i < RSDynamic.Length - 1; i++) {
            ResourcesSourcesDynamic rsd = RSDynamic[i].GetComponent<ResourcesSourcesDynamic>();
            for (int j = 0; j < BRCList.Count; j++) {
                // For 10 units over 3 pieces, pieceShare is 3.33 and then 3.67 with the carry. The first
                // two pieces get 3 each and the last gets 4.
                float pieceShare = BRCList[j].m_ComonentsAmmount / (float)RSDynamic.Length + leftToDistribuate;

                // Caps a share that would exceed the units still unassigned for this component.
                if ((int)pieceShare > BRCList[j].m_ComonentsAmmount - availableSpace[j]) {
                    int valueMinus = (int)pieceShare - (BRCList[j].m_ComonentsAmmount - availableSpace[j]);
                    if (pieceShare - valueMinus >= 1) {
                        BuildingRequiredComponents brc = new BuildingRequiredComponents(BRCList[j].m_Components, (int)pieceShare - valueMinus);
                        availableSpace[j] += (int)pieceShare - valueMinus;
                        rsd.m_RequiredComponents.Add(brc);

                    }
                    // The dropped fraction is carried into the next share computed, whether that
                    // is for the next component or the next piece.
                    leftToDistribuate = pieceShare - ((int)pieceShare - valueMinus);

                }
                else {
                    if (pieceShare >= 1) {
                        BuildingRequiredComponents brc = new BuildingRequiredComponents(BRCList[j].m_Components, (int)pieceShare);
                        availableSpace[j] += (int)pieceShare;
                        rsd.m_RequiredComponents.Add(brc);
                    }

                    leftToDistribuate = pieceShare - (int)pieceShare;

                }
            }
            rsd.setStart();
        }

        //set last objects

        int IndexLast = RSDynamic.Length - 1;
        ResourcesSourcesDynamic RSDLast = RSDynamic[IndexLast].GetComponent<ResourcesSourcesDynamic>();

        for (int i = 0; i < BRCList.Count; i++) {
            // The last piece gets exactly what earlier pieces left, so the totals always match
            // BRCList.
            int value = BRCList[i].m_ComonentsAmmount - availableSpace[i];
            if (value > 0) {
                BuildingRequiredComponents brc = new BuildingRequiredComponents(BRCList[i].m_Components, value);
                RSDLast.m_RequiredComponents.Add(brc);

            }
        }

        RSDLast.setStart();
    }


    void Start() {
        // Collects crack detectors, including those on inactive children, and calls each one's
        // Awake directly.
        GetComponentsInChildren(true, cracksSDs);
        foreach (CracksShaderDetector oneCSD in cracksSDs)

        {
            oneCSD.Awake();

        }
        // While saved data is loading, registration is skipped.
        if (!DataManager.isLoadData) {
            PickableItemsManager.Add(this);
        }
    }

    public void manageSmog(float param) {
        if (cracksSDs.Count > 0)
            foreach (CracksShaderDetector oneCSD in cracksSDs) {
                oneCSD.setSmogProcentage(param);

            }
    }

    public string GetTranslationName() {
        return Language.Get(KeyTranslation.Scrap);
    }

    [ContextMenu("DestroyInstant")]
    public void DestroyInstant() {
        // With Progres at zero, RemoveParts takes it below zero and destroys the object.
        Progres = 0;

        RemoveParts();
    }
}


/// <summary>
/// Save record for one pile: prefab name, position, rotation and remaining units.
/// </summary>
public class ResourcesSourcesDynamicES2 {
    public string itemID;
    public CordsES2 position;
    public Vector3 euler;
    public int[] resourcesValue;

    public ResourcesSourcesDynamicES2() {

    }

    public ResourcesSourcesDynamicES2(ResourcesSourcesDynamic item) {
        // Removes the suffix Unity adds to instantiated objects, leaving the prefab name.
        itemID = item.gameObject.name.Replace("(Clone)", "");
        position = new CordsES2(StandardCords.GetCordsPosition(item.gameObject.transform.position));
        euler = item.gameObject.transform.rotation.eulerAngles;
        List<int> resource = new List<int>();
        // Stores flat id/amount pairs for non-empty entries only. Entries (Id 7, 3) and (Id 9, 0)
        // give [7, 3].
        for (int i = 0; i < item.cur_ComponentAdded.Count; i++) {
            if (item.cur_ComponentAdded[i].m_ComonentsAmmount > 0) {
                resource.Add(item.cur_ComponentAdded[i].m_Components.Id);
                resource.Add(item.cur_ComponentAdded[i].m_ComonentsAmmount);
            }

        }
        resourcesValue = resource.ToArray();

    }
}
