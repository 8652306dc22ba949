/*
 * A concrete circle panel; all its behaviour comes from CirclePanelBase, which takes this type as
 * its parameter.
 */
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvival;
using Mirror;
using MultiplayerModding.Mod;
using Evlemex.OccupyMars.UI.Util;
using DG.Tweening;
using FundamentalsOfNumbers.Core;
using Pyramid.FundamentalsOfNumbers.Scripts.Minigame;

public class ProgressPanel : CirclePanelBase<ProgressPanel>
{
}
