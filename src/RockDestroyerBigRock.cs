/*
 * Handles the large rock variant of the final rock destroyer: on start it replays the mined state
 * stored in the environment save, it applies damage until the rock breaks, and it records the
 * break. The special flag marks rocks that also notify their damager and spawn loot when they
 * break. Special rocks are saved and restored under their own identifier instead of the mined one.
 * What happens to a broken rock depends on co-op state: the co-op rock manager is told, the object
 * is destroyed locally, or the server hides it and has its controller recheck its small rocks.
 */
using Evlemex.OccupyMars.MarsCoop;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class RockDestroyerBigRock : RockDestroyerFinal
{
    /// <summary>
    /// Special rocks are saved under SpecialDestroyedSaveIdentifier and are removed on load only
    /// when that fact exists.
    /// </summary>
    public bool special;

    protected string SpecialDestroyedSaveIdentifier { get { return "RockFinalPartSpecialDestroyed"; } }

    protected override void HandleLoadingSaveOnStart()
    {
        // Without the game controller there is no save data to read.
        if (GameControllerSecond.Instance == null)
        {
            return;
        }

        if (GameControllerSecond.Instance.EnvironmentDataSaveHelper.Exists(this, saveIdentifier: MinedSaveIdentifier))
        {
            // Replays mining for a rock the save marks as mined; only ordinary rocks are then
            // removed, and special ones wait for their own fact below.
            OnMined(EntityEventHandler.DamageType.Natural);

            if (!special)
            {
                Destroy(gameObject);

                // Destroy is deferred to the end of the frame, so this transform still counts as a
                // child here; a parent whose only child is this rock is removed as well.
                if (transform.parent != null)
                {
                    if (transform.parent.childCount == 0 || ((transform.parent.childCount == 1) && (transform.parent.GetChild(0) == transform)))
                    {
                        Debug.LogError("RockDestroyerBigRock HandleLoadingSaveOnStart Destroy parent GO");
                        Destroy(transform.parent.gameObject);
                    }
                }
            }
        }

        if (special && GameControllerSecond.Instance.EnvironmentDataSaveHelper.Exists(this, saveIdentifier: SpecialDestroyedSaveIdentifier))
        {
            Destroy(gameObject);
        }

        // A saved detached tag also replays mining, whether or not the checks above already did.
        if (GameControllerSecond.Instance.EnvironmentDataSaveHelper.Exists(GetDetachedSaveTag()))
        {
            OnMined(EntityEventHandler.DamageType.Natural);
        }
    }

    protected override void ApplyBaseDMG(float _damage, EntityEventHandler.DamageType damageType, Evlemex.OccupyMars.Explosions.IRockDamager rockDamager)
    {
        Debug.Log("RockDestroyerBigRock ApplyBaseDMG " + _damage);

        // The break check uses the value after this hit, but HP is lowered only at the end; for
        // example, HP 100 and damage 150 break the rock and leave HP at -50.
        if (HP - _damage <= 0)
        {
            OnMined(damageType, rockDamager);

            if(special)
            {
                if(rockDamager != null)
                {
                    rockDamager.OnRockMined(this, damageType);
                }
                GetComponent<MineableObject>()?.Spown(1, 1);
            }
            SpawnParticles();
            if (UseSave)
            {
                SaveAsDestroyed();
            }
            // A client-side rock reports its break to the co-op rock manager, with its starting
            // coordinates if known. A single-player game that is not in batch mode destroys the
            // rock. Any other case, such as a batch-mode server, hides it through the server rock
            // manager and lets the controller recheck its small rocks.
            if (MarsCoopManager.CoopActive && MarsCoopManager.Instance.RockManagerCoop != null && !controller.SpawnedOnServer)
            {
                MarsCoopManager.Instance.RockManagerCoop.OnDestroyedRockSelf(this, startingPosition != null ? startingPosition.Value.position : transform.position);
            }
            else if(!Application.isBatchMode && !MarsCoopManager.CoopActive)
            {
                Destroy(gameObject);
            }
            else
            {
                MarsCoopServerManager.Instance.RockManagerCoop.DisableRockChild(controller.gameObject, IndexOfParent);
                gameObject.SetActive(false);
                controller.CheckSmallRocksActivity();
            }
        }

        HP -= _damage;
    }

    internal override void SaveAsDestroyed()
    {
        if (GameControllerSecond.Instance == null)
        {
            return;
        }
        // Special and ordinary rocks write different facts, matching the two separate checks made
        // when loading.
        if (special)
        {
            GameControllerSecond.Instance.EnvironmentDataSaveHelper.SaveFact(this, saveIdentifier: SpecialDestroyedSaveIdentifier);
        }
        else
        {
            GameControllerSecond.Instance.EnvironmentDataSaveHelper.SaveFact(this, saveIdentifier: MinedSaveIdentifier);
        }
    }

    private void SpawnParticles()
    {
        // Batch mode runs without rendering, so no particles are spawned there.
        if(Application.isBatchMode)
        {
            return;
        }
        if (transform.GetComponent<RockParticleSpawner>() != null)
        {
            transform.GetComponent<RockParticleSpawner>().SpawnParticles();
        }
    }
}
