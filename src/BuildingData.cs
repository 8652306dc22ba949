/*
 * Keeps a static, in-memory queue of building save records, writes them to ES2 save files when
 * asked, and rebuilds buildings from those files when a game loads. CreateData and
 * CreateDataInside add or refresh one record per building ID and raise the needSave flag.
 * DeleteData and DeleteDataInside drop a queued record and the stored tag, and save flushes both
 * queues. Load and LoadIntroNewSystem are coroutines that run three passes in order: free-standing
 * pieces from the "BuildingData" file, then the socket links between them, then pieces placed
 * inside other pieces from "BuildingInsideData". The inside pass looks up parents by ID, so it
 * must come after the outside pieces exist, and the shared progress field reports how far the
 * passes have got.
 */
using System.Collections;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.Collections.Generic;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.Building;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

public class BuildingData : MonoBehaviour
{
    /// <summary>
    /// Fraction of load work done, written by both load coroutines and the spawn helpers. The
    /// denominator counts each outside record twice (spawn pass and socket pass) and each inside
    /// record once.
    /// </summary>
    private static float progress;

    /// <summary>
    /// Records queued since the last save, at most one per dataID, because CreateData updates a
    /// matching entry in place instead of adding another.
    /// </summary>
    private static List<BuildingDataSocketsES2> dataToSave = new();
    /// <summary>
    /// Same queue for pieces placed inside another piece, keyed by their own ID rather than the
    /// parent's.
    /// </summary>
    private static List<BuildingDataInsideES2> dataToSaveInside = new();

    /// <summary>
    /// Raised by the Create methods and cleared by save and by both load coroutines; save writes
    /// nothing while it is false.
    /// </summary>
    private static bool needSave;

    /// <summary>
    /// Time budget in milliseconds for the socket-linking passes. It is compared against timer
    /// before yielding a frame.
    /// </summary>
    private static int maxTimePerFrame = 10;
    /// <summary>
    /// Shared stopwatch, restarted each time a socket pass yields, so the budget is measured per
    /// frame.
    /// </summary>
    private static Stopwatch timer = new();

    /// <summary>
    /// Empties both queues without writing anything. The load coroutines call it at the end, so
    /// anything queued before or during the load is dropped.
    /// </summary>
    public static void ClearSaveData()
    {
        dataToSave.Clear();
        dataToSaveInside.Clear();
    }

    /// <summary>
    /// Queues or refreshes the save record for a free-standing piece. For example, calling it twice
    /// with id 7 leaves one entry holding the values from the second call.
    /// </summary>
    public static void CreateData(int id, Transform _buildingTrans, Color buildingColor)
    {
        // No records are kept during the tutorial. The first operand makes the check false when no
        // TipsController instance exists, so the second operand is never read on a missing object.
        if (MonoSingleton<Evlemex.OccupyMars.UI.Tips.TipsController>.Instance && MonoSingleton<Evlemex.OccupyMars.UI.Tips.TipsController>.Instance.inTutorial)
        {
            return;
        }

        if (!needSave)
        {
            needSave = true;
        }

        // Linear scan keyed on dataID only; the transform and color are refreshed from the
        // arguments, not compared.
        for (var i = 0; i < dataToSave.Count; i++)
        {
            if (dataToSave[i].dataID == id)
            {
                dataToSave[i].UpdateValues(id, _buildingTrans, buildingColor);
                return;
            }
        }

        dataToSave.Add(new BuildingDataSocketsES2(id, _buildingTrans, buildingColor));

    }

    /// <summary>
    /// Inside counterpart of CreateData. The parent piece is handed to the record's constructor or
    /// UpdateValues along with the transform and color.
    /// </summary>
    public static void CreateDataInside(int id, Transform _buildingTrans, BuildingPiece insideWho, Color buildingColor)
    {
        // The tutorial flag is reached through GameControllerSecond's TipsController reference, so
        // the GameControllerSecond instance must exist whenever this is called.
        if (MonoSingleton<GameControllerSecond>.Instance.TipsController && MonoSingleton<GameControllerSecond>.Instance.TipsController.inTutorial)
        {
            return;
        }

        if (!needSave)
        {
            needSave = true;
        }

        for (var i = 0; i < dataToSaveInside.Count; i++)
        {
            if (dataToSaveInside[i].dataID == id)
            {
                dataToSaveInside[i].UpdateValues(id, _buildingTrans, insideWho, buildingColor);
                return;
            }
        }

        dataToSaveInside.Add(new BuildingDataInsideES2(id, _buildingTrans, insideWho, buildingColor));
    }

