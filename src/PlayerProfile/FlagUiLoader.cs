/*
 * Builds a grid of flag-patch buttons from the PNG files in StreamingAssets/Patches and lets the
 * player apply one to the profile. Start runs Init, which loads each texture and creates one
 * button per file under this RectTransform. Each button is recorded in the patches list, and that
 * list's order drives the five-per-row map and the explicit controller navigation links. A click
 * passes the button's texture to ProfileEditor.ChangePatch. The IUICancelElement members hook the
 * grid into the shared selection queue and remember which flag to reselect.
 */
using System.Collections.Generic;
using System.IO;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;

namespace PlayerProfile
{
    public class FlagUiLoader : MonoBehaviour , IUICancelElement
    {
        [SerializeField]
        private GameObject emptyButtonPrefab;
        [SerializeField]
        private ProfileEditor profileEditor;
        [SerializeField] 
        private int maximumFlags = 400;
        [SerializeField]
        private Dictionary<int, int> rowPatchesDictionary = new Dictionary<int, int>();
        
        private int rowAmount;
        
        private string patchesFolderPath;
        private RectTransform parentTransform;
        [SerializeField]
        private Scrollbar scrollbar;
        [SerializeField]
        private GameObject nextSelectected;//The next selected UI to display for this Group of panels
        /// <summary>
        /// Button reselected when the grid regains focus; it starts as the first patch and is
        /// replaced by SetLastSelectedFlag.
        /// </summary>
        private GameObject firstSelectedFlag;

        /// <summary>
        /// Buttons in grid order; every index rule below assumes five consecutive entries per row.
        /// </summary>
        [SerializeField] private List<Button> patches;

    

        void Start()
        {
            Init();
        }

        void Init()
        {
            patchesFolderPath = Path.Combine(Application.streamingAssetsPath, "Patches/");
            parentTransform = GetComponent<RectTransform>();
            LoadFlags();
            // Requires patches to hold at least one button after LoadFlags, since index 0 is read
            // directly.
            firstSelectedFlag = patches[0].gameObject;
        }

        void LoadFlags()
        {

            var totalFlags = 0;

            // Get all patch file paths in the specified directory
            string[] patchFilePaths =
                Directory.GetFiles(patchesFolderPath, "*.png", SearchOption.TopDirectoryOnly);

            // Wires the prefab's own Button to apply the prefab's RawImage texture, before any
            // file buttons are created.
            InitDefaultPatchButton();


            // Load and create UI elements for each patch
            foreach (var patchPath in patchFilePaths)
            {
                // Load the actual image
                Texture2D textureFromPatch = ReadImage(patchPath);

                // Instantiate the patch prefab and set properties
                CreateButtonEntry(textureFromPatch, Path.GetFileNameWithoutExtension(patchPath));

                // The count is checked after each button is made, so exactly maximumFlags files
                // load when more exist; Directory.GetFiles promises no order, so which ones load
                // is not fixed.
                totalFlags += 1;
                if (totalFlags == maximumFlags)
                {
                    break;
                }
            }

            // The row map and rowAmount must be built here, before SetPatchesVerticalNav reads
            // them.
            splitPatchesToRows();
            // Rearrange buttons so the Left side buttons point to the right button to their right and right point to the left
            SetPatchesHorizontalNav();
            SetPatchesVerticalNav();
        }

        void InitDefaultPatchButton()
        {
            if (emptyButtonPrefab != null)
            {
                Texture2D textureFromPatch = emptyButtonPrefab.GetComponent<RawImage>().texture as Texture2D;

                emptyButtonPrefab.GetComponent<Button>().onClick
                    .AddListener(delegate {  OnPatchButtonPressed(textureFromPatch); });
            }
        }
        
