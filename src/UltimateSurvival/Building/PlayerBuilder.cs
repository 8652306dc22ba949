using UnityEngine;

namespace UltimateSurvival.Building
{
    /// <summary>
    /// The player's building component: while a buildable is selected it keeps the preview in front of the player (on the
    /// ground the view ray hits, or on a free socket there that takes it) and places it on the PlaceObject attempt. The preview and placement rules are in m_BuildingHelpers.
    /// </summary>
    public class PlayerBuilder : PlayerBehaviour
    {
        public BuildingHelpers m_BuildingHelpers = new BuildingHelpers();

        [SerializeField] private float m_MaxDistance = 6f;
        [SerializeField] private LayerMask m_GroundMask = Physics.DefaultRaycastLayers;

        private float m_RotationY;
        /// <summary>The socket the preview stands on (placing joins the piece to it), or null.</summary>
        private Socket m_Socket;

        private void Start()
        {
            Player.PlaceObject.SetTryer(Try_PlaceObject);
            Player.RotateObject.SetTryer(Try_RotateObject);
            Player.SelectedBuildable.AddChangeListener(On_SelectedBuildableChanged);
        }

        private void On_SelectedBuildableChanged()
        {
            if (Player.SelectedBuildable.Get() == null)
                m_BuildingHelpers.ClearPreview();
        }

        /// <summary>Selects the piece the buildable item's world object holds (nothing when it holds none).</summary>
        public void StartBuilding(SavableItem buildable)
        {
            var piece = buildable != null && buildable.ItemData.WorldObject != null ? buildable.ItemData.WorldObject.GetComponent<BuildingPiece>() : null;
            Player.SelectedBuildable.Set(piece);
        }

        /// <summary>Drops the selected piece and its preview.</summary>
        public void CancelBuilding()
        {
            Player.SelectedBuildable.Set(null);
            m_BuildingHelpers.ClearPreview();
        }

        private bool Try_PlaceObject()
        {
            return m_BuildingHelpers.PlacePreview(m_Socket);
        }

        private bool Try_RotateObject(float angle)
        {
            if (!m_BuildingHelpers.PreviewExists())
                return false;
            m_RotationY += angle;
            return true;
        }

        private void Update()
        {
            var selected = Player.SelectedBuildable.Get();
            var camera = GameController.WorldCamera;
            if (selected == null || camera == null)
                return;
            var ray = new Ray(camera.transform.position, camera.transform.forward);
            Vector3 position = Physics.Raycast(ray, out RaycastHit hit, m_MaxDistance, m_GroundMask, QueryTriggerInteraction.Ignore)
                ? hit.point
                : ray.GetPoint(m_MaxDistance);
            Quaternion rotation = Quaternion.Euler(0f, camera.transform.eulerAngles.y + m_RotationY, 0f);
            m_Socket = FindSocket(selected, position);
            if (m_Socket != null && m_Socket.GetPieceOffsetByName(selected.Name, out Socket.PieceOffset offset))
            {
                position = m_Socket.transform.TransformPoint(offset.PositionOffset);
                rotation = m_Socket.transform.rotation * offset.RotationOffset;
            }
            m_BuildingHelpers.ShowPreview(selected, position, rotation);
        }

        /// <summary>A free socket of a placed piece that takes the piece, with the point within its radius.</summary>
        private static Socket FindSocket(BuildingPiece piece, Vector3 point)
        {
            foreach (var socket in FindObjectsOfType<Socket>())
                if (!socket.notSnap && socket.SupportsPiece(piece) && Vector3.Distance(socket.transform.position, point) <= socket.Radius)
                    return socket;
            return null;
        }
    }
}
