/*
 * Holds the art used to assemble a character head as one ScriptableObject asset: colour palettes
 * for hair and skin, eye, eyebrow and face materials, hair and beard prefabs, and mesh arrays for
 * each head part. Nothing in this type reads the arrays, so any link between entries at the same
 * index lies with the code that uses the asset.
 */
using UnityEngine;

public class CharacterHeadMeshes : ScriptableObject {
    [SerializeField]
    public Color[] hairColors;

    [SerializeField]
    public Material[] eyeMaterials;

    [SerializeField]
    public Color[] skinColors;

    /// <summary>
    /// The three prefab arrays have no [SerializeField], but Unity still serializes them because
    /// they are public, as it does every other field here.
    /// </summary>
    public GameObject[] HairMalePrefabs;

    public GameObject[] HairFemalePrefabs;

    public GameObject[] BeardPrefabs;

    [SerializeField]
    public int MaleHeadsNumber;

    [SerializeField]
    public Mesh[] FacesMesh;

    [SerializeField]
    public Mesh[] TearLinesMesh;

    [SerializeField]
    public Mesh[] TeethsMesh;

    [SerializeField]
    public Mesh[] TonguesMesh;

    [SerializeField]
    public Mesh[] EyesMesh;

    [SerializeField]
    public Mesh[] BalaclavaMesh;

    [SerializeField]
    public Mesh[] EyebrowsMesh;

    [SerializeField]
    public Material[] EyebrowMaterials;

    [SerializeField]
    public Material[] FaceMaterials;
    public Vector3[] EyePositionL;
    public Vector3[] EyePositionR;
}