        Texture2D ReadImage(string patchPath)
        {
            // The 512x512 size is only a starting point: LoadImage resizes the texture to the
            // decoded PNG and returns false if the bytes are not a valid image.
            Texture2D textureFromPatch = new Texture2D(512, 512);
            //Load the Picture texture from the file
            byte[] ba = File.ReadAllBytes(patchPath);
            textureFromPatch.LoadImage(ba);
            textureFromPatch.wrapMode = TextureWrapMode.Clamp;
            return textureFromPatch;
        }

        void CreateButtonEntry(Texture2D textureFromPatch, string name)
        {
            if (emptyButtonPrefab != null)
            {
                GameObject patchEntry = Instantiate(emptyButtonPrefab, parentTransform);
                // The instance is named after its file, so other code can find it with
                // Transform.Find, as ProfileEditorUi does with its configured patch name.
                patchEntry.name = name;

                patchEntry.GetComponent<RawImage>().texture = textureFromPatch;

                patches.Add(patchEntry.GetComponent<Button>());
               

                // The delegate captures this call's texture, so each button applies its own image.
                patchEntry.GetComponent<Button>().onClick
                    .AddListener(delegate { OnPatchButtonPressed(textureFromPatch); });
            }
            else
            {
                Debug.LogError("Button prefab missing! Add it in inspector!");
            }
        }

        void OnPatchButtonPressed(Texture2D textureFromButtonPress)
        {
            if (profileEditor != null)
            {
                profileEditor.ChangePatch(textureFromButtonPress);
            }
        }

        public void splitPatchesToRows()
        {
             InitRowDictionary(CountRows());

        }

        /// <summary>
        /// This is the ceiling of patches.Count / 5. For example, 12 patches give 12 % 5 = 2, so 12
        /// / 5 + 1 = 3 rows. An empty list gives 0, and a null list returns 0 without resetting
        /// rowAmount.
        /// </summary>
        public int CountRows()
        {
            if (patches == null)
            {
                return 0;
            }
            rowAmount=0;

            if (patches.Count % 5 == 0)
            {
                rowAmount = patches.Count / 5;
            }
            else
            {
                rowAmount = patches.Count / 5 +1;
            }

            return rowAmount;
        }

        /// <summary>
        /// The counter steps after every fifth button. For example, with 12 patches, indices 0–4
        /// map to row 0, 5–9 to row 1 and 10–11 to row 2.
        /// </summary>
        public void InitRowDictionary(int rowsCount )
        {
            rowPatchesDictionary.Clear();
            int index = 0;

            for (int i = 0; i < patches.Count; i++)
            {
                rowPatchesDictionary.Add( i , index );
                
                if ((i+1)%5 == 0)
                {
                    index++;
                }
            }
        }

        // links each patch button to the buttons in the rows above and below it
        public void SetPatchesVerticalNav()
        {
            // When an index is missing from the map, TryGetValue leaves rowIndex at 0, so that
            // index is treated as the top row.
            var rowIndex = 0;

            for (int i = 0; i < patches.Count; i++)
            {
                rowPatchesDictionary.TryGetValue(i, out rowIndex);

                if (rowAmount == 1)
                {
                    patches[i].GetComponent<Button>().SetNavigationUp(null);
                    patches[i].GetComponent<Button>().SetNavigationDown(null);
                }
                else
                {
                    if (rowIndex == 0)
                    {
                        // In the top row, a button links down to the one five places on, if it
                        // exists. For example, with 7 patches index 1 goes down to 6, while index
                        // 3 (no index 8) gets no down link.
                        if (i + 5  < patches.Count)
                        {
                            patches[i].GetComponent<Button>().SetNavigationDown(patches[i + 5].GetComponent<Button>());
                        }
                        else
                        {
                            patches[i].GetComponent<Button>().SetNavigationDown(null);
                        }
                        
                        patches[i].GetComponent<Button>().SetNavigationUp(null);
                    }
                    else if (rowIndex == rowAmount - 1)
                    {
                        // A last-row button links up to the button five places back, for example
                        // index 10 up to 5 with 12 patches.
                        patches[i].GetComponent<Button>().SetNavigationUp(patches[i-5].GetComponent<Button>());
                        patches[i].GetComponent<Button>().SetNavigationDown(null);
                    }
                    else
                    {
                        patches[i].GetComponent<Button>().SetNavigationUp(patches[i - 5].GetComponent<Button>());
                        if (i + 5 < patches.Count)
                        {
                            patches[i].GetComponent<Button>().SetNavigationDown(patches[i + 5].GetComponent<Button>());
                        }
                        else
                        {
                            // A middle-row button with nothing directly below drops to the final
                            // patch instead. For example, with 12 patches, index 7 (no index 12)
                            // goes down to 11.
                            patches[i].GetComponent<Button>().SetNavigationDown(patches[patches.Count-1].GetComponent<Button>());
                        }
                    }
                }
            }

        }

