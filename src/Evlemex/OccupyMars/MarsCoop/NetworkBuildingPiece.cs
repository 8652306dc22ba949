/*
 * Serialisable wrapper that holds one BuildingPiece reference, set in the constructor and exposed
 * read-only.
 */
using UltimateSurvival.Building;

namespace Evlemex.OccupyMars.MarsCoop
{
    [System.Serializable]
    public class NetworkBuildingPiece
    {
        private BuildingPiece piece;

        public BuildingPiece Piece => piece;

        public NetworkBuildingPiece(BuildingPiece piece)
        {
            this.piece = piece;
        }
    }
}
