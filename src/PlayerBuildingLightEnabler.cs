/*
 * Switches building room lights as the local player moves indoors. A loop started on
 * GameControllerSecond first waits for any save load to finish. Then, every 0.1 s while the player
 * is inside, it finds the building piece overhead by raycast and asks that piece and the pieces
 * attached through its room sockets to light. It also turns off pieces that are no longer
 * adjacent. Outside, the loop polls each second and disables every lit piece. actualPieceParams
 * and neightbourPieceParams hold the lit set between ticks, and
 * RegenerateLightAfterPowerSectionUpdate refreshes that same set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

public class PlayerBuildingLightEnabler : MonoSingleton<PlayerBuildingLightEnabler>
{
    /// <summary>
    /// Pieces currently lit as neighbours of actualPieceParams.
    /// </summary>
    protected List<PieceParameters> neightbourPieceParams = new List<PieceParameters>();
    /// <summary>
    /// Neighbours of the newly entered piece, rebuilt only when the player moves from one piece to
    /// another. Entering from outside fills neightbourPieceParams instead and leaves this list as
    /// it was.
    /// </summary>
    protected List<PieceParameters> neightbourPieceParamsCache = new List<PieceParameters>();
    /// <summary>
    /// Starts true so a new game runs at once. CheckLight sets it false while a save is loading,
    /// and OnGameStarted sets it back.
    /// </summary>
    protected bool gameIsLoaded = true;

    /// <summary>
    /// Piece the player is in. It is kept when the raycast finds nothing and cleared when the
    /// player goes outside.
    /// </summary>
    protected PieceParameters actualPieceParams;
    public PieceParameters ActualPieceParams => actualPieceParams;

    public List<PieceParameters> NeightbourPieceParamsCache => neightbourPieceParamsCache;

    /// <summary>
    /// Set on each piece change, like actualPieceParams, but not cleared when the player goes
    /// outside.
    /// </summary>
    protected PieceParameters currentPieceParams;
    public PieceParameters CurrentPieceParams => currentPieceParams;

    private Coroutine checkLightCoroutine;

    private void Start()
    {
        // The loop runs on GameControllerSecond rather than on this component, so OnDestroy has to
        // stop it explicitly.
        checkLightCoroutine = MonoSingleton<GameControllerSecond>.Instance.StartCoroutine(CheckLight());
    }
    private void OnDestroy()
    {
        // The controller may already be destroyed during teardown, hence the existence check
        // before stopping.
        if (MonoSingleton<GameControllerSecond>.Instance && checkLightCoroutine != null)
        {
            MonoSingleton<GameControllerSecond>.Instance.StopCoroutine(checkLightCoroutine);
        }
    }

    /// <summary>
    /// Refreshes only the current piece and its lit neighbours; pieces outside that set are left
    /// alone.
    /// </summary>
    public void RegenerateLightAfterPowerSectionUpdate(SingleSectionManager section)
    {
        if(!actualPieceParams)
        { 
            // if player is not inside building
            return;
        }

        actualPieceParams.UpdateLightsOnCondition(section);
        foreach (PieceParameters pieceParameters in neightbourPieceParams)
        {
            pieceParameters.UpdateLightsOnCondition(section);
        }
    }

    public void OnGameStarted()
    {
        gameIsLoaded = true;
    }

    public PieceParameters GetRaycastedPiece()
    {
        // Casts 50 units straight up against layer 8 only. The nearest hit with a PieceParameters in
        // its parents is returned.
        int hitCount = Physics.RaycastNonAlloc(GameController.LocalPlayer.transform.position, Vector3.up, GameControllerSecond.MemoryBuffer.RaycastHit, 50f, 1 << 8, QueryTriggerInteraction.Ignore);

        // RaycastNonAlloc returns hits in no particular order, so the nearest is chosen by
        // comparing distances. The result is null when no hit has a PieceParameters.
        PieceParameters nearest = null;
        float nearestDistance = float.MaxValue;
        for (int i = 0; i < hitCount; i++)
        {
            RaycastHit hit = GameControllerSecond.MemoryBuffer.RaycastHit[i];
            PieceParameters p = hit.collider.GetComponentInParent<PieceParameters>();

            if (p != null && hit.distance < nearestDistance)
            {
                nearest = p;
                nearestDistance = hit.distance;
            }
        }

        return nearest;
    }

    IEnumerator CheckLight()
    {
        // While a save is loading, the loop waits for OnGameStarted before touching any lights.
        if (DataManager.isLoadData)
        {
            gameIsLoaded = false;
        }
        while (!gameIsLoaded)
        {
            yield return null;
        }

        while (true)
        {
            if (actualPieceParams != null)
            {
                // Reports 0.1 s of stay time per tick whenever a piece is held, matching the
                // indoor wait. The first outdoor tick after leaving still reports it.
                MonoSingleton<GameEvents>.Instance.CallOnBuldinStayTime(actualPieceParams.BuildingPiece.Name, 0.1f);
            }

            if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
            {
                PieceParameters p = GetRaycastedPiece();

                if (actualPieceParams != null)
                {
                    // Moving between two pieces diffs the old lit set against the new one, so
                    // lights that stay on are not toggled. Example: moving from A, with neighbours
                    // B and C, into B, with neighbours A and D, disables C. A stays lit as B's
                    // neighbour, D is enabled, and B is skipped because it was already lit as A's
                    // neighbour.
                    if (p != null && p != actualPieceParams)
                    {
                        neightbourPieceParamsCache.Clear();

                        // Only the first attached socket of each room socket is followed, and
                        // empty or null entries are skipped.
                        foreach (Socket s in p.RoomHandler.Sockets)
                        {
                            if (s.attachedSocked.Count > 0 && s.attachedSocked[0] != null)
                            {
                                if (s.attachedSocked[0].Piece.pieceParameters)
                                {
                                    neightbourPieceParamsCache.Add(s.attachedSocked[0].Piece.pieceParameters);
                                }
                            }
                        }

                        currentPieceParams = p;

                        //Disable lights
                        foreach (PieceParameters pieceParameters in neightbourPieceParams)
                        {
                            // Pieces marked AlwaysLightOn are never turned off here, only when the
                            // player goes outside.
                            if (pieceParameters != p)
                            {
                                if (!neightbourPieceParamsCache.Contains(pieceParameters) && !pieceParameters.AlwaysLightOn)
                                {
                                    pieceParameters.disableLights();
                                }
                            }
                        }

                        if (!neightbourPieceParamsCache.Contains(actualPieceParams))
                        {
                            if (!actualPieceParams.AlwaysLightOn)
                            {
                                actualPieceParams.disableLights();
                            }
                        }

                        //Enable lights
                        foreach (PieceParameters pieceParameters in neightbourPieceParamsCache)
                        {
                            if (pieceParameters != actualPieceParams)
                            {
                                if (!neightbourPieceParams.Contains(pieceParameters))
                                {
                                    pieceParameters.EnableLightsOnCondition();
                                }
                            }
                        }

                        // p is enabled only if it was not already lit as a neighbour.
                        if (!neightbourPieceParams.Contains(p))
                        {
                            p.EnableLightsOnCondition();
                        }

                        // The new neighbour set becomes the lit set for the next tick's
                        // comparison.
                        neightbourPieceParams.Clear();
                        neightbourPieceParams.AddRange(neightbourPieceParamsCache);

                        MonoSingleton<GameEvents>.Instance.CallOnBuildingEnter(p.BuildingPiece.Name);
                        MonoSingleton<GameEvents>.Instance.CallOnPlayerInPieceParametersChange(p);
                    }
                }
                else
                {
                    // First piece since coming in: neightbourPieceParams was emptied on the way
                    // out, so it is filled here and everything is enabled without a diff.
                    if (p != null)
                    {
                        foreach (Socket s in p.RoomHandler.Sockets)
                        {
                            if (s.attachedSocked.Count > 0 && s.attachedSocked[0] != null)
                            {
                                if (s.attachedSocked[0].Piece.pieceParameters)
                                {
                                    neightbourPieceParams.Add(s.attachedSocked[0].Piece.pieceParameters);
                                }
                            }
                        }
                        currentPieceParams = p;
                        p.EnableLightsOnCondition();
                        foreach (PieceParameters pieceParameters in neightbourPieceParams)
                        {
                            pieceParameters.EnableLightsOnCondition();
                        }

                        MonoSingleton<GameEvents>.Instance.CallOnBuildingEnter(p.BuildingPiece.Name);
                        MonoSingleton<GameEvents>.Instance.CallOnPlayerInPieceParametersChange(p);
                    }
                }

                // p can be null when no piece is above the player; the current piece is then
                // kept.
                if (p != null)
                {
                    actualPieceParams = p;
                }

                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                // Outside, every lit piece is disabled, including AlwaysLightOn ones. The lit set
                // is then reset, so the next entry takes the first-entry branch.
                if (actualPieceParams != null)
                {
                    actualPieceParams.disableLights();
                }

                foreach (PieceParameters pieceParameters in neightbourPieceParams)
                {
                    if (pieceParameters != null)
                    {
                        pieceParameters.disableLights();
                    }
                }

                actualPieceParams = null;
                neightbourPieceParams.Clear();

                yield return new WaitForSeconds(1f);
            }
        }
    }
}
