// Stand-in for the Unity UI Extensions library (namespace UnityEngine.UI.Extensions): UILineRenderer keeps its points and colour; nothing drawn.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] Vector2[] m_points = new Vector2[0];
        public Vector2[] Points { get => m_points; set => m_points = value ?? new Vector2[0]; }
    }
}
