/*
 * Builds one button per BuildingInfoHolder asset found under Resources/BuildInfo and shows the
 * chosen entry's graphic and translated description. Each button stores its index in loadID and
 * calls back through the static Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadBuildingInfoData : MonoBehaviour
{
    public GameObject DefaultButton;
    public Image img;
    public Text StatsInfo;
    public Text BuildingInfo;

    BuildingInfoHolder[] AvilableBuildingInfo;

    public static LoadBuildingInfoData Instance;

    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        AvilableBuildingInfo = Resources.LoadAll<BuildingInfoHolder>("BuildInfo");
        LoadList();
    }

    public void LoadList()
    {
        // The template button itself stands for entry 0, so copies start at index 1; at least one
        // asset must exist.
        DefaultButton.GetComponentInChildren<Text>().text = AvilableBuildingInfo[0].name;
        for (int i = 1; i < AvilableBuildingInfo.Length; i++)
        {
            GameObject button = Instantiate(DefaultButton);
            button.transform.SetParent(transform);
            button.GetComponent<LoadSingleBuildingInfo>().loadID = i;
            button.GetComponentInChildren<Text>().text = AvilableBuildingInfo[i].name;
        }
    }

    public void LoadItem(int id)
    {
        img.transform.parent.gameObject.SetActive(true);
        img.sprite = AvilableBuildingInfo[id].InfoGrafic;
        BuildingInfo.text = Language.Get(AvilableBuildingInfo[id].Opis);
    }
}
