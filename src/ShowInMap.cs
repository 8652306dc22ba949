using UnityEngine;
public class ShowInMap : MonoBehaviour
{
    public bool isVisible;

    private void Awake()
    {
        // Faces down 90 degrees and shows at once. Layer 8 means shown and layer 23 means hidden.
        transform.rotation = Quaternion.Euler(90,0,0);
        Show();
    }

    [ContextMenu("SHOW")]
    public void Show()
    {
        if(gameObject.layer == 8)
            return;
        isVisible = true;
        gameObject.layer = 8;
    }

    [ContextMenu("HIDE")]
    public void Hide()
    {
        gameObject.layer = 23;
        isVisible = false;
    }
}
