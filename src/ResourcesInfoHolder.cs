/*
 * Asset holding two translation keys and a sprite for a resources info panel.
 */
using Evlemex.OccupyMars.UI;
using UnityEngine;

[CreateAssetMenu(fileName = "InfoResources", menuName = "InfoPanels/Resources", order = 1)]
public class ResourcesInfoHolder : ScriptableObject
{
    public KeyTranslation InfoPart1;
    public KeyTranslation InfoPart2;
    public Sprite InfoGrafick;
}
