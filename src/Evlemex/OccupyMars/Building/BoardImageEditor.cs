/*
 * Loads PNG files from a StreamingAssets folder into sprites, up to maxIcons of them, and builds
 * one picker button per sprite from a prefab. The player previews a sprite and then commits it to
 * a final image. Awake loads the icons, and Start either applies fixed image sizes or records the
 * measured ones. Clicking a button calls ReplacePreview, which fits the chosen sprite into the
 * preview box. DisableEditScreen or SetSpriteAfterLoad then call OnFinish, which copies the
 * preview sprite into the final image. imageButtonsNew and spritesFromTexture are filled in step,
 * so index i in one matches index i in the other, with the prefab's own sprite first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.Building
{
    public class BoardImageEditor : MonoBehaviour
    {
        /// <summary>
        /// Index into imageButtonsNew of the most recently chosen button, set by ReplacePreview; it
        /// stays -1 until a choice is made.
        /// </summary>
        private int lastButtonId = -1;

        public int LastButtonId
        {
            get { return lastButtonId; }
            set { lastButtonId = value; }
        }

        [SerializeField] private string imagePanelGroupName;
        [SerializeField] private Image previewEditImage;
        [SerializeField] private Image finalImage;
        [SerializeField] private RectTransform buttonsContainer;
        [SerializeField] private Button emptyButtonPrefab;
        [SerializeField] private bool autoImageSize = true;
        [SerializeField] private RectTransform mainImageTransform;
        [SerializeField] private RectTransform previewImageTransform;
        /// <summary>
        /// Applied to mainImageTransform when autoImageSize is false; otherwise Start overwrites it
        /// with the measured rect, and it becomes the box that final sprites are fitted into.
        /// </summary>
        [SerializeField] private Vector2 mainImageSize;
        [SerializeField] private Vector2 previewImageSize;

        [SerializeField] List<Button> imageButtonsNew = new List<Button>();
        [SerializeField] List<Sprite> spritesFromTexture = new List<Sprite>();
        /// <summary>
        /// Limits only the PNG files read; the default prefab button is added on top, so up to
        /// maxIcons + 1 buttons can exist.
        /// </summary>
        [SerializeField] int maxIcons = 40;

        private string iconsFolderPath;

        private void Awake()
        {
            Init();
        }

        private void Init()
        {
            iconsFolderPath = Path.Combine(Application.streamingAssetsPath, "BoardIcons/");
            LoadIcons();
        }

        private void LoadIcons()
        {
            var iconsCount = 0;
            // Directory.GetFiles throws if the folder does not exist, and it does not guarantee
            // file order, so button indices follow whatever order the file system returns.
            var iconPaths = Directory.GetFiles(iconsFolderPath, "*.png", SearchOption.TopDirectoryOnly);
            // Runs before the loop so that the prefab's own sprite takes index 0 in both parallel
            // lists.
            InitDefaultPatchButton();
            foreach (var patchPath in iconPaths)
            {
                var texture = ReadImage(patchPath);
                CreateButtonEntry(texture, Path.GetFileNameWithoutExtension(patchPath));
                iconsCount++;
                // The count is tested after the increment, so with maxIcons 40 the 40th file is
                // loaded and then the loop stops; a maxIcons of 0 or less never matches and every
                // file is loaded.
                if (iconsCount == maxIcons)
                    break;
            }
            //make image and imagePrev invisible
            finalImage.color = new Color(finalImage.color.r, finalImage.color.g, finalImage.color.b, 0);
            // Both images stay hidden at alpha 0 until ReplacePreview makes them visible on the
            // first pick.
            previewEditImage.color = new Color(previewEditImage.color.r, previewEditImage.color.g, previewEditImage.color.b, 0);
            SetSaveButtonNav();
        }

        private void Start()
        {
            if (!autoImageSize)
            {
                mainImageTransform.sizeDelta = mainImageSize;
                previewImageTransform.sizeDelta = previewImageSize;
                return;
            }

            // Measured after layout, in Start rather than Awake; CalculateMultiplayer later uses
            // these sizes as the fitting box.
            mainImageSize = new Vector2(mainImageTransform.rect.width, mainImageTransform.rect.height);
            previewImageSize = new Vector2(previewImageTransform.rect.width, previewImageTransform.rect.height);
        }

        public void SetSaveButtonNav()
        {
            if (imageButtonsNew.Count > 0)
            {
                // Links each button to its list neighbour for left/right navigation; the loop
                // starts at 1, so a list of one button gets no links.
                for (int i = 1; i < imageButtonsNew.Count; i++)
                {
                    imageButtonsNew[i].SetNavigationLeft(imageButtonsNew[i - 1]);
                    imageButtonsNew[i - 1].SetNavigationRight(imageButtonsNew[i]);
                }
            }
        }

        private void InitDefaultPatchButton()
        {
            if (emptyButtonPrefab != null)
            {
                // The prefab doubles as the empty choice: its first child's Image sprite becomes
                // entry 0, and the prefab itself gets the click handler.
                spritesFromTexture.Add(emptyButtonPrefab.transform.GetChild(0).GetComponent<Image>().sprite);
                emptyButtonPrefab.onClick.RemoveAllListeners();
                emptyButtonPrefab.onClick.AddListener(delegate { ReplacePreview(emptyButtonPrefab); });
                imageButtonsNew.Add(emptyButtonPrefab);
            }
        }

        private Texture2D ReadImage(string patchPath)
        {
            // The 1x1 size is only a placeholder; LoadImage resizes the texture to the PNG's
            // dimensions.
            var texture = new Texture2D(1, 1);
            var pngBytes = File.ReadAllBytes(patchPath);
            texture.LoadImage(pngBytes);
            texture.wrapMode = TextureWrapMode.Clamp;
            return texture;
        }

        private void CreateButtonEntry(Texture2D textureFromImage, string name)
        {

            Button instantinatedButton;
            if (emptyButtonPrefab != null)
            {
                instantinatedButton = Instantiate(emptyButtonPrefab, buttonsContainer);
                instantinatedButton.name = name;
                // The sprite covers the whole texture and has its pivot at the bottom-left corner
                // (Vector2.zero).
                Sprite newSprite = Sprite.Create(textureFromImage,
                    new Rect(0f, 0f, textureFromImage.width, textureFromImage.height), Vector2.zero);
                instantinatedButton.transform.GetChild(0).GetComponent<Image>().sprite = newSprite;
                spritesFromTexture.Add(newSprite);
                instantinatedButton.onClick.RemoveAllListeners();
                // The lambda captures this call's own clone, so each button passes itself to
                // ReplacePreview.
                instantinatedButton.onClick.AddListener(delegate { ReplacePreview(instantinatedButton); });
                imageButtonsNew.Add(instantinatedButton);
            }
            else
            {
                Debug.LogError("Button prefab missing! Add it in inspector!");
            }
        }

        public void EnableEditScreen(ChangePanelGroup mainChangePanel)
        {
            mainChangePanel.EnableGroup(imagePanelGroupName);
        }

        public void DisableEditScreen(ChangePanelGroup mainChangePanel)
        {
            mainChangePanel.DisableLastGroup();
            OnFinish();
        }

        public void ReplacePreview(Button button)
        {
            // A null preview sprite means nothing has been picked yet, so alpha is raised to 1
            // only on the first pick.
            if(previewEditImage.sprite == null)
            {
                // make final image and preview image visible
                finalImage.color = new Color(finalImage.color.r, finalImage.color.g, finalImage.color.b, 1);
                previewEditImage.color = new Color(previewEditImage.color.r, previewEditImage.color.g, previewEditImage.color.b, 1);
            }

            // The button's position in imageButtonsNew is also its sprite's index; a button that
            // is not in the list gives -1, and the sprite lookup then throws
            // ArgumentOutOfRangeException.
            var index = imageButtonsNew.IndexOf(button);
            lastButtonId = index;
            var mySprite = spritesFromTexture[index];
            // Example: a 200x100 preview box and a 64x64 sprite give factors 3.125 and 1.5625; the
            // smaller one wins, so the preview becomes 100x100.
            var multiplayer = CalculateMultiplayer(previewImageSize, mySprite.rect.size);
            EditImage(previewEditImage, mySprite, previewImageTransform, mySprite.rect.size, multiplayer);
        }

        private void OnFinish()
        {
            // With nothing picked, the final image is left unchanged.
            if (GetSprite() == null)
            {
                return;
            }

            var multiplayer = CalculateMultiplayer(mainImageSize, GetSprite().rect.size);
            EditImage(finalImage, GetSprite(), mainImageTransform, GetSprite().rect.size, multiplayer);
        }

        /// <summary>
        /// Takes the smaller ratio so that the scaled sprite fits both dimensions while keeping its
        /// aspect ratio; a zero target dimension makes the float division yield infinity.
        /// </summary>
        private float CalculateMultiplayer(Vector2 startSize, Vector2 targetSize)
        {
            var byWidth = startSize.x / targetSize.x;
            var byHeight = startSize.y / targetSize.y;
            return Mathf.Min(byWidth, byHeight);
        }

        void EditImage(Image imageToChange, Sprite newSprite, RectTransform transformToScale, Vector2 imageSize,
            float multiplayer)
        {
            transformToScale.sizeDelta = imageSize * multiplayer;
            imageToChange.sprite = newSprite;
        }

        public Sprite GetSprite()
        {
            return previewEditImage.sprite;
        }

        public void SetSpriteAfterLoad(int ButtonId)
        {
            // Only the upper bound is tested; a negative id reaches the list indexer, which throws
            // ArgumentOutOfRangeException.
            if (ButtonId > imageButtonsNew.Count - 1)
            {
                Debug.LogError("ButtonID out of range");
                return;
            }

            // Setting the preview first matters, because OnFinish copies whatever sprite the
            // preview holds into the final image.
            ReplacePreview(imageButtonsNew[ButtonId]);
            OnFinish();
        }
    }
}
