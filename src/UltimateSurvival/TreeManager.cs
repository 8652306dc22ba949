using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>The terrain helpers on the GameController's object (GameController.TerrainHelpers).</summary>
    public class TreeManager : MonoBehaviour
    {
    }
}
