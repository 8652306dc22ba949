/*
 * Drives a sign board end to end. BoardPrefab builds a board piece from children whose serialized
 * fields are filled by name, and the test places it in a new free-play game. It edits the text and
 * clicks an icon the way the UI would, then saves, loads and starts the game. Finally it checks
 * that the board found in the loaded game shows the same text, icon and picture size. The icon is
 * a header-only PNG written into StreamingAssets/BoardIcons and deleted afterwards.
 */
using System.Collections.Generic;
using System.IO;
using Evlemex.OccupyMars.Building;
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using UltimateSurvival.Building;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>J36: the player uses a placed sign board: types its text, switches to the image panel and clicks an icon (read
/// from the game's StreamingAssets/BoardIcons), leaves. The game saved and loaded, the board (restored by the building
/// load) shows the same text and picture when the player starts the loaded game.</summary>
public class J36_SignBoard : EngineTest
{
    /// <summary>
    /// DataManager.Instance, isLoadData and the registered SignBoard asset are static, so they are
    /// reset here to keep this test's state out of the next one.
    /// </summary>
    public override void Dispose() { DataManager.Instance = null; DataManager.isLoadData = false; Resources.Assets.Remove("Buildings/SignBoard"); base.Dispose(); }

    static GameObject Child(GameObject parent, string name) => BuildingPieces.Child(parent, name);

    /// <summary>The sign board's prefab: a building piece with its text and image editors and their panels.</summary>
    static BuildingPiece BoardPrefab()
    {
        var piece = BuildingPieces.Plain("SignBoard");
        var go = piece.gameObject;
        var text = Child(go, "TextEditor").AddComponent<BoardTextEditor>();
        Set(text, "textPanelGroupName", "Text");
        Set(text, "textInput", Child(go, "Input").AddComponent<TMP_InputField>());
        Set(text, "finalText", Child(go, "FinalText").AddComponent<TextMeshProUGUI>());
        var image = Child(go, "ImageEditor").AddComponent<BoardImageEditor>();
        Set(image, "imagePanelGroupName", "Image");
        var icons = Child(go, "Icons").AddComponent<RectTransform>();
        // The single button under Icons serves as the icon button template. The test later expects
        // a button named after each icon file in the same container, and looks up Greenhouse
        // there.
        var empty = Child(icons.gameObject, "Empty").AddComponent<Button>();
        Child(empty.gameObject, "Icon").AddComponent<Image>();
        Set(image, "buttonsContainer", icons);
        Set(image, "emptyButtonPrefab", empty);
        Set(image, "finalImage", Child(go, "Final").AddComponent<Image>());
        Set(image, "previewEditImage", Child(go, "Preview").AddComponent<Image>());
        Set(image, "mainImageTransform", Child(go, "MainRect").AddComponent<RectTransform>());
        Set(image, "previewImageTransform", Child(go, "PreviewRect").AddComponent<RectTransform>());
        // With autoImageSize off, the picture is fitted into these fixed 200x100 boxes. The
        // 400x100 icon fits whole at min(200/400, 100/100) = 0.5, giving the 200x50 the asserts
        // expect before and after loading.
        Set(image, "autoImageSize", false);
        Set(image, "mainImageSize", new Vector2(200, 100));
        Set(image, "previewImageSize", new Vector2(200, 100));

        var board = go.AddComponent<BoardInteraction>();
        var panels = go.AddComponent<ChangePanelGroup>();
        var groups = new List<ChangePanelGroup.GroupElement>();
        foreach (var name in new[] { "Text", "Image" })
        {
            var group = new ChangePanelGroup.GroupElement(Child(go, name + "Panel").AddComponent<ChangePanel>());
            Set(group, "name", name);
            groups.Add(group);
        }
        Set(panels, "groups", groups);
        Set(board, "buildingPiece", piece);
        Set(board, "mainChangePanelGroup", panels);
        Set(board, "textPanelCanvas", Child(go, "TextCanvas").AddComponent<CanvasGroup>());
        Set(board, "imagePanelCanvas", Child(go, "ImageCanvas").AddComponent<CanvasGroup>());
        Set(board, "textEditor", text);
        Set(board, "imageEditor", image);
        Set(board, "backgroundImage", Child(go, "Background").AddComponent<Image>());
        Set(board, "savingPath", "Board");
        GameScene.Deserialized(go);
        // The board is registered under this path so the building load can restore it after
        // LoadGame. Dispose removes it again.
        Resources.Assets["Buildings/SignBoard"] = go;
        return piece;
    }

    /// <summary>A PNG's header: its width and height.</summary>
    static byte[] Png(int width, int height) => new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82,
        0, 0, (byte)(width >> 8), (byte)width, 0, 0, (byte)(height >> 8), (byte)height };

    [Fact]
    public void TextAndImageSavedAndLoaded()
    {
        string icons = Path.Combine(Application.streamingAssetsPath, "BoardIcons");
        Directory.CreateDirectory(icons);
        File.WriteAllBytes(Path.Combine(icons, "Greenhouse.png"), Png(400, 100));
        // The icons folder sits in the shared StreamingAssets path, so it is deleted even when an
        // assert fails.
        try
        {
            var game = GameScene.NewFreePlay(false);
            var board = BuildingPieces.Place(game, BoardPrefab(), new Vector3(0, 0, 0)).GetComponent<BoardInteraction>();
            var text = board.GetComponentInChildren<BoardTextEditor>();
            var image = board.GetComponentInChildren<BoardImageEditor>();

            board.EnterScreen();
            text.EnableTextEditing();
            board.GetComponentInChildren<TMP_InputField>().text = "Greenhouse B"; // typed
            // Index 1 is the Image group, since the groups were added in the order Text, Image.
            board.SwitchPanelDisplay(1);
            var icon = Get<RectTransform>(image, "buttonsContainer").Find("Greenhouse").GetComponent<Button>();
            // A UI Button only reacts to a left-button click, so the event names the left button.
            icon.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
            board.ExitScreen();
            Assert.Equal("Greenhouse B", Get<TMP_Text>(text, "finalText").text);
            Assert.Equal(new Vector2(200, 50), Get<RectTransform>(image, "mainImageTransform").sizeDelta); // the 400x100 icon fitted whole

            var dm = DataManager.Instance;
            dm.SaveFileManager.SetSaveData("Signs", "1 Signs");
            dm.SaveFileManager.SaveGame();
            GameScene.OnNextLoad();
            Assert.True(dm.SaveFileManager.LoadGame());
            Frames(30);
            dm.ClickStartButton(); // the loading screen's start button

            // The loaded game holds its own board, so the board and its image editor are looked up
            // again rather than reused.
            board = Object.FindObjectOfType<BoardInteraction>();
            image = board.GetComponentInChildren<BoardImageEditor>();
            Assert.Equal("Greenhouse B", Get<TMP_Text>(board.GetComponentInChildren<BoardTextEditor>(), "finalText").text);
            // LastButtonId indexes both imageButtonsNew and spritesFromTexture, so the chosen
            // button and the shown sprite must come from the same icon.
            Assert.Equal("Greenhouse", Get<List<Button>>(image, "imageButtonsNew")[image.LastButtonId].name);
            Assert.Same(Get<List<Sprite>>(image, "spritesFromTexture")[image.LastButtonId], Get<Image>(image, "finalImage").sprite);
            Assert.Equal(new Vector2(200, 50), Get<RectTransform>(image, "mainImageTransform").sizeDelta);
            // An alpha of 1 on the image canvas means the board came back showing the picture
            // panel.
            Assert.Equal(1, Get<CanvasGroup>(board, "imagePanelCanvas").alpha); // the picture shown, not the text
        }
        finally { Directory.Delete(icons, true); }
    }
}
