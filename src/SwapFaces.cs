using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

/// <summary>
/// Script managin using Generated heads from CharacterCreator 2
/// </summary>
[ExecuteInEditMode]
public class SwapFaces : MonoBehaviour
{
    /// <summary>
    /// Object with list of character parts
    /// </summary>
    [SerializeField] private CharacterHeadMeshes CharactersConfig;
    #region ConstParts
    //const SkinnedMeshRenderers to swap meshes and materials on
    [SerializeField] private SkinnedMeshRenderer SMR_Face;
    [SerializeField] private SkinnedMeshRenderer SMR_Teeth;
    [SerializeField] private SkinnedMeshRenderer SMR_Balaclava;
    [SerializeField] private SkinnedMeshRenderer SMR_Eye;
    private SkinnedMeshRenderer TargetSkinnedMeshRenderer;

    //Const GameObjects containing skeletons to swap hair and beard on
    [SerializeField]
    private GameObject Hair;
    [SerializeField]
    private GameObject Beard;

    public HeadAnimationController HeadController;
    #endregion
    #region FaceGenSettings
    [Header("Face Setup:")]
    [SerializeField] private bool isFemale;                // set true if you want female mesh
    [SerializeField, Range(1, 5)] private int currentFace; // index of face
    [SerializeField, Range(0, 5)] private int currentMaterial; // index of material
    [SerializeField, Range(0, 5)] private int currentEyeMaterial;                  //index of iris materials
    [SerializeField, Range(0, 5)] private int currentHair;            //index of currently used hairstyle
    [SerializeField] private bool HairInHelmet;                       //should hair be inside helmet
    [SerializeField, Range(0, 5)] private int currentBeard;           // index of currently used beard
    #endregion
    #region PlayModeParams
    [Header("Playmode params:")]
    [SerializeField, Range(0, 12)] private int currentFaceColor;            // Index of currently used skin color 
    [SerializeField] private Color customFaceColor;                   // Color used when currentFaceColor = 12
    [SerializeField, Range(0, 12)] private int currentHairColor;            // Index of currently used Hair color 
    [SerializeField] private Color customHairColor;                   // Color used when currentHairColor = 12
    [SerializeField, Range(0f, 1f)] private float currentAge;               // Age overlay on face only, from 0 to 1 (18 to 60 uses in CC)
    #endregion

    private const string playerHairColorVarName = "_HairColor";
    private const string playerBeardColorVarName = "_Beard_Color";

