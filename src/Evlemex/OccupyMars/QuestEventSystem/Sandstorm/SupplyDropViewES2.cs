using System;
using UnityEngine;
using UltimateSurvival.Building;

namespace Evlemex.OccupyMars.QuestEventSystem.Sandstorm {
  /// <summary>
  /// Field order here does not matter for saving; the serializer fixes the order in which fields
  /// are stored.
  /// Saved state of one SupplyDropView. The empty constructor lets Easy Save create it on load.
  /// </summary>
  [Serializable]
  public class SupplyDropViewES2 {
    public bool WasOpenedFromFront;

    public bool WasAwaken;

    public int BoxID;

    public bool Grounded;

    public SupplyDropViewES2()
    {
        
    }

    public SupplyDropViewES2(bool wasOpenedFromFront, bool wasAwaken, int boxID, bool grounded)
    {
        WasOpenedFromFront = wasOpenedFromFront;
        WasAwaken = wasAwaken;
        BoxID = boxID;
        Grounded = grounded;
    }
  }
}
