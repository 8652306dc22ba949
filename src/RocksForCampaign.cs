using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

/// <summary>
/// Gives each terrain chunk its rocks when the chunk activates. It uses a hand-placed rock object
/// whose name matches the chunk, or else clones of PrefabRock at the chunk's RockSpot markers.
/// </summary>
public class RocksForCampaign : MonoBehaviour
{
    // Event dla campaign
    public static OnActivatingEvent SetActiveEvent;
    public delegate void OnActivatingEvent(Terrain _chunk, bool isActive);

    // Skały przypisane z pierwszych chunków w Editorze - wykorzystywane tylko dla chunków Campaign
    [Header("Skały do włączania dla pierwszych 15 chunków")]
    public GameObject[] RockForSeeds;

    // Prefab tworzonych skał
    [Header("Prefab skał do spawnowania dla pozostałych chunków")]
    [Space(5)]
    public GameObject PrefabRock;

    private void Awake()
    {
        // Ustawiamy prefab na bardzo daleką odległość aby go nie było widać gdy nie spawnuje
        PrefabRock.transform.position = new Vector3(0, -9000, 0); // Move far away

        // Uruchamiam prefab 
        if (!PrefabRock.activeSelf) PrefabRock.SetActive(true); // Ważne dla tworzenia w Terrain trees i Instatne

        // Dla każdego chunk
        for (int i = 0; i < MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.transform.childCount; i++)
        {
            // Dodajemy komponent
            if (!MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.transform.GetChild(i).GetComponent<CallTerrainEvents>())
            {
                // SetActive later calls CallTerrainEvents on each chunk, so the component must
                // exist before the first SetActive for it.
                MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.transform.GetChild(i).gameObject.AddComponent<CallTerrainEvents>();
            }

            // Jeśli chunk jest w ogóle aktywny
            if (MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.transform.GetChild(i).gameObject.activeSelf)
            {
                // Od razu uruchamiamy setBlocks
                SetActive(MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.transform.GetChild(i).GetComponent<Terrain>(), true);
            }
        }

        // Podpinamy pod event
        SetActiveEvent += SetActive;
    }

    private void PrepareStarted(Terrain _Terrain)
    {
        if (!_Terrain.GetComponent<CallTerrainEvents>())
        {
            _Terrain.gameObject.AddComponent<CallTerrainEvents>();
        }
    }

    // Chunk jest aktywowany - tworzymy lub włączamy jego skały
    private void SetActive(Terrain _Terrain, bool ChunkIsActive)
    {
        // Jeśli chunk jest aktywny
        if (ChunkIsActive)
        {
            // Tworzymy nowy obiekt w którym będą skały
            GameObject _BlocksObj;

            // Dla pierwszych chunków z seeda
            for (int i = 0; i < RockForSeeds.Length; i++)
            {
                // Jeśli skała o odpowiedniej nazwie istnieje
                if (RockForSeeds[i].name == _Terrain.name)
                {
                    // A matching hand-placed object wins, and no clones or save entry are made for
                    // that chunk.
                    RockForSeeds[i].SetActive(true);
                    _Terrain.GetComponent<CallTerrainEvents>().SetRocks(RockForSeeds[i]); // Terrain wykorzystane aby włączyć GameObject dopiero gdy wszystko jest już zintegrowane na Scenie
                    return; // Kończymy funckję
                }
            }

            // Skały dla Kampanii 
            #region Campaign

            // Tworzymy Obiekt
            _BlocksObj = new GameObject(_Terrain.name);
            // Clone positions are local, so this parent must sit at the chunk's origin.
            _BlocksObj.transform.position = _Terrain.transform.position;

            // Jeśli nie istnieją zapisane dane przesunięcia skał dla nowego chunk
            if (!ES2.Exists("EnviroData?tag=" + _Terrain.name))
            {
                // Miejsca w których będą skały
                var _Blocks = _Terrain.GetComponentsInChildren<RockSpot>();

                // Miejsca dla danych obrotów
                float[] _Rot = new float[_Blocks.Length];

                // Tworzymy skały
                for (int i = 0; i < _Blocks.Length; i++)
                {
                    // Tworzymy mesh
                    GameObject _Block = GameObject.Instantiate(PrefabRock, _BlocksObj.transform);

                    _Block.transform.localPosition = _Blocks[i].transform.localPosition;
                    // The integer overload gives whole degrees from 1 to 359.
                    _Block.transform.localEulerAngles = new Vector3(0, Random.Range(1, 360), 0);

                    // Dodajemy do zapisu
                    _Rot[i] = _Block.transform.localEulerAngles.y;
                }

                // Zapisujemy obroty poszczególnych skał
                ES2.Save(_Rot, "EnviroData?tag=" + _Terrain.name);
            }
            else
            {
                // Miejsca w których będą skały
                var _Blocks = _Terrain.GetComponentsInChildren<RockSpot>();

                // Ładujemy dane o obrotach
                float[] _Rot = ES2.LoadArray<float>("EnviroData?tag=" + _Terrain.name);

                // Tworzymy skały
                for (int i = 0; i < _Blocks.Length; i++)
                {
                    // Tworzymy mesh
                    GameObject _Block = GameObject.Instantiate(PrefabRock, _BlocksObj.transform);

                    // Saved rotations are matched to spots by index, so the RockSpot children's
                    // count and order must match the saved array.
                    _Block.transform.localPosition = _Blocks[i].transform.localPosition;
                    _Block.transform.localEulerAngles = new Vector3(0, _Rot[i], 0);
                }
            }
            #endregion

            // Dodajemy logikę do chunk
            _Terrain.GetComponent<CallTerrainEvents>().SetRocks(_BlocksObj); // Terrain wykorzystane aby włączyć GameObject dopiero gdy wszystko jest już zintegrowane na Scenie
        }
    }

    private void OnDestroy()
    {
        SetActiveEvent -= SetActive;
    }
}