    /// <summary>
    /// Removes the first queued inside record that compareNotFull matches for this id and
    /// transform. It then deletes the stored tag for that record's dataID, or for id itself when
    /// nothing matched. For example, with no queued match and id 12, the tag
    /// "BuildingInsideData?tag=12" is deleted if it exists. needSave is left as it was.
    /// </summary>
    public static void DeleteDataInside(int id, Transform _buildingTrans, GameObject insideWho)
    {
        if (MonoSingleton<Evlemex.OccupyMars.UI.Tips.TipsController>.Instance && MonoSingleton<Evlemex.OccupyMars.UI.Tips.TipsController>.Instance.inTutorial)
        {
            return;
        }

        var addToTag = "";
        for (var i = 0; i < dataToSaveInside.Count; i++)
        {
            if (dataToSaveInside[i].compareNotFull(id, _buildingTrans))
            {
                addToTag = dataToSaveInside[i].dataID.ToString();
                // Break right after RemoveAt, so only one record is removed and the shifted
                // indexes are never revisited.
                dataToSaveInside.RemoveAt(i);
                break;
            }
        }

        // An empty string here means no queued record matched.
        if (addToTag == "")
        {
            addToTag = id.ToString();
            if (ES2.Exists("BuildingInsideData?tag=" + addToTag))
            {
                ES2.Delete("BuildingInsideData?tag=" + addToTag);
            }
        }
        else
        {
            if (ES2.Exists("BuildingInsideData?tag=" + addToTag))
            {
                ES2.Delete("BuildingInsideData?tag=" + addToTag);
            }
        }

    }

    /// <summary>
    /// Same scheme as DeleteDataInside, applied to free-standing pieces in the "BuildingData" file.
    /// </summary>
    public static void DeleteData(int id, Transform _buildingTrans)
    {
        if (MonoSingleton<Evlemex.OccupyMars.UI.Tips.TipsController>.Instance && MonoSingleton<Evlemex.OccupyMars.UI.Tips.TipsController>.Instance.inTutorial)
        {
            return;
        }

        var addToTag = "";
        for (var i = 0; i < dataToSave.Count; i++)
        {
            if (dataToSave[i].compareNotFull(id, _buildingTrans))
            {
                addToTag = dataToSave[i].dataID.ToString();
                dataToSave.RemoveAt(i);
                break;
            }
        }

        if (addToTag == "")
        {
            addToTag = id.ToString();
            if (ES2.Exists("BuildingData?tag=" + addToTag))
            {
                ES2.Delete("BuildingData?tag=" + addToTag);
            }
        }
        else
        {
            if (ES2.Exists("BuildingData?tag=" + addToTag))
            {
                ES2.Delete("BuildingData?tag=" + addToTag);
            }
        }


    }

    /// <summary>
    /// Writes each queued record under a tag equal to its dataID, so a later save of the same ID
    /// goes to the same tag.
    /// </summary>
    public static void save()
    {
        if (!needSave) return;

        for (var i = 0; i < dataToSave.Count; i++)
        {
            ES2.Save(dataToSave[i], "BuildingData?tag=" + dataToSave[i].dataID);
        }

        for (var i = 0; i < dataToSaveInside.Count; i++)
        {
            ES2.Save(dataToSaveInside[i], "BuildingInsideData?tag=" + dataToSaveInside[i].dataID);
        }

        // Both queues are emptied after writing, so the next save writes only records queued after
        // this one.
        needSave = false;

        dataToSave.Clear();
        dataToSaveInside.Clear();
    }

