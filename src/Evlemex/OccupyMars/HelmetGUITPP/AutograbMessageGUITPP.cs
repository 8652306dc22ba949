/*
 * Shows a helmet warning that the current trailer cannot be used, only while both flags are set.
 * Each flag setter stores its value and passes it to Toggle. Update rewrites the translated text
 * every frame.
 */
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.HelmetGUITPP
{
	[Serializable]
	public class AutograbMessageGUITPP : MessageDisplayGUITPP
	{
		private bool notUsingTipper = false;
		private bool isGrabbing = false;
		public bool NotUsingTipper { protected get => notUsingTipper; set { notUsingTipper = value; Toggle(value); } }
		public bool IsGrabbing { protected get => isGrabbing; set { isGrabbing = value; Toggle(value); } }

		/// <summary>
		/// Lets the base enable the message only when both NotUsingTipper and IsGrabbing are true.
		/// </summary>
		protected override void Enable()
		{
			if (notUsingTipper && isGrabbing)
				base.Enable();
		}

		public override void Update()
		{
			base.Update();

			SetInfo(Language.Get(KeyTranslation.CantUseWithThisTrailer), imageColor, textColor);
		}
	}
}
