/*
 * Struct pairing an icon Image with a slider Image.
 */
using UnityEngine.UI;

namespace Evlemex.UI.InfoDisplayer
{
	public struct DisplayerSlider
	{
		public Image icon;
		public Image slider;
    }
}
