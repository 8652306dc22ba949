/*
 * Moves the sprite onto the UI sorting layer at order 16 when the scene starts.
 */
using Evlemex.OccupyMars;
using UnityEngine;

public class SortingLayerUI_Sprite : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer sprite;

    void Start()
    {
        sprite.sortingLayerName = nameof(Layer.UI);
        sprite.sortingOrder = 16;
    }
}
