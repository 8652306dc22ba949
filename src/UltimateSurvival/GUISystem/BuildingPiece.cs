using UnityEngine;

namespace UltimateSurvival.GUISystem
{
    /// <summary>
    /// A button of the building menu: the piece it selects (BuildableObject, by PieceName). Selecting it makes that piece
    /// the player's selected buildable.
    /// </summary>
    public class BuildingPiece : MonoBehaviour
    {
        [SerializeField] private string m_PieceName;
        [SerializeField] private Building.BuildingPiece m_BuildableObject;

        public string PieceName { get => m_PieceName; set => m_PieceName = value; }
        public Building.BuildingPiece BuildableObject { get => m_BuildableObject; set => m_BuildableObject = value; }

        public void Select()
        {
            var player = GameController.LocalPlayer;
            if (player != null && m_BuildableObject != null)
                player.SelectedBuildable.Set(m_BuildableObject);
        }
    }
}
