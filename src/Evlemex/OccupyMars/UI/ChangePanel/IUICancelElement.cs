/*
 * A UI element handling cancel, which reports removal through an out bool, forced cancel, vertical
 * and horizontal scroll, and first selection.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.UI.ChangePanel
{
	public interface IUICancelElement
	{
		bool OnCancel(out bool removeElement);

		void OnCancelForce();

		bool OnScrollVertical(float value);

		bool OnScrollHorizontal(float value);

		GameObject GetFirstSelected();
	}
}
