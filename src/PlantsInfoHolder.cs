/*
 * Defines an asset holding rows of three per-stage stat values, each labelled by a translation
 * key, plus three sprites for an info panel.
 */
using UnityEngine;

[System.Serializable]
public class SingleInfoLine
{
    public KeyTranslation StatsNames;

    public float valSatgae1;
    public float valStage2;
    public float valStage3;
}
[CreateAssetMenu(fileName = "InfoResources", menuName = "InfoPanels/Plants", order = 2)]
public class PlantsInfoHolder : ScriptableObject
{
    public SingleInfoLine[] Stats;
    public Sprite InfoGrafic1;
    public Sprite InfoGrafic2;
    public Sprite InfoGrafic3;
}
