/*
 * Coroutine helper that keeps targetPiece pointing at the local player's current preview piece
 * until a piece is placed, then at the placed one.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

public class BuildStepHelper : MonoBehaviour
{
    public BuildingPiece targetPiece;

    public IEnumerator BuildingPieceRefUpdate()
    {
        // Yields before each read, so the first update comes a frame later. The loop runs while
        // LastBuilded is null.
        do
        {
            yield return null;
            targetPiece = GameController.LocalPlayer.GetComponent<PlayerBuilder>().m_BuildingHelpers.CurrentPreviewPiece;
        } while (GameController.LocalPlayer.GetComponent<PlayerBuilder>().m_BuildingHelpers.LastBuilded == null);

        targetPiece = GameController.LocalPlayer.GetComponent<PlayerBuilder>().m_BuildingHelpers.LastBuilded;
    }
}
