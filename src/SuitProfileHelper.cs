/*
 * Holds references to suit renderers, a backpack material and an albedo texture for one suit
 * profile. It hands out the body renderer for a given avatar sex. GetRenderer also stores the sex
 * it was asked for, so Sex reports the last request, not a fixed setting.
 */
using UnityEngine;
using PlayerProfile;

public class SuitProfileHelper : MonoBehaviour
{
    [SerializeField] private SkinnedMeshRenderer maleSkinnedMeshRenderer;
    [SerializeField] private SkinnedMeshRenderer femaleSkinnedMeshRenderer;
    [SerializeField] private SkinnedMeshRenderer helmetSkinnedMeshRenderer;
    [SerializeField] private SkinnedMeshRenderer helmetGlassSkinnedMeshRenderer;
    [SerializeField] private Material backpackMaterial;
    [SerializeField] private Texture2D albedo;

    [SerializeField] private SuitProfile currentProfile;
    /// <summary>
    /// Stays at the enum default until GetRenderer is first called.
    /// </summary>
    private PlayerAvatarSex sex;
    public PlayerAvatarSex Sex => sex;
    public SuitProfile SuitProfile => currentProfile;

    public Texture2D Albedo => albedo;

    public SkinnedMeshRenderer GetRenderer(PlayerAvatarSex sex)
    {
        // Every value other than Male is treated, and stored, as Female.
        if (sex == PlayerAvatarSex.Male)
        {
            this.sex = PlayerAvatarSex.Male;
            return maleSkinnedMeshRenderer;
        } else
        {
            this.sex = PlayerAvatarSex.Female;
            return femaleSkinnedMeshRenderer;
        }
    }

    public SkinnedMeshRenderer GetHelmet()
    {
        return helmetSkinnedMeshRenderer;
    }

    public SkinnedMeshRenderer GetHelmetGlass()
    {
        return helmetGlassSkinnedMeshRenderer;
    }

    public Material GetBackpackMaterial()
    {
        return backpackMaterial;
    }
}