        public void SetPatchesHorizontalNav()
        {
            for (int i = 0; i < patches.Count; i++)
            {
                if (patches.Count == 1 )
                {
                    patches[i].gameObject.GetComponent<Button>().SetNavigationRight(null);
                    patches[i].gameObject.GetComponent<Button>().SetNavigationLeft(null);
                }
                else if((i == 0 || i%5 == 0) )
                {
                    // A row start (index 0 or any multiple of five) gets no left link. It links
                    // right to the next button unless it is the final patch, so with 11 patches
                    // index 10 gets no horizontal link on either side.
                    patches[i].gameObject.GetComponent<Button>().SetNavigationLeft(null);
                    if (i!=patches.Count-1)
                    {
                        patches[i].gameObject.GetComponent<Button>().SetNavigationRight(patches[i+1].GetComponent<Button>());

                    }
                    else
                    {
                        patches[i].gameObject.GetComponent<Button>().SetNavigationRight(null);

                    }
                }
                else if(i == patches.Count-1 || (i + 1) % 5 == 0)
                {
                    // A row end, meaning the fifth in its row or the final patch, links left to
                    // the previous button and has no right link, for example indices 4 and 11 of
                    // 12.
                    patches[i].gameObject.GetComponent<Button>().SetNavigationLeft(patches[i-1].GetComponent<Button>());
                    patches[i].gameObject.GetComponent<Button>().SetNavigationRight(null);
                } 
                else
                {
                    patches[i].gameObject.GetComponent<Button>().SetNavigationLeft(patches[i - 1].GetComponent<Button>());
                    patches[i].gameObject.GetComponent<Button>().SetNavigationRight(patches[i+1].GetComponent<Button>());
                }
            }

        }

        #region IUICancelElement

        public void SetLastSelectedFlag(GameObject lastFlag)
        {
            firstSelectedFlag = lastFlag;
        }

        public void MainButtonClick()
        {
            // Adds this element to the shared queue under key 2 only if it is not already there,
            // then selects the remembered flag.
            UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, 2);

            UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.setSelected(firstSelectedFlag);
        }
        public bool OnCancel(out bool removeElement )
        {
            // Reports removeElement as false and instead removes queue key 2, the same key
            // MainButtonClick adds, itself; selection then moves to the parent object.
            removeElement = false;

            UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(2);
            UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.setSelected(transform.parent.gameObject);
            
            return true;
        }

        public void OnCancelForce()
        {
        }

        public bool OnScrollVertical(float value)
        {
            // Scrolls by half the visible fraction per unit of input, for example size 0.2 and
            // value 1 add 0.1, and Scrollbar clamps its value to 0–1. Input is reported as handled
            // even when the scrollbar is hidden.
            if (scrollbar.gameObject.activeSelf)
            {
                scrollbar.value += value * (scrollbar.size/2f);
            }
            return true;
            
        }

        public bool OnScrollHorizontal(float value)
        {
            return false;
         }

        public GameObject GetFirstSelected()
        {
            return firstSelectedFlag;
                
        }
        #endregion
    }
}
