using System;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem.Sandstorm {
  /// <summary>
  /// Field order here does not matter for saving; the serializer fixes the order in which fields
  /// are stored.
  /// </summary>
  [Serializable]
  public class SupplyDropViewES2 {
    public bool WasOpenedFromFront;

    public bool WasAwaken;

    public int BoxID;

    public bool Grounded;
  }
}