    /// <summary>
    /// Load variant that first asks SaveIDManager for an existing piece with the saved ID and
    /// applies the saved scale, color, state and vitals to that piece. Only when no piece is found
    /// does it fall back to spawning from Resources, as Load does. The three passes and the
    /// progress formula are the same as in Load.
    /// </summary>
    public static IEnumerator LoadIntroNewSystem()
    {
        string[] tagsBD;
        // LoadAll reads the whole file only to list its tags. A missing file gives an empty tag
        // array, so the matching pass runs zero times.
        if (ES2.Exists("BuildingData"))
        {
            var dataLoadBD = ES2.LoadAll("BuildingData");
            tagsBD = dataLoadBD.GetTags();
        }
        else
        {
            tagsBD = new string[0];
        }

        string[] tagsBDI;

        if (ES2.Exists("BuildingInsideData"))
        {
            var dataLoadBDI = ES2.LoadAll("BuildingInsideData");
            tagsBDI = dataLoadBDI.GetTags();
        }
        else
        {
            tagsBDI = new string[0];
        }


        // Arrays parallel to tagsBD by index i. createdBD[i] stays null for any record that was
        // neither found nor spawned, and the socket pass skips those.
        var dataLoadedBD = new BuildingDataSocketsES2[tagsBD.Length];
        var createdBD = new GameObject[tagsBD.Length];

        for (var i = 0; i < tagsBD.Length; i++)
        {
            dataLoadedBD[i] = ES2.Load<BuildingDataSocketsES2>("BuildingData?tag=" + tagsBD[i]);
            var bp = MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetBuildingOfID(dataLoadedBD[i].dataID);
            if (bp)
            {
                // The saved lossyScale value is written to localScale.
                bp.transform.localScale = dataLoadedBD[i].lossyScale;
                createdBD[i] = bp.gameObject;
                bp.buildingColor = dataLoadedBD[i].buildingColor;
                var GV = bp.GetComponent<GenericVitals>();

                if (GV is PieceVitals)
                {
                    var PV = GV as PieceVitals;

                    // Device and container IDs are restored before the piece's build state is set.
                    PV.SetDevicesIdByLoad(dataLoadedBD[i]);
                    PV.SetContainersDataIdByLoad(dataLoadedBD[i]);
                }

                // Pieces with BuildStepByStep restore their own build stage. All others are set
                // straight to Builded, passing false as the second argument.
                if (bp.TryGetComponent<BuildStepByStep>(out var bsbs))
                {
                    bsbs.Load();
                }
                else
                {
                    bp.SetState(PieceState.Builded, false);
                }

                // Worked example: 3 outside and 2 inside records give a denominator of 3*2+2 = 8,
                // so after the first record progress is 1/8.
                progress = (i + 1f) / (tagsBD.Length * 2 + tagsBDI.Length);
                // Health and the vitals effects are applied one frame after the state change, and
                // each found piece costs one frame.
                yield return null;
                GV.Entity.Health.SetAndDontUpdate(dataLoadedBD[i].hp);

                if (GV is PieceVitals)
                {
                    var PV = GV as PieceVitals;
                    // Damage particles are only managed when the piece has any.
                    if (PV.damgeParticle.Length != 0)
                    {
                        PV.manageDamageParticle();
                    }

                    PV.manageCrackByHP();

                    PV.DirtLevel = dataLoadedBD[i].dirtLevel;
                    PV.manageDirt(dataLoadedBD[i].dirtLevel);

                    PV.iceLevel = dataLoadedBD[i].iceLevel;
                    PV.manageIce(dataLoadedBD[i].iceLevel);

                    PV.smogLevel = dataLoadedBD[i].smogLevel;
                    PV.manageSmog(dataLoadedBD[i].smogLevel);

                    if (PV is PieceParameters)
                    {
                        var PP = PV as PieceParameters;
                        // The internal fuse data is loaded only when the piece has a fuse panel of
                        // its own.
                        if (PP.PieceParametersFuseBox.FusePanel)
                        {
                            PP.PieceParametersFuseBox.FusePanel.LoadFuseData(dataLoadedBD[i].internalFuseBox);
                        }
                    }

                    // The external fuse data goes to the first plug of the hub the power device
                    // sits in, and only when that plug is a fused socket. The chained checks make
                    // sure each member exists before the next one is read.
                    if (PV.powerDevice &&
                        PV.powerDevice.inHub &&
                        PV.powerDevice.inHub.plugs.Count > 0 &&
                        PV.powerDevice.inHub.plugs[0] is PowerPlugSocketWithFuse)
                    {
                        (PV.powerDevice.inHub.plugs[0] as PowerPlugSocketWithFuse).FusePanel.LoadFuseData(dataLoadedBD[i].externalFuseBox);
                    }
                }
            }
            else
            {
                // No live piece has this ID, so the record is rebuilt from its prefab. If the
                // prefab is missing, createdBD[i] stays null.
                Debug.LogError("No object with ID found: " + dataLoadedBD[i].prefabName + " " + dataLoadedBD[i].dataID);

                // The first step fills createdBD[i] through ref. The second step runs one frame
                // later and only when the first step succeeded.
                if (SpawnBuildingPieceFromResourcesFirstStep(dataLoadedBD[i], ref createdBD[i], i, tagsBD, tagsBDI, out var spawned, out var GV))
                {
                    yield return null;
                    SpawnBuildingPieceFromResourcesSecondStepStep(spawned, dataLoadedBD[i], GV);
                }
            }
        }

        // Socket links are made in a separate pass after every outside piece exists, because a
        // socket can point at a piece that comes later in the tag list.
        for (var i = 0; i < tagsBD.Length; i++)
        {
            if (createdBD[i] != null)
            {
                var PP = createdBD[i].GetComponent<PieceParameters>();
                if (PP)
                {
                    for (var j = 0; j < dataLoadedBD[i].attachedSockets.Length; j++)
                    {
                        // -1 marks a socket with nothing attached.
                        if (dataLoadedBD[i].attachedSockets[j] != -1)
                        {
                            if (MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetBuildingOfID(
                                    dataLoadedBD[i].attachedSockets[j]))
                            {
                                var attachedTo = MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetBuildingOfID(
                                    dataLoadedBD[i].attachedSockets[j]).GetComponent<PieceParameters>();
                                // attachedSockets[j] holds the neighbour's ID and indexOfSocket[j]
                                // holds which of its sockets to use. For example,
                                // attachedSockets[2] = 15 and indexOfSocket[2] = 0 link this
                                // piece's socket 2 to socket 0 of piece 15.
                                PP.RoomHandler.Sockets[j].attachedSocked.Add(attachedTo.RoomHandler.Sockets[dataLoadedBD[i].indexOfSocket[j]]);
                                PP.RoomHandler.Sockets[j].howManyPieceIsPlaced++;

                                // The lock end is disabled only when both this piece and the first
                                // piece in the socket's list are Builded. attachedSocked[0] is the
                                // earliest link, which may not be the one just added.
                                if (PP.RoomHandler.Sockets[j].attachedSocked[0].Piece.State == PieceState.Builded && PP.BuildingPiece.State == PieceState.Builded)
                                {
                                    PP.RoomHandler.Sockets[j].DisableLockEnd();
                                }

                                // AttachedOn is overwritten for each linked socket, so it ends up
                                // as the neighbour found at the highest linked socket index.
                                PP.BuildingPiece.AttachedOn = attachedTo.BuildingPiece;
                            }
                        }
                    }
                }
                // Continuing the example with 3 outside and 2 inside records: after index 0 of
                // this pass, progress is (1+3)/8 = 0.5.
                progress = (i + 1f + tagsBD.Length) / (tagsBD.Length * 2 + tagsBDI.Length);
                // The pass yields a frame only when the budget has run out, so a fast pass can
                // link many pieces in one frame.
                if (timer.ElapsedMilliseconds > maxTimePerFrame)
                {
                    yield return null;
                    timer.Restart();
                }
            }
        }

        // Room data is rebuilt after all socket links exist and before any inside piece is
        // attached.
        BuildingRoomSelector.Instance.BuildingRoomSaveLoadHandler.OnLoad();


        // Third pass: pieces placed inside other pieces. Their parents must already be registered
        // by ID from the passes above.
        for (var i = 0; i < tagsBDI.Length; i++)
        {
            var dataLoaded = ES2.Load<BuildingDataInsideES2>("BuildingInsideData?tag=" + tagsBDI[i]);
            var bp = MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetBuildingOfID(dataLoaded.dataID);

            if (bp)
            {
                bp.transform.localScale = dataLoaded.lossyScale;
                // Uses 2f so the division is done in floats. Example with 3 outside and 2 inside
                // records: index 0 gives (1+6)/8 = 0.875.
                progress = (i + 1f + tagsBD.Length * 2) / (tagsBD.Length * 2f + tagsBDI.Length);
                // If the parent ID is unknown, the error is logged and the found piece keeps its
                // current parent, state and vitals.
                if (!MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetBuildingOfID(dataLoaded.insideWhoID))
                {
                    Debug.LogError("__Building_INSIDEWHO_DONT_EXIST " + dataLoaded.insideWhoID);
                }
                else
                {
                    var insideWho = MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetBuildingOfID(dataLoaded.insideWhoID);
                    // The piece is reparented under its container so it follows the container's
                    // transform.
                    bp.transform.parent = insideWho.transform;
                    var buildingPanel = bp.GetComponent<BuildingPanel>();
                    if (buildingPanel)
                    {
                        var parentPiece = insideWho.GetComponent<BuildingPiece>();
                        // A building panel takes its LODs from the parent piece and is registered
                        // with the parent's PieceParameters.
                        buildingPanel.setLods(parentPiece);
                        parentPiece.GetComponent<PieceParameters>().addBuildingPanel(buildingPanel);
                    }

                    bp.GetComponent<BuildingPiece>().AttachedOn = insideWho.GetComponent<BuildingPiece>();

                    if (bp.GetComponent<PieceVitals>() != null)
                    {
                        var PV = bp.GetComponent<PieceVitals>();

                        PV.SetDevicesIdByLoad(dataLoaded);
                        PV.SetContainersDataIdByLoad(dataLoaded);
                    }

                    if (bp.TryGetComponent<BuildStepByStep>(out var bsbs))
                    {
                        bsbs.Load();
                    }
                    else
                    {
                        bp.GetComponent<BuildingPiece>().SetState(PieceState.Builded, false);
                    }

                    yield return null;
                    bp.GetComponent<GenericVitals>().Entity.Health.SetAndDontUpdate(dataLoaded.hp);
                    if (bp.GetComponent<PieceVitals>() != null)
                    {
                        var PV = bp.GetComponent<PieceVitals>();
                        if (PV.damgeParticle.Length != 0)
                        {
                            PV.manageDamageParticle();
                        }
                        PV.manageCrackByHP();

                        PV.DirtLevel = dataLoaded.dirtLevel;
                        PV.manageDirt(dataLoaded.dirtLevel);

                        PV.iceLevel = dataLoaded.iceLevel;
                        PV.manageIce(dataLoaded.iceLevel);

                        PV.smogLevel = dataLoaded.smogLevel;
                        PV.manageSmog(dataLoaded.smogLevel);

                        // Props flagged with addToPieceVitalsList are added to the parent's
                        // interior object list.
                        if (PV is PropVitals && PV.addToPieceVitalsList)
                        {
                            insideWho.pieceParameters.AddInteriorObject(PV as PropVitals);
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("No object with ID found: " + dataLoaded.prefabName + " " + dataLoaded.dataID);

                if (SpawnBuildingPieceInsideFromResourcesFirstStep(dataLoaded, i, tagsBD, tagsBDI, out var spawned, out var insideWho, out var GV))
                {
                    yield return null;
                    SpawnBuildingPieceInsideFromResourcesSecondStepStep(spawned, insideWho, dataLoaded, GV);
                }


            }
        }

        // Clears the flag and the queues, so nothing queued during loading is written by the next
        // save.
        needSave = false;
        ClearSaveData();
    }

    /// <summary>
    /// Rebuilds every saved piece from its prefab without looking for an existing one, using the
    /// same three passes as LoadIntroNewSystem, and sets progress to 1 at the end.
    /// </summary>
    public static IEnumerator Load()
    {
        string[] tagsBD;
        if (ES2.Exists("BuildingData"))
        {
            var dataLoadBD = ES2.LoadAll("BuildingData");
            tagsBD = dataLoadBD.GetTags();
        }
        else
        {
            tagsBD = new string[0];
        }

        string[] tagsBDI;

        if (ES2.Exists("BuildingInsideData"))
        {
            var dataLoadBDI = ES2.LoadAll("BuildingInsideData");
            tagsBDI = dataLoadBDI.GetTags();
        }
        else
        {
            tagsBDI = new string[0];
        }


        var dataLoadedBD = new BuildingDataSocketsES2[tagsBD.Length];
        var createdBD = new GameObject[tagsBD.Length];

        for (var i = 0; i < tagsBD.Length; i++)
        {
            dataLoadedBD[i] = ES2.Load<BuildingDataSocketsES2>("BuildingData?tag=" + tagsBD[i]);
            // A missing prefab leaves createdBD[i] null, and no frame is spent on that record.
            if (SpawnBuildingPieceFromResourcesFirstStep(dataLoadedBD[i], ref createdBD[i], i, tagsBD, tagsBDI, out var spawned, out var GV))
            {
                yield return null;
                SpawnBuildingPieceFromResourcesSecondStepStep(spawned, dataLoadedBD[i], GV);
            }
        }

        for (var i = 0; i < tagsBD.Length; i++)
        {
            if (createdBD[i])
            {
                var PP = createdBD[i].GetComponent<PieceParameters>();
                if (PP)
                {
                    for (var j = 0; j < dataLoadedBD[i].attachedSockets.Length; j++)
                    {
                        if (dataLoadedBD[i].attachedSockets[j] != -1)
                        {
                            if (MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetBuildingOfID(
                                    dataLoadedBD[i].attachedSockets[j]))
                            {
                                var attachedTo = MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetBuildingOfID(
                                    dataLoadedBD[i].attachedSockets[j]);

                                var attachedToPP = attachedTo.GetComponent<PieceParameters>();

                                if (attachedToPP)
                                {
                                    // A negative socket index is logged and that socket is
                                    // skipped; continue moves on to the next socket of the same
                                    // piece.
                                    if (dataLoadedBD[i].indexOfSocket[j] < 0)
                                    {
                                        UnityEngine.Debug.LogError($"wrong indexOfSocket: {dataLoadedBD[i].indexOfSocket[j]}");
                                        continue;
                                    }
                                    PP.RoomHandler.Sockets[j].attachedSocked.Add(attachedToPP.RoomHandler.Sockets[dataLoadedBD[i].indexOfSocket[j]]);
                                    PP.RoomHandler.Sockets[j].howManyPieceIsPlaced++;

                                    if (PP.RoomHandler.Sockets[j].attachedSocked[0].Piece.State == PieceState.Builded && PP.BuildingPiece.State == PieceState.Builded)
                                    {
                                        PP.RoomHandler.Sockets[j].DisableLockEnd();
                                    }

                                    PP.BuildingPiece.AttachedOn = attachedToPP.BuildingPiece;
                                }
                                else
                                {
                                    // The neighbour exists but has no PieceParameters, so no link
                                    // is made and only an error is logged.
                                    UnityEngine.Debug.LogError("Loading building error between " + PP.name + " " + attachedTo.name);
                                }

                            }
                        }
                    }
                }
            }

            // Here progress and the frame budget are checked for every record, including ones with
            // no created object.
            progress = (i + 1f + tagsBD.Length) / (tagsBD.Length * 2 + tagsBDI.Length);
            if (timer.ElapsedMilliseconds > maxTimePerFrame)
            {
                yield return null;
                timer.Restart();
            }
        }

        BuildingRoomSelector.Instance.BuildingRoomSaveLoadHandler.OnLoad();

        for (var i = 0; i < tagsBDI.Length; i++)
        {
            var dataLoaded = ES2.Load<BuildingDataInsideES2>("BuildingInsideData?tag=" + tagsBDI[i]);
            if (SpawnBuildingPieceInsideFromResourcesFirstStep(dataLoaded, i, tagsBD,
                    tagsBDI, out var spawned, out var insideWho, out var GV))
            {
                yield return null;
                SpawnBuildingPieceInsideFromResourcesSecondStepStep(spawned, insideWho, dataLoaded, GV);
            }
        }

        needSave = false;
        progress = 1;
        ClearSaveData();
    }

    #region LoadPiecesByStep
    /// <summary>
    /// Loads the prefab from "Buildings/" plus the saved prefabName and places it at the saved
    /// position, converted through StandardCords.GetRelativePosition, with the saved euler
    /// rotation. It returns false with null outputs when the prefab is missing or the parent ID is
    /// unknown. On success, the caller waits one frame before running the second step.
    /// </summary>
    private static bool SpawnBuildingPieceInsideFromResourcesFirstStep(BuildingDataInsideES2 dataLoaded, int index, string[] tagsBD,
        string[] tagsBDI, out GameObject spawned, out BuildingPiece insideWho, out GenericVitals GV)
    {
        var prefab = Resources.Load("Buildings/" + dataLoaded.prefabName);
        if (prefab)
        {
            spawned = (GameObject)Instantiate(prefab as GameObject, StandardCords.GetRelativePosition(dataLoaded.position), Quaternion.Euler(dataLoaded.euler));
            spawned.transform.localScale = dataLoaded.lossyScale;

            progress = (index + 1f + tagsBD.Length * 2) / (tagsBD.Length * 2f + tagsBDI.Length);

            if (!MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetBuildingOfID(dataLoaded.insideWhoID))
            {
                Debug.LogError("__Building_INSIDEWHO_DONT_EXIST " + dataLoaded.insideWhoID);
                insideWho = null;
                GV = null;
                return false;
            }

            var BP = spawned.GetComponent<BuildingPiece>();
            // The saved ID is written onto the piece before the piece is passed to
            // SaveIDManager.GetID.
            BP.ID = dataLoaded.dataID;
            MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.GetID(BP);

            insideWho = MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetBuildingOfID(dataLoaded.insideWhoID);
            spawned.transform.parent = insideWho.transform;
            var BPanel = spawned.GetComponent<BuildingPanel>();
            if (BPanel)
            {
                var parentPiece = insideWho.GetComponent<BuildingPiece>();
                BPanel.setLods(parentPiece);
                parentPiece.GetComponent<PieceParameters>().addBuildingPanel(BPanel);
            }
            // AttachedOn points at the parent piece, the same link the socket pass sets for
            // outside pieces.
            spawned.GetComponent<BuildingPiece>().AttachedOn = insideWho.GetComponent<BuildingPiece>();

            GV = spawned.GetComponent<GenericVitals>();

            if (GV is PieceVitals)
            {
                var PV = GV as PieceVitals;

                PV.SetDevicesIdByLoad(dataLoaded);
                PV.SetContainersDataIdByLoad(dataLoaded);
            }

            if (spawned.TryGetComponent<BuildStepByStep>(out var bsbs))
            {
                bsbs.Load();
            }
            else
            {
                spawned.GetComponent<BuildingPiece>().SetState(PieceState.Builded, false);
            }

            return true;
        }

        Debug.LogError("No prefab to spawn: " + dataLoaded.prefabName);
        spawned = null;
        insideWho = null;
        GV = null;
        return false;
    }

    /// <summary>
    /// Second step for an inside piece, run one frame after the first; it only hands over to
    /// ManagePieceVitalsInside.
    /// </summary>
    private static void SpawnBuildingPieceInsideFromResourcesSecondStepStep(GameObject spawned, BuildingPiece insideWho, BuildingDataInsideES2 dataLoaded, GenericVitals GV)
    {
        ManagePieceVitalsInside(spawned, insideWho, dataLoaded, GV);
    }

    /// <summary>
    /// Spawns a free-standing piece from its prefab and fills createdBD through ref, so the socket
    /// pass can reach the object by index. It returns false with null outputs when the prefab is
    /// missing. On success, the caller waits one frame before the second step.
    /// </summary>
    private static bool SpawnBuildingPieceFromResourcesFirstStep(BuildingDataSocketsES2 dataLoadedBD, ref GameObject createdBD, int index, string[] tagsBD,
        string[] tagsBDI, out GameObject spawned, out GenericVitals GV)
    {
        var prefab = Resources.Load("Buildings/" + dataLoadedBD.prefabName);

        if (prefab)
        {
            spawned = (GameObject)Instantiate(prefab as GameObject, StandardCords.GetRelativePosition(dataLoadedBD.position), Quaternion.Euler(dataLoadedBD.euler));
            spawned.transform.localScale = dataLoadedBD.lossyScale;
            createdBD = spawned;
            var BP = spawned.GetComponent<BuildingPiece>();
            BP.ID = dataLoadedBD.dataID;
            // The saved color is applied here; LoadIntroNewSystem sets it the same way on pieces
            // it finds.
            BP.buildingColor = dataLoadedBD.buildingColor;
            progress = (index + 1f) / (tagsBD.Length * 2 + tagsBDI.Length);
            MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.GetID(BP);

            GV = spawned.GetComponent<GenericVitals>();

            if (GV is PieceVitals)
            {
                var PV = GV as PieceVitals;

                PV.SetDevicesIdByLoad(dataLoadedBD);
                PV.SetContainersDataIdByLoad(dataLoadedBD);
            }

            if (spawned.TryGetComponent<BuildStepByStep>(out var bsbs))
            {
                bsbs.Load();
            }
            else
            {
                BP.SetState(PieceState.Builded, false);
            }

            return true;
        }
        Debug.LogError("No prefab to spawn: " + dataLoadedBD.prefabName);
        GV = null;
        spawned = null;
        return false;
    }

    /// <summary>
    /// Applies the saved health and the vitals effects to a spawned outside piece, one frame after
    /// the first step.
    /// </summary>
    private static void SpawnBuildingPieceFromResourcesSecondStepStep(GameObject spawned, BuildingDataSocketsES2 dataLoadedBD, GenericVitals GV)
    {
        GV.Entity.Health.SetAndDontUpdate(dataLoadedBD.hp);

        if (GV is PieceVitals)
        {
            var PV = GV as PieceVitals;

            // For saves older than SaveVersionBefore, health is rescaled to keep the same share of
            // the new maximum. For example, saved hp 50 with OldHPValue 100 and m_MaxHealth 200
            // gives newHP = 200*50/100 = 100.
            if (PV.HPChangedInPreviousVersion)
            {
                if (DataManager.Instance.SaveFileManager.SaveVersion < PV.SaveVersionBefore)
                {
                    if (PV.m_MaxHealth != PV.OldHPValue)
                    {
                        var newHP = PV.m_MaxHealth * dataLoadedBD.hp / PV.OldHPValue;
                        GV.Entity.Health.SetAndDontUpdate(newHP);
                    }
                }
            }

            if (PV.damgeParticle.Length != 0)
            {
                PV.manageDamageParticle();
            }
            PV.manageCrackByHP();

            PV.DirtLevel = dataLoadedBD.dirtLevel;
            PV.manageDirt(dataLoadedBD.dirtLevel);
            // ChangeDirtLevel is called only in this path, after the saved dirt level has been
            // applied.
            PV.ChangeDirtLevel();

            PV.iceLevel = dataLoadedBD.iceLevel;
            PV.manageIce(dataLoadedBD.iceLevel);

            PV.smogLevel = dataLoadedBD.smogLevel;
            PV.manageSmog(dataLoadedBD.smogLevel);

            if (PV is PieceParameters)
            {
                var PP = PV as PieceParameters;
                if (PP.PieceParametersFuseBox.FusePanel)
                {
                    PP.PieceParametersFuseBox.FusePanel.LoadFuseData(dataLoadedBD.internalFuseBox);
                }
            }

            if (PV.powerDevice &&
                PV.powerDevice.inHub &&
                PV.powerDevice.inHub.plugs.Count > 0 &&
                PV.powerDevice.inHub.plugs[0] is PowerPlugSocketWithFuse)
            {
                (PV.powerDevice.inHub.plugs[0] as PowerPlugSocketWithFuse).FusePanel.LoadFuseData(dataLoadedBD.externalFuseBox);
            }
        }
    }
    #endregion

    /// <summary>
    /// Sets saved health on the object's own GenericVitals. It then restores damage particles,
    /// cracks, dirt level, ice and smog when a PieceVitals is present.
    /// </summary>
    private static void ManagePieceVitalsInside(GameObject temp, BuildingPiece insideWho, BuildingDataInsideES2 dataLoaded, GenericVitals GV)
    {
        temp.GetComponent<GenericVitals>().Entity.Health.SetAndDontUpdate(dataLoaded.hp);
        var PV = temp.GetComponent<PieceVitals>();
        if (PV)
        {
            if (PV.damgeParticle.Length != 0)
            {
                PV.manageDamageParticle();
            }

            PV.manageCrackByHP();

            PV.DirtLevel = dataLoaded.dirtLevel;

            PV.iceLevel = dataLoaded.iceLevel;
            PV.manageIce(dataLoaded.iceLevel);

            PV.smogLevel = dataLoaded.smogLevel;
            PV.manageSmog(dataLoaded.smogLevel);

            // As in LoadIntroNewSystem, a qualifying prop is registered as an interior object of
            // its parent piece.
            if (PV is PropVitals && PV.addToPieceVitalsList)
            {
                insideWho.pieceParameters.AddInteriorObject(PV as PropVitals);
            }
        }
    }

    /// <summary>
    /// Returns the shared progress fraction, which lies between 0 and 1 while a load runs. Load
    /// ends by setting it to 1.
    /// </summary>
    public static float GetProgress()
    {
        return progress;
    }
}