    /// <summary>
    /// Main function to update faces in game using choosen parameters
    /// </summary>
    private void UpdateFaces()
    {
        // match correct mesh, avoiding scrool bar bug
        int _faceId = currentFace - 1;
        if (isFemale) { _faceId += CharactersConfig.MaleHeadsNumber; }
        SMR_Face.sharedMesh = CharactersConfig.FacesMesh[_faceId];

        //select correct material for face
        Material[] _mats = SMR_Face.sharedMaterials;
        if (currentMaterial == 0)
            _mats[0] = CharactersConfig.FaceMaterials[_faceId];
        else if (isFemale)
            _mats[0] = CharactersConfig.FaceMaterials[currentMaterial + CharactersConfig.MaleHeadsNumber - 1];
        else
            _mats[0] = CharactersConfig.FaceMaterials[currentMaterial - 1];

        //to use color change script it's needed to change entry at [3] which is material from Different Index List
        _mats[3] = CharactersConfig.EyebrowMaterials[_faceId];
        SMR_Face.sharedMaterials = _mats;


        //match correct mesh, teeth doesnt need correction
        SMR_Teeth.sharedMesh = CharactersConfig.TeethsMesh[_faceId];
        //match correct mesh, eyes doesnt need correction
        SMR_Eye.sharedMesh = CharactersConfig.EyesMesh[0];

        //update eyes info in head controller
        HeadController.EyePosition_L = CharactersConfig.EyePositionL[_faceId];
        HeadController.EyePosition_R = CharactersConfig.EyePositionR[_faceId];
        HeadController.SetEyePositions(CharactersConfig.EyePositionL[_faceId],  CharactersConfig.EyePositionR[_faceId]);


        //select correct material for Eye
        Material[] _matsEye = SMR_Eye.sharedMaterials;
        _matsEye[0] = CharactersConfig.eyeMaterials[currentEyeMaterial];
        SMR_Eye.sharedMaterials = _matsEye;

        //for male player update all hairs
        if (!isFemale)
        {
            //match correct mesh, hair has different clipping from other faces so ids are mistmatched
            SMR_Balaclava.sharedMesh = CharactersConfig.BalaclavaMesh[_faceId];
            if (currentHair == 0)
            {
                Hair = UpdateHairSkinedMesh(CharactersConfig.HairMalePrefabs, currentHair, Hair);
                Hair.SetActive(false);
                SMR_Balaclava.enabled = true;
            }
            else
            {
                Hair = UpdateHairSkinedMesh(CharactersConfig.HairMalePrefabs, currentHair - 1, Hair);
                Hair.SetActive(true);
                SMR_Balaclava.enabled = false;
            }

            if (currentBeard == 0)
            {
                Beard = UpdateHairSkinedMesh(CharactersConfig.BeardPrefabs, currentBeard + 1, Beard);
                Beard.SetActive(false);
            }
            else
            {
                Beard = UpdateHairSkinedMesh(CharactersConfig.BeardPrefabs, currentBeard, Beard);
                Beard.SetActive(true);
            }

            Beard.name = "Beard";

        }
        else
        {
            //for female disable balaclava and beard and change hair to female one
            SMR_Balaclava.enabled = false;

            if (Beard != null)
                Beard.SetActive(false);

            Hair = UpdateHairSkinedMesh(CharactersConfig.HairFemalePrefabs, currentHair, Hair);
        }

        //update Hair name to be consistent in camera gameobject selection
        Hair.name = "Hair";

        UpdateHairInhelmet();

        SkinnedMeshRenderer _newHair = Hair.GetComponentInChildren<SkinnedMeshRenderer>();
        SkinnedMeshRenderer _newBeard = Beard.GetComponentInChildren<SkinnedMeshRenderer>();
        int count = _newHair.sharedMesh.blendShapeCount;
        for (int i = 0; i < count; i++)
        {
            //matching hair to head identity
            if (i == currentFace - 1)
            {
                _newHair.SetBlendShapeWeight(i, 100);
                _newBeard.SetBlendShapeWeight(i, 100);
            }
            else
            {
                _newHair.SetBlendShapeWeight(i, 0);
                _newBeard.SetBlendShapeWeight(i, 0);
            }

            //hair should every time be inside helmet, so 100 - should be as it is in package
            if (i >= 5) //we want hair in helmet
            {
                if (HairInHelmet)
                {
                    _newHair.SetBlendShapeWeight(i, 100);
                }
                else
                {
                    _newHair.SetBlendShapeWeight(i, 0);
                }
            }
        }

        if (Application.isPlaying == false)
        {
            Debug.Log("Changing Face in EditMode - skipping changing colors");
            return;
        }

        UpdateHairColor();

        UpdateBeardColor();

        UpdateEyebrowsColor();

        UpdateSkinColor();
    }

    private void PreviewMaterialColors()
    {
        if (Application.isPlaying)
        {
            UpdateHairColor();

            UpdateBeardColor();

            UpdateEyebrowsColor();

            UpdateSkinColor();
        }
        else
        {
            Debug.Log("Preview woks only in playmode, run it in play to preview materials and then set same settings in prefab");
        }

    }

    /// <summary>
    /// Built changing skined mesh based on idntities index and name of CharacterCreator 2
    /// </summary>
    /// <param name="HeadPart"></param>
    /// <param name="id"></param>
    /// <param name="CreatedObject"></param>
    /// <returns></returns>
    private GameObject UpdateHairSkinedMesh(GameObject[] HeadPart, int id, GameObject CreatedObject)
    {
        if (CreatedObject != null)
            DestroyImmediate(CreatedObject);

        id %= HeadPart.Length;
        GameObject _newMesh = Instantiate(HeadPart[id]);
        SkinnedMeshRenderer[] _allSkinned = _newMesh.GetComponentsInChildren<SkinnedMeshRenderer>();
        if (_allSkinned.Length == 0 || _allSkinned[0] == null)
        {
            Debug.LogError("FaceSwapper UpdateHairColor: No SkinnedMeshRenderer");
            return null;
        }
        TargetSkinnedMeshRenderer = _allSkinned[0];

        RemapBonesToSkinnedMesh();
        TargetSkinnedMeshRenderer.GetComponent<Transform>().parent = SMR_Face.transform.parent;

        DestroyImmediate(_newMesh);

        return TargetSkinnedMeshRenderer.gameObject;        
    }

