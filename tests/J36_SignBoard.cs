using System.Collections.Generic;
using System.Reflection;
using Evlemex.OccupyMars.Building;
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using UltimateSurvival.Building;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J36: a sign board's text and chosen image go out on DataManager's save event and come back on a
/// second board (same piece ID) at the load-finish event. The image editor is set up with its buttons and sprites
/// as LoadIcons would leave them (its Awake reads icon files from StreamingAssets, which the test does not hold).</summary>
public class J36_SignBoard : EngineTest
{
    class Board
    {
        public BoardInteraction interaction;
        public BoardTextEditor text;
        public BoardImageEditor image;
        public TMP_Text finalText;
        public Image finalImage;
        public RectTransform finalRect;
        public List<Sprite> sprites;
    }

    Board MakeBoard(int pieceId)
    {
        var root = new GameObject("Board");
        root.SetActive(false);
        var b = new Board();
        var piece = root.AddComponent<BuildingPiece>();
        piece.ID = pieceId;

        b.text = root.AddComponent<BoardTextEditor>();
        Set(b.text, "textInput", new GameObject("Input").AddComponent<TMP_InputField>());
        b.finalText = new GameObject("FinalText").AddComponent<TextMeshProUGUI>();
        Set(b.text, "finalText", b.finalText);

        var imageRoot = new GameObject("ImageEditor");
        imageRoot.SetActive(false); // stays off: its Awake reads the icon files
        b.image = imageRoot.AddComponent<BoardImageEditor>();
        b.finalImage = new GameObject("Final").AddComponent<Image>();
        Set(b.image, "finalImage", b.finalImage);
        Set(b.image, "previewEditImage", new GameObject("Preview").AddComponent<Image>());
        b.finalRect = new GameObject("MainRect").AddComponent<RectTransform>();
        Set(b.image, "mainImageTransform", b.finalRect);
        Set(b.image, "previewImageTransform", new GameObject("PrevRect").AddComponent<RectTransform>());
        Set(b.image, "mainImageSize", new Vector2(200, 100));
        Set(b.image, "previewImageSize", new Vector2(200, 100));
        b.sprites = new List<Sprite>();
        var buttons = new List<Button>();
        for (int i = 0; i < 3; i++)
        {
            b.sprites.Add(Sprite.Create(new Texture2D(400, 100), new Rect(0, 0, 400, 100), Vector2.zero));
            buttons.Add(new GameObject("Icon" + i).AddComponent<Button>());
        }
        Set(b.image, "spritesFromTexture", b.sprites);
        Set(b.image, "imageButtonsNew", buttons);

        b.interaction = root.AddComponent<BoardInteraction>();
        Set(b.interaction, "buildingPiece", piece);
        var panels = new GameObject("Panels").AddComponent<ChangePanelGroup>();
        Set(panels, "groups", new List<ChangePanelGroup.GroupElement>());
        Set(b.interaction, "mainChangePanelGroup", panels);
        Set(b.interaction, "textPanelCanvas", new GameObject("TextCanvas").AddComponent<CanvasGroup>());
        Set(b.interaction, "imagePanelCanvas", new GameObject("ImageCanvas").AddComponent<CanvasGroup>());
        Set(b.interaction, "textEditor", b.text);
        Set(b.interaction, "imageEditor", b.image);
        Set(b.interaction, "backgroundImage", new GameObject("Bg").AddComponent<Image>());
        Set(b.interaction, "savingPath", "Board");
        return b;
    }

    static void Raise(string evt)
    {
        var f = typeof(DataManager).GetField(evt, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        var d = (System.Delegate)f.GetValue(null);
        d?.DynamicInvoke();
    }

    [Fact]
    public void TextAndImageSavedAndLoaded()
    {
        var first = MakeBoard(7);
        first.interaction.gameObject.SetActive(true);
        first.interaction.EnterScreen();
        first.text.SetText("Greenhouse B");
        first.interaction.SwitchPanelDisplay(1);
        first.image.SetSpriteAfterLoad(2);
        first.interaction.ExitScreen();
        Assert.Same(first.sprites[2], first.finalImage.sprite);

        Raise("OnSaveData");
        Assert.DoesNotContain(Log, l => l.Contains("Exception"));
        Object.DestroyImmediate(first.interaction.gameObject);

        var second = MakeBoard(7);
        second.interaction.gameObject.SetActive(true);
        Raise("OnLoadFinish");
        Assert.Equal("Greenhouse B", second.finalText.text);
        Assert.Equal("Greenhouse B", second.text.GetText());
        Assert.Equal(2, second.image.LastButtonId);
        Assert.Same(second.sprites[2], second.finalImage.sprite);
        Assert.Equal(1, Get<int>(second.interaction, "currentPanel"));
        // The 400x100 picture is fitted whole into the 200x100 frame, keeping its shape.
        Assert.Equal(new Vector2(200, 50), second.finalRect.sizeDelta);
    }
}
