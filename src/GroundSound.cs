/*
 * Reports a fixed surface sound id of 5 to ISurfaceSound callers.
 */
using Evlemex.OccupyMars.Sounds;
using UnityEngine;

public class GroundSound : MonoBehaviour, ISurfaceSound
{
	public int GetSoundId()
	{
		return 5;
	}
}
