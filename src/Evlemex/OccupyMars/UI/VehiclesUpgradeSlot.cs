/*
 * Holds the icon and label of a vehicle upgrade slot. UpdateUpgradeSlot sets the given icon and
 * always the same translated label, whatever upgrade the sprite shows.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.UI
{
    public class VehiclesUpgradeSlot:MonoBehaviour
    {
	    public Image UpgradeIcon
	    {
		    get => upgradeIcon;
		    set => upgradeIcon = value;
	    }

	    public TextMeshProUGUI UpgradeInfoText
	    {
		    get => upgradeInfoText;
		    set => upgradeInfoText = value;
	    }

	    [SerializeField]
	    private Image upgradeIcon;
	    [SerializeField] 
	    private TextMeshProUGUI upgradeInfoText;
	    public void UpdateUpgradeSlot(Sprite spriteIcon)
	    {
		    upgradeInfoText.text = Language.Get(KeyTranslation.JetEngineQuad);
		    upgradeIcon.sprite = spriteIcon;
	    }
    }
}
