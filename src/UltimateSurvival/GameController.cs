/*
 * Gives the rest of the game static access to scene objects and shared data. Most references are
 * found lazily: the first read of a static property searches the scene or the player and caches
 * the result in a static field. A later read searches again only while the cached value compares
 * equal to null, as a destroyed Unity object does. Awake fills the other static properties once,
 * by copying the serialized databases and reading components from this object and from the local
 * player. Several getters build on others, so the player and GUI controller found first decide
 * what the derived lookups return.
 */
using UltimateSurvival.GUISystem;
using UltimateSurvival.InputSystem;
using UnityEngine;
using System.Collections.Generic;
namespace UltimateSurvival
{
    /// <summary>
    /// Uwaga! Skrypt w sumie nie jest stricte związany z mechaniką gry, chociaż znajdują się tu wszystkie zasoby gry które wykorzystuje skrypt GameController
    /// </summary>
    public class GameController : MonoSingleton<GameController>
    {
        [SerializeField]
        InteractablesManager interactablesManager;

        public InteractablesManager InteractablesManager
        {
            get { return interactablesManager; }
        }

        public Sprite GetFuseDirectionArrow()
        {
            // Reads the second entry, so fuseBoxTextureList must hold at least two sprites or this
            // throws ArgumentOutOfRangeException.
            return fuseBoxTextureList[1];
        }
        private static PlayerForceMover playerForceMover;
        public static PlayerForceMover PlayerForceMover
        {
            get
            {
                // Resolved through LocalPlayer, so a missing PlayerEventHandler makes this throw.
                // The component is looked for on the player's own GameObject only, not on its
                // children.
                if (playerForceMover == null)
                {
                    playerForceMover = LocalPlayer.gameObject.GetComponent<PlayerForceMover>();
                }
                return playerForceMover;
            }
        }


        public static float NormalizedTime { get; set; }
        public bool touchscreenStarted;
        public AirlockBase doorAnimation;
        public AirlockBase doorDecompression;
        public AirlockBase doorForceOpen;
        public bool sleepLimit;

        [Header("Miejsce startu gracza")]
        public Transform spawnInBase;
        public Transform spawnInDestroyedBase;

        public List<Sprite> fuseBoxTextureList;

        // pancerze
        public bool HeavySuitWorn;

        public bool isOnlyOneDoorInTrigger = true;

        public void setHeavySuitWorn(bool isSet)
        {
            HeavySuitWorn = isSet;
        }

        public bool getHeavySuitWorn()
        {
            return HeavySuitWorn;
        }

        public List<GameObject> airObjects = new List<GameObject>();


        [SerializeField]
        private SurfaceDatabase m_SurfaceDatabase;

        [SerializeField]
        private ItemDatabase m_ItemDatabase;

        private static InputManager m_InputManager;
        private static PlayerEventHandler m_Player;
        private static CrosshairManager m_Crossair;
        private static GUIController m_GUIController;
        private static DragableObjectController m_DragableController;

        private void Awake()
        {
            //Init audio
            Audio = GetComponentInChildren<AudioUtils>();

            // Reading LocalPlayer here means a PlayerEventHandler must already be in the scene
            // when Awake runs. The camera comes from the child that FindDeepChild returns for
            // "World Camera".
            WorldCamera = LocalPlayer.transform.FindDeepChild("World Camera").GetComponent<Camera>();

            // The serialized databases are copied into static properties so other code can reach
            // them without going through Instance. They stay null until this Awake has run.
            SurfaceDatabase = m_SurfaceDatabase;
            ItemDatabase = m_ItemDatabase;

            TerrainHelpers = GetComponent<TreeManager>();
        }

        public static PlayerEventHandler LocalPlayer {
            get {
                // When no PlayerEventHandler exists the field stays null, so every read repeats
                // the scene search until one appears.
                if (m_Player == null) {
                    m_Player = FindObjectOfType<PlayerEventHandler>();
                }

                return m_Player;
            }
        }

        public static DragableObjectController DragableController {
            get {
                if (m_DragableController == null) {
                    m_DragableController = LocalPlayer.GetComponent<DragableObjectController>();
                }

                return m_DragableController;
            }
        }

        public static CrosshairManager Crossair {
            get {
                if (m_Crossair == null) {
                    // Depends on controllerGUI being found first. GetComponentInChildren also
                    // checks the GUIController's own GameObject.
                    m_Crossair = controllerGUI.GetComponentInChildren<CrosshairManager>();
                }

                return m_Crossair;
            }
        }

        public static InputManager InputManager {
            get {
                if (m_InputManager == null) {
                    m_InputManager = FindObjectOfType<InputManager>();
                }

                return m_InputManager;
            }
        }

        public static GUIController controllerGUI {
            get {
                if (m_GUIController == null) {
                    m_GUIController = FindObjectOfType<GUIController>();
                }

                return m_GUIController;
            }
        }

        public static AudioUtils Audio { get; private set; }
        public static Camera WorldCamera { get; private set; }
        public static SurfaceDatabase SurfaceDatabase { get; private set; }
        public static ItemDatabase ItemDatabase { get; private set; }
        public static TreeManager TerrainHelpers { get; private set; }

        public static bool CarryLargeObject
        {
            // True only when a draggable object is selected and it reports IsLarge. An empty
            // selection gives false.
            get { return LocalPlayer.SelectedDragableObject.Get() != null && LocalPlayer.SelectedDragableObject.Get().IsLarge; }
        }

        //intro
        private static IntroController introController;
        public static IntroController IntroController
        {
            get
            {
                if (introController == null)
                {
                    introController = FindObjectOfType<IntroController>();
                }

                return introController;
            }
        }
    }
}
