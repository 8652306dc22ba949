/*
 * Synchronizes a networked astronaut avatar's appearance using Mirror: each public Cmd method runs
 * on the server and calls a ClientRpc, which applies the change on every client. The changes cover
 * showing the head or helmet, swapping suit meshes onto the existing skeleton, suit colours,
 * textures and patches, a physique blend shape, and switching between the male and female suit.
 * Profile helper ids are checked against profileHelpers on the server and again on each client
 * before use. SetPhysicsRPC uses currentBody, which only UpdateBodyRPC assigns, so body selection
 * must reach clients before physique changes.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class MarsCoopActorProfileUpdater : NetworkBehaviour
{
    [SerializeField] private GameObject headParent;
    [SerializeField] private GameObject femaleSuit;
    [SerializeField] private GameObject maleSuit;
    [SerializeField] private GameObject currentBody;
    [SerializeField] private SkinnedMeshRenderer sourceskinnedMeshRenderer;
    [SerializeField] private SkinnedMeshRenderer sourceskinnedMeshRendererFemale;
    [SerializeField] private SkinnedMeshRenderer sourceskinnedMeshRendererHelmet;
    [SerializeField] private SkinnedMeshRenderer sourceskinnedMeshRendererHelmetOnly;
    [SerializeField] private GameObject sourceskinnedMeshRendererHelmetGlass;
    [SerializeField] private SkinnedMeshRenderer sourceskinnedMeshRendererCopy;
    [SerializeField] private SkinnedMeshRenderer sourceskinnedMeshRendererCopyHelmet;
    [SerializeField] private SkinnedMeshRenderer sourceskinnedMeshRendererCopyHelmetOnly;
    [SerializeField] private SkinnedMeshRenderer backpack;
    /// <summary>
    /// Indexed by profileHelperId, whose valid range is 0 to Length - 1; a null array rejects every
    /// id.
    /// </summary>
    [SerializeField] private SuitProfileHelper[] profileHelpers;

    /// <summary>
    /// The command only forwards to the RPC, so the head parent's active state changes on all
    /// clients, not only on the server.
    /// </summary>
    [Command]
    public void CmdToggleHeadParent(bool active)
        => ToggleHeadParentRPC(active);

    [ClientRpc]
    private void ToggleHeadParentRPC(bool active)
        => headParent.SetActive(active);

    [Command]
    public void CmdToggleHeadHelmet(bool value)
        => ToggleHeadHelmetRpc(value);

    [ClientRpc]
    private void ToggleHeadHelmetRpc(bool value)
    {
        // Helmet on shows every helmet object and hides every head object; helmet off does the
        // reverse.
        for (int i = 0; i < HelmetObjects.Count; i++)
            HelmetObjects[i].SetActive(value);
        for (int i = 0; i < HeadObjects.Count; i++)
            HeadObjects[i].SetActive(!value);
    }
    
    public List<GameObject> HelmetObjects = new List<GameObject>();
    public List<GameObject> HelmetModels = new List<GameObject>();
    public List<GameObject> HeadObjects = new List<GameObject>();
    
    [Command]
    public void CmdCopyBoneList(SuitProfile profile, int profileHelperId, PlayerProfile.PlayerAvatarSex playerAvatarSex)
    {
        // Out-of-range ids are dropped silently on the server, and nothing is broadcast.
        if (!IsValidProfileHelperId(profileHelperId))
            return;
        CopyBoneListRPC(profile, profileHelperId, playerAvatarSex);
    }

    private bool IsValidProfileHelperId(int profileHelperId)
        => profileHelpers != null && profileHelperId >= 0 && profileHelperId < profileHelpers.Length;

    [ClientRpc]
    private void CopyBoneListRPC(SuitProfile profile, int profileHelperId, PlayerProfile.PlayerAvatarSex playerAvatarSex)
    {
        // Each client checks again against its own profileHelpers before indexing it.
        if (!IsValidProfileHelperId(profileHelperId))
            return;
        // Rebuilds the body with the sex-specific renderer, then the helmet renderer. The
        // helmet-only pair is processed only when that source renderer is assigned.
        GenerateRenderers(profile, sourceskinnedMeshRenderer, sourceskinnedMeshRendererCopy, false, profileHelperId, playerAvatarSex);
        GenerateRenderers(profile, sourceskinnedMeshRendererHelmet, sourceskinnedMeshRendererCopyHelmet, true, profileHelperId, playerAvatarSex);
        if (sourceskinnedMeshRendererHelmetOnly != null)
        {
            GenerateRenderers(profile, sourceskinnedMeshRendererHelmetOnly, sourceskinnedMeshRendererCopyHelmetOnly, true, profileHelperId, playerAvatarSex);
        }
    }

    /// <summary>
    /// Resets the target renderer from its template copy, instantiates the helper's renderer under
    /// this object, and remaps that renderer's bones by name onto the target skeleton. It then
    /// copies bones, mesh and materials into the target and destroys the temporary instance.
    /// </summary>
    private void GenerateRenderers(SuitProfile profile, SkinnedMeshRenderer skinnedMeshRendererSource, SkinnedMeshRenderer skinnedMeshRendererSourceCopy, bool useHelmet, int profileHelperId, PlayerProfile.PlayerAvatarSex playerAvatarSex)
    {
        // Restoring the template first means the bone map below is built from the template
        // skeleton, not from bones left by an earlier swap.
        skinnedMeshRendererSource.bones = skinnedMeshRendererSourceCopy.bones;
        skinnedMeshRendererSource.sharedMesh = skinnedMeshRendererSourceCopy.sharedMesh;
        skinnedMeshRendererSource.sharedMaterials = skinnedMeshRendererSourceCopy.sharedMaterials;

        SuitProfileHelper profileHelper = profileHelpers[profileHelperId];

        SkinnedMeshRenderer tempSkinnedMeshRendererSource =
            Instantiate(useHelmet ? profileHelper.GetHelmet() : profileHelper.GetRenderer(playerAvatarSex),
                transform);

        if (tempSkinnedMeshRendererSource == null)
        {
            return;
        }


        // Keyed by GameObject name; if two bones share a name, the later one replaces the earlier
        // one.
        Dictionary<string, Transform> boneMap = new Dictionary<string, Transform>();
        foreach (Transform bone in skinnedMeshRendererSource.bones)
        {
            boneMap[bone.gameObject.name] = bone;
        }

        SkinnedMeshRenderer skinnedMeshRendererSource2 = tempSkinnedMeshRendererSource;
        Transform[] meshBones = new Transform[skinnedMeshRendererSource2.bones.Length];
        // When the instantiated mesh is the template mesh, the template bone array is reused.
        // Otherwise each bone is looked up by name, and any unmatched bone stays null in meshBones
        // with only a log message.
        if (tempSkinnedMeshRendererSource.sharedMesh != skinnedMeshRendererSourceCopy.sharedMesh)
        {
            try
            {
                for (int i = 0; i < skinnedMeshRendererSource2.bones.Length; i++)
                {
                    GameObject bone = skinnedMeshRendererSource2.bones[i].gameObject;
                    if (!boneMap.TryGetValue(bone.name, out meshBones[i]))
                    {
                        Debug.Log("Unable to map bone \"" + bone.name + "\" to target skeleton.");
                    }
                }
            }
            catch
            {
                // Any exception while mapping ends the method before the bones, mesh or materials
                // are copied to the target.
                Debug.LogError("Bones error");
                return;
            }

            skinnedMeshRendererSource2.bones = meshBones;
        }
        else
        {
            skinnedMeshRendererSource2.bones = skinnedMeshRendererSourceCopy.bones;
        }

        tempSkinnedMeshRendererSource.rootBone = skinnedMeshRendererSource.transform.FindDeepChild(tempSkinnedMeshRendererSource.rootBone.name);

        // If no matching transform is found, the target's existing root bone is used instead.
        if (tempSkinnedMeshRendererSource.rootBone == null)
        {
            tempSkinnedMeshRendererSource.rootBone = skinnedMeshRendererSource.rootBone;
        }

        skinnedMeshRendererSource.bones = tempSkinnedMeshRendererSource.bones;
        skinnedMeshRendererSource.sharedMesh = tempSkinnedMeshRendererSource.sharedMesh;
        skinnedMeshRendererSource.sharedMaterials = tempSkinnedMeshRendererSource.sharedMaterials;
        // Runs only after the mesh data has been copied out, so the temporary instance is removed
        // at once without losing the result.
        DestroyImmediate(tempSkinnedMeshRendererSource.gameObject);
    }

    [Command]
    public void CmdSetSuitColor(string colorShaderVariableName, Color color)
        => SetSuitColorRPC(colorShaderVariableName, color);

    [ClientRpc]
    private void SetSuitColorRPC(string colorShaderVariableName, Color color)
    {
        Material[] materials;

        // Changes the shared material assets, so every renderer using the same materials is
        // recoloured too; null material slots are skipped.
        materials = sourceskinnedMeshRenderer.GetComponent<Renderer>().sharedMaterials;
        foreach (Material material in materials)
        {
            if (material)
                material.SetColor(colorShaderVariableName, color);
        }
        materials = sourceskinnedMeshRendererHelmet.GetComponent<Renderer>().sharedMaterials;
        foreach (Material material in materials)
        {
            if (material)
                material.SetColor(colorShaderVariableName, color);
        }
    }

    [Command]
    public void CmdSetSuitTexture(int profileHelperId, PlayerProfile.PlayerAvatarSex playerAvatarSex, string playerSuitVariableName) 
    {
        if (!IsValidProfileHelperId(profileHelperId))
            return;
        SetSuitTextureRPC(profileHelperId, playerAvatarSex, playerSuitVariableName);
    }

    [ClientRpc]
    private void SetSuitTextureRPC(int profileHelperId, PlayerProfile.PlayerAvatarSex playerAvatarSex, string playerSuitVariableName)
    {
        if (!IsValidProfileHelperId(profileHelperId))
            return;
        SuitProfileHelper profileHelper = profileHelpers[profileHelperId];
        
        // Unlike GenerateRenderers, this replaces only the mesh and materials and leaves the
        // body's bone array as it is.
        sourceskinnedMeshRenderer.sharedMesh = profileHelper.GetRenderer(playerAvatarSex).sharedMesh;
        sourceskinnedMeshRenderer.sharedMaterials = profileHelper.GetRenderer(playerAvatarSex).sharedMaterials;

        foreach (Material material in sourceskinnedMeshRenderer.sharedMaterials) //Get the material of your player
        {
            // Null slots are skipped; when the helper has no Albedo, no texture is assigned at
            // all.
            if(material == null || profileHelper.Albedo == null)
                continue;
            material.SetTexture(playerSuitVariableName, profileHelper.Albedo);
        }
        
        // The backpack renderer is enabled exactly when GetBackpackMaterial() evaluates false.
        backpack.enabled = !profileHelper.GetBackpackMaterial();
    }
    
    [Command]
    public void CmdSetPhysics(int physiqueIndex)
    {
        // Only the server's currentBody is checked here; each client then uses the currentBody it
        // received from UpdateBodyRPC.
        if (currentBody == null)
            return;
        SetPhysicsRPC(physiqueIndex);
    }
    
    [ClientRpc]
    private void SetPhysicsRPC(int physiqueIndex)
    {
        SkinnedMeshRenderer currentPlayerBody = currentBody.GetComponent<SkinnedMeshRenderer>();
        // Physique is centred on 100. Above 100, shape 0 gets index - 100; otherwise shape 1 gets
        // 100 - index. For example, 130 gives shape 0 = 30 and shape 1 = 0, 70 gives 0 and 30, and
        // 100 clears both.
        var bp = 100 - physiqueIndex;
        if (physiqueIndex > 100)
        {
            currentPlayerBody.SetBlendShapeWeight(0, physiqueIndex - 100);
            currentPlayerBody.SetBlendShapeWeight(1, 0);
        }
        else
        {
            currentPlayerBody.SetBlendShapeWeight(0, 0);
            currentPlayerBody.SetBlendShapeWeight(1, bp);
        }
    }
    [Command]
    public void CmdApplyPatch(string playerPatchVariableName, Texture2D texture)
        => ApplyPatchRPC(playerPatchVariableName, texture);

    [ClientRpc]
    private void ApplyPatchRPC(string playerPatchVariableName, Texture2D texture)
    {
        Material[] materials;

        // Only the body renderer's shared materials receive the patch; the helmet materials are
        // left unchanged.
        materials = sourceskinnedMeshRenderer.GetComponent<Renderer>().sharedMaterials;
        foreach (Material material in materials)
        {
            if (material)
                material.SetTexture(playerPatchVariableName, texture);
        }
    }

    [Command]
    public void CmdUpdateBody(PlayerProfile.PlayerAvatarSex sexGameObject)
        => UpdateBodyRPC(sexGameObject);

    [ClientRpc]
    private void UpdateBodyRPC(PlayerProfile.PlayerAvatarSex sexGameObject)
    {
        // Only records which suit later physique calls act on; suit visibility is changed by
        // ApplySexRPC.
        currentBody = (sexGameObject == PlayerProfile.PlayerAvatarSex.Female) ? femaleSuit : maleSuit;
    }
    
    [Command]
    public void CmdApplySex(PlayerProfile.PlayerAvatarSex playerSex)
        => ApplySexRPC(playerSex);

    [ClientRpc]
    private void ApplySexRPC(PlayerProfile.PlayerAvatarSex playerSex)
    {
        Debug.LogError("TEST1_"+playerSex);
        // Exactly one of the two suits is left active after this runs.
        var sexGameObjectIsFemale = (playerSex == PlayerProfile.PlayerAvatarSex.Female);
        femaleSuit.SetActive(sexGameObjectIsFemale);
        maleSuit.SetActive(!sexGameObjectIsFemale); 
    }
}
