/*
 * On enable, copies this object's skinned mesh and materials onto the target renderer, then hides
 * this object and shows the target instead.
 */
using UnityEngine;

public class RagdollHeadMeshSwapper : MonoBehaviour
{
    [SerializeField] private SkinnedMeshRenderer targetRenderer;

    private SkinnedMeshRenderer swappedHead;

    private void OnEnable()
    {
        swappedHead = GetComponent<SkinnedMeshRenderer>();

        SwapRendererMeshes();
        SwapGameObjectActivity();
    }

    private void SwapRendererMeshes()
    {
        Mesh swappedMesh = swappedHead.sharedMesh;
        // Reading materials gives the renderer's own instanced copies, so the target does not
        // share material instances with this head.
        Material[] swappedMats = swappedHead.materials;

        targetRenderer.sharedMesh = swappedMesh;
        targetRenderer.materials = swappedMats;
    }

    private void SwapGameObjectActivity()
    {
        // swappedHead sits on this same object, so this line deactivates this component's object,
        // and the swap runs again on the next activation.
        swappedHead.gameObject.SetActive(false);
        targetRenderer.gameObject.SetActive(true);
    }
}
