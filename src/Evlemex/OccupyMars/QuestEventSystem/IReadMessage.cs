/*
 * A message element that handles pointer clicks and submit events and can be marked newest or
 * already read.
 */
using UnityEngine.EventSystems;

namespace Evlemex.OccupyMars.QuestEventSystem
{
	public interface IReadMessage : IPointerClickHandler, ISubmitHandler, IEventSystemHandler
	{
		void SetMessageNewest();

		void SetMessageAlreadyRead();
	}
}