    /// <summary>
    /// Link skelelton for hairs object to face object
    /// </summary>
    private void RemapBonesToSkinnedMesh()
    {
        Dictionary<string, Transform> boneMap = new Dictionary<string, Transform>();
        foreach (Transform bone in SMR_Face.bones)
        {
            boneMap[bone.gameObject.name] = bone;
        }

        SkinnedMeshRenderer _renderer = TargetSkinnedMeshRenderer;
        Transform[] _newBone = new Transform[_renderer.bones.Length];
        for (int i = 0; i < _renderer.bones.Length; ++i)
        {
            GameObject bone = _renderer.bones[i].gameObject;
            if (!boneMap.TryGetValue(bone.name, out _newBone[i]))
            {
                Debug.Log("Unable to map bone \"" + bone.name + "\" to target skeleton.");
                continue;
            }
        }
        _renderer.bones = _newBone;
        TargetSkinnedMeshRenderer.rootBone = base.transform.FindDeepChild(TargetSkinnedMeshRenderer.rootBone.name);
        if (TargetSkinnedMeshRenderer.rootBone == null)
        {
            TargetSkinnedMeshRenderer.rootBone = SMR_Face.rootBone;
        }
    }

    /// <summary>
    /// Used to find required objects
    /// </summary>
    private void FindFields()
    {
        if (SMR_Face == null)
            SMR_Face = base.transform.Find("CC_Base_Body").GetComponent<SkinnedMeshRenderer>();

        if (SMR_Teeth == null)
            SMR_Teeth = base.transform.Find("CC_Base_Teeth").GetComponent<SkinnedMeshRenderer>();

        if (SMR_Eye == null)
            SMR_Eye = base.transform.Find("CC_Base_Eye").GetComponent<SkinnedMeshRenderer>();

        if (SMR_Balaclava == null)
            SMR_Balaclava = base.transform.Find("Balaclava").GetComponent<SkinnedMeshRenderer>();

        if (Hair == null)
            Hair = base.transform.Find("Hair").gameObject;
            
        if (Beard == null)
            Beard = base.transform.Find("Beard").gameObject;
    }

    /// <summary>
    /// Update current visible Hair color to selected
    /// </summary>
    public void UpdateHairColor()
    {
        if (Hair == null)
            return;

        //Get correct color if in custom char parsed new color, otherwise use one from library
        Color _newCol;
        if (currentHairColor == 12)
            _newCol = customHairColor;
        else
            _newCol = CharactersConfig.hairColors[currentHairColor];

        //get All materials and change it
        foreach (Material m in Hair.GetComponentInChildren<SkinnedMeshRenderer>().materials)
        {
            if (m == null) continue;
            m.SetColor(playerHairColorVarName, _newCol);
        }
    }

    /// <summary>
    /// Used to make hair be in or out of helmet
    /// </summary>
    public void UpdateHairInhelmet()
    {
        SkinnedMeshRenderer _hair = Hair.GetComponentInChildren<SkinnedMeshRenderer>();
        int count = _hair.sharedMesh.blendShapeCount;
        for (int i = 0; i < count; i++)
        {
            //hair should every time be inside helmet, so 100 - should be as it is in package
            if (i > 5)
            {
                if (HairInHelmet)
                {
                    _hair.SetBlendShapeWeight(i, 100);
                }
                else
                {
                    _hair.SetBlendShapeWeight(i, 0);
                }
            }
        }
    }

    /// <summary>
    /// Update current BEard color to selected one
    /// </summary>
    public void UpdateBeardColor()
    {
        if (Beard == null)
            return;

        Color _newCol;
        if (currentHairColor == 12)
            _newCol = customHairColor;
        else
            _newCol = CharactersConfig.hairColors[currentHairColor];

        foreach (Material m in Beard.GetComponentInChildren<SkinnedMeshRenderer>().materials)
        {
            if (m == null) continue;
            m.SetColor(playerBeardColorVarName, _newCol);
        }
    }

    /// <summary>
    /// Update eyebrows color to be same as hair one, should be slitghly lighter, but looks similar
    /// </summary>
    public void UpdateEyebrowsColor()
    {
        //Get correct color if in custom char parsed new color, otherwise use one from library
        Color _newCol;
        if (currentHairColor == 12)
            _newCol = customHairColor;
        else
            _newCol = CharactersConfig.hairColors[currentHairColor];

        _newCol *= 1.2f;


        Material m = SMR_Face.materials[3];
        if (m == null)
            return;

        m.SetColor("_Color", _newCol);
    }

    /// <summary>
    /// Update skin color to selected one
    /// </summary>
    public void UpdateSkinColor()
    {
        //Get correct color if in custom char parsed new color, otherwise use one from library
        Color _newCol;

        if (currentFaceColor == 12)
            _newCol = customFaceColor;
        else
            _newCol = CharactersConfig.skinColors[currentFaceColor];

        //Update Both colors
        SMR_Face.materials[0].SetColor("_color", _newCol);
        SMR_Face.materials[0].SetFloat("_Aging", currentAge);
    }

    private void Start()
    {
        UpdateHairColor();
        UpdateBeardColor();
        UpdateEyebrowsColor();
        UpdateSkinColor(); 

        HeadController.updateEyes();
    }

}
