/*
 * Mines a rock one hit at a time, using a health value kept in a float shader property on its
 * renderers' materials. Detect must run before any hits: it computes how many hits make a stage,
 * restores saved health and subscribes to the save event. Each hit lowers health by 1 and
 * schedules a save, and every full stage swaps in the next collider mesh and spawns a rover rock
 * at the hit point. At zero health the renderers and collider are turned off. Health is stored
 * with ES2 under a key built from the grandparent's name and the position.
 */
using System.Collections;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.Core;
using Zenject;

public class RockDestroyer2 : InteractableObject
{
    public RockResources resources;
    public MeshRenderer[] materials;

    public Mesh[] colliders;

    [Header("Skała dla łazika")]
    public GameObject roverRock;

    [Header("Pickable")]
    public LootItem[] m_Loot = null;
    MeshCollider _meshCollider;

    /// <summary>
    /// Number of hits per collider stage. It is computed with integer division, so 3 colliders give
    /// 33 rather than 33.3, and an empty array throws.
    /// </summary>
    float step;
    string id;

    /// <summary>
    /// currCollider indexes colliders; currentStep counts hits since the last stage change.
    /// </summary>
    int currCollider;
    int currentStep;

    bool isLoaded = false;
    bool needSave = false;
    KeyTranslation translateKey;

    bool corutineDisable = false;

    public void Detect()
    {
        // isLoaded makes setup and subscription happen once, while translateKey is refreshed on
        // every call.
        if (!isLoaded)
        {
            DataManager.OnSaveData += saveRock;
            isLoaded = true;
            _meshCollider = GetComponent<MeshCollider>();
            step = 100 / colliders.Length;
            id = transform.parent.parent.name + " " + transform.position.ToString();
            if (ES2.Exists("EnviroData?tag=" + id))
            {

                float savedHealth = ES2.Load<float>("EnviroData?tag=" + id);

                // A saved 0 means fully mined, so everything is hidden without spawning anything.
                // currentStep is not restored, so hit counting restarts at 0.
                if (savedHealth == 0)
                {
                    for (int i = 0; i < materials.Length; i++)
                    {
                        materials[i].gameObject.SetActive(false);
                    }
                    _meshCollider.enabled = false;
                }
                else
                {

                    ChangeMaterials(savedHealth);

                    SetColliders(savedHealth);
                }


            }
        }

        this.translateKey = this.resources.GetKeyTranslationByRockResource();
    }

    public void applyDamage(float _damage, Vector3 hitPoint, Quaternion hitRotation)
    {
        // Health is read from the first material only; ChangeMaterials keeps all of them equal.
        if (materials[0].material.GetFloat("_Zycie") > 0)
        {
            needSave = true;
            ChangeMaterials(materials[0].material.GetFloat("_Zycie") - 1f);
            // Restarting the 15 second timer on every hit saves once after the hits stop, unless
            // the save event writes sooner.
            CancelInvoke("saveRock");
            Invoke("saveRock", 15f);
            currentStep++;
            // After step hits (33 with 3 colliders) the next mesh is used. Past the last index the
            // mesh stays the same, but rocks still spawn.
            if (currentStep >= step)
            {
                currentStep = 0;
                currCollider++;
                if (currCollider < colliders.Length)
                {
                    _meshCollider.sharedMesh = colliders[currCollider];
                }
                SpownRockStats(hitPoint, hitRotation);
            }
        }
        else
        {
            // corutineDisable stops repeated hits at zero from starting Disable again.
            if (!corutineDisable)
                StartCoroutine(Disable());
        }
    }
    void ChangeMaterials(float value)
    {
        for (int i = 0; i < materials.Length; i++)
        {
            materials[i].material.SetFloat("_Zycie", value);
        }
    }
    void SetColliders(float value)
    {
        // Walks down from 100 by step while the next threshold is still above value. With step 33
        // and value 50 it passes 67 and stops before 34, giving collider 1. The index never goes
        // past the last one.
        float threshold = 100;
        while (threshold - step > value)
        {
            threshold -= step;
            if (currCollider < colliders.Length - 1)
            {
                currCollider++;
            }
        }
        _meshCollider.sharedMesh = colliders[currCollider];
    }
    
    void SpownRockStats(Vector3 spawnPosition, Quaternion spawnRotation)
    {
        GameObject _roverRock = (GameObject)Instantiate(roverRock,
            spawnPosition,
            spawnRotation);

        RockStats _rockStast = _roverRock.GetComponentInChildren<RockStats>();
        _rockStast.init(this);
    }


    /// <summary>
    /// Writes only if there has been a hit since the last save; errors are logged rather than
    /// thrown.
    /// </summary>
    void saveRock()
    {
        try
        {
            if (needSave)
            {
                needSave = false;
                ES2.Save<float>(materials[0].material.GetFloat("_Zycie"), "EnviroData?tag=" + id);
            }
        }catch(System.Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            return;

        // The base always receives allowInteraction true, while the message uses the real value.
        base.OnRaycastStart(player, allowInteraction: true);

        GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
        GameController.Crossair.listOfMessages[0].SetText(Language.Get(this.translateKey) + " " + Language.Get(KeyTranslation.Ore).ToLower());
    }

    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            return;

        base.OnRaycastUpdate(player, allowInteraction);
        GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
    }

    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        base.OnRaycastEnd(player);
        GameController.Crossair.listOfMessages[0].Toggle(false, false);
    }

    IEnumerator Disable()
    {
        corutineDisable = true;
        // Waits the same two physics steps as RockDestroyer before hiding the renderers and
        // disabling the collider.
        gameObject.layer = 8;
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        for (int i = 0; i < materials.Length; i++)
        {
            materials[i].gameObject.SetActive(false);
        }
        _meshCollider.enabled = false;
    }
    private void OnDestroy()
    {
        // Removes the handler added in Detect so the save event no longer calls it after
        // destruction.
        DataManager.OnSaveData -= saveRock;
    }
}
