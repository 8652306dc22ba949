/*
 * Shows one semi-trailer in the vehicles UI, reusing the upgrade slot's icon and text.
 * UpdateTrailerSlot stores the data and picks the highlighted background when the trailer is
 * attached and the default one otherwise. It then shows the trailer type's enum name as text and a
 * sprite chosen by type.
 */
using TMPro;
using static Trailer;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.UI
{
	public class VehiclesTrailerSlot:VehiclesUpgradeSlot
	{
        private SemiTrailerData semiTrailerData;
        public SemiTrailerData SemiTrailerData
        {
            get => semiTrailerData;
            set => semiTrailerData = value;
        }

        [SerializeField] private Image bgImage;
		[Header("Trailer sprites references")]
		[Space]
		[SerializeField] private  Sprite tipperSprite;
		[SerializeField] private  Sprite containerSprite;
		[SerializeField] private  Sprite tankSprite;
		[SerializeField] private  Sprite tank3in1Sprite;
		[SerializeField] private Sprite defaultBG;
		[SerializeField] private Sprite highlightedBG;
		/// <summary>
		/// change texts and icons in trailer slot
		/// </summary>
		public void UpdateTrailerSlot(SemiTrailerData semiTrailerData)
		{
			// Kept so the data shown can be read back through SemiTrailerData.
			this.semiTrailerData = semiTrailerData;
			if (semiTrailerData.attached)
			{
				bgImage.sprite = highlightedBG;
			}
			else
			{
				
				bgImage.sprite =defaultBG;
			}
			// The enum name is shown as-is, without translation.
			UpgradeInfoText.text = semiTrailerData.semiTrailerType.ToString();
			UpgradeIcon.sprite = GetTrailerSprite(semiTrailerData.semiTrailerType);
		}
		/// <summary>
		/// get trailer sprite from trailer type
		/// </summary>
		public Sprite GetTrailerSprite(SemiTruckType trailerType)
		{
			// A type without a case below returns null, leaving the icon without a sprite.
			Sprite trailerSprite = null;
			switch (trailerType)
			{
				case SemiTruckType.Container:
					trailerSprite = containerSprite;
					break;
				case SemiTruckType.Tipper:
					trailerSprite = tipperSprite;
					break;
				case SemiTruckType.Tank:
					trailerSprite = tankSprite;
					break;
				case SemiTruckType.Tank3in1:
					trailerSprite = tank3in1Sprite;
					break;
			}
			return trailerSprite;
		}
	}
}
