using System;
using System.IO;
using System.Linq;
using SimpleFileBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>J100: custom objects. Start: the import menu's buttons (CallExplorer.ImportMesh / ImportTexture, the
/// user picking files in the load dialog) → files copied into StreamingAssets/&lt;name&gt;/ → preview → AddObject;
/// the menu's list button clicked (ImportMenu.ClickHandler) builds the object from them; an object maker's list button
/// (Objectmaker.Create_Object_viaButton, ApplyTextureButton) builds it too, after a model too heavy to show, whose warning it hides.</summary>
public class J100_CustomObjects : EngineTest
{
    static GameObject Ui(string name, Type t, Transform parent = null)
    {
        var go = new GameObject(name, t);
        if (parent) go.transform.SetParent(parent);
        return go;
    }

    [Fact]
    public void PickedMeshAndTextureAreCopiedAndBuilt()
    {
        string assets = Application.streamingAssetsPath, folder = Path.Combine(assets, "crate");
        Directory.CreateDirectory(assets);
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
        string picks = Path.Combine(DataPath, "picks");
        Directory.CreateDirectory(picks);
        // A 2 × 1 × 4 box side (four corners, two triangles) and an 8 × 2 PNG header.
        File.WriteAllText(Path.Combine(picks, "crate.obj"), "v 0 0 0\nv 2 0 0\nv 2 1 4\nv 0 1 4\nf 1 2 3 4\n");
        File.WriteAllBytes(Path.Combine(picks, "crate.png"), new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 8, 0, 0, 0, 2 });
        File.WriteAllText(Path.Combine(picks, "notes.txt"), "x");

        try
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var importer = new GameObject("importer").AddComponent<Importer>();
            var menuGo = new GameObject("menu");
            var menu = menuGo.AddComponent<ImportMenu>();
            var explorer = new GameObject("explorer").AddComponent<CallExplorer>();
            var content = new GameObject("content") { tag = "ContentList" };
            foreach (var f in new[] { "importMenu", "importNewObject", "editMenu" }) Set(menu, f, Ui(f, typeof(Image)).GetComponent<Image>());
            foreach (var f in new[] { "deleteButton", "editButton" }) Set(menu, f, Ui(f, typeof(Button)).GetComponent<Button>());
            var listButton = Ui("button", typeof(Button));
            Ui("label", typeof(TextMeshProUGUI), listButton.transform);
            Set(menu, "button", listButton.GetComponent<Button>());
            foreach (var f in new[] { "importMeshButton", "importTextureButton", "importNormalMapButton" }) Set(menu, f, Ui(f, typeof(Button)).GetComponent<Button>());
            foreach (var f in new[] { "errorText", "errorText2" }) Set(menu, f, Ui(f, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Set(menu, "importer", importer); Set(menu, "explorer", explorer); Set(menu, "contentList", content);
            Set(importer, "importMenu", menu);
            Set(explorer, "importer", importer); Set(explorer, "importMenu", menu);
            explorer.heavyObjectText = Ui("heavy", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            explorer.inappropriateExtensionText = Ui("wrong", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            Frames(1);

            // The mesh: copied into its own folder, previewed at one unit a side.
            FileBrowser.NextPick = Path.Combine(picks, "crate.obj");
            explorer.ImportMesh();
            Frames(1);
            Assert.True(File.Exists(Path.Combine(folder, "crate.obj")));
            var preview = explorer.objectToImport;
            Assert.Equal(4, preview.GetComponent<MeshFilter>().mesh.vertexCount);
            Assert.Equal(new Vector3(0.5f, 1f, 0.25f), preview.transform.localScale);
            Assert.True(menu.importTextureButton.gameObject.activeSelf);

            // A .txt picked as the texture is refused: the warning shows, nothing is copied.
            FileBrowser.NextPick = Path.Combine(picks, "notes.txt");
            explorer.ImportTexture();
            Frames(1);
            Assert.True(explorer.inappropriateExtensionText.gameObject.activeSelf);
            Assert.False(File.Exists(Path.Combine(folder, "notes.txt")));

            FileBrowser.NextPick = Path.Combine(picks, "crate.png");
            explorer.ImportTexture();
            Frames(1);
            Assert.True(File.Exists(Path.Combine(folder, "crate.png")));
            Assert.Equal(8, preview.GetComponent<MeshRenderer>().material.GetTexture("_MainTex").width);
            // The same picture as its normal map is stored as crateNormal.png.
            FileBrowser.NextPick = Path.Combine(picks, "crate.png");
            explorer.ImportNormalMap();
            Frames(1);
            Assert.True(File.Exists(Path.Combine(folder, "crateNormal.png")));

            // Added: the menu lists the folder with a button; the player clicks it and the object is built from the copies.
            File.WriteAllText(Path.Combine(folder, "README"), "x");   // a note without an extension beside them: passed over
            explorer.AddObject();
            Frames(1);
            var listed = content.transform.Find("button_" + importer.folderNames.IndexOf("crate")).GetComponent<Button>();
            Assert.Equal("crate", listed.GetComponentInChildren<TextMeshProUGUI>().text);
            var click = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            listed.OnPointerDown(click);
            listed.OnPointerClick(click);
            var built = menu.readyObject;
            Assert.Equal("crate", built.name);
            Assert.Equal(2, built.GetComponent<MeshRenderer>().material.GetTexture("_MainTex").height);
            Assert.NotNull(built.GetComponent<MeshRenderer>().material.GetTexture("_BumpMap"));
            Assert.Equal(6, built.GetComponent<MeshFilter>().mesh.triangles.Length);

            // The object maker's list buttons read the same folder (the normal map goes to _BumpMap).
            var maker = Ui("list button", typeof(Objectmaker)).GetComponent<Objectmaker>();
            maker.error = new GameObject("error");
            maker.error.SetActive(false); // its "too many triangles" warning, hidden
            var label = Ui("text", typeof(Text), maker.transform).GetComponent<Text>();
            Ui("text", typeof(Text), new GameObject("butt(Clone)").transform).GetComponent<Text>().text = "crate.obj";
            Ui("text", typeof(Text), new GameObject("Texture(Clone)").transform).GetComponent<Text>().text = "crateNormal.png";
            // A model in its own folder with over 100000 triangle indices is refused with the warning; the crate then hides it.
            Directory.CreateDirectory(Path.Combine(assets, "heavy"));
            File.WriteAllText(Path.Combine(assets, "heavy", "heavy.obj"), "v 0 0 0\nv 1 0 0\nv 0 1 0\n" + string.Concat(Enumerable.Repeat("f 1 2 3\n", 33334)));
            label.text = "heavy.obj";
            maker.Create_Object_viaButton("");
            Assert.True(maker.error.activeSelf);
            Frames(1);
            label.text = "crate.obj";
            maker.Create_Object_viaButton("");
            Assert.False(maker.error.activeSelf);
            var made = GameObject.FindGameObjectWithTag("Import");
            Assert.Equal(new Vector3(-48.92f, 201.16f, 2730.06f), made.transform.position);
            Assert.Equal(6, made.GetComponent<MeshFilter>().mesh.triangles.Length);
            maker.ApplyTextureButton();
            Frames(2);
            Assert.Equal(8, made.GetComponent<Renderer>().material.GetTexture("_BumpMap").width);
            GameObject.Find("Texture(Clone)").GetComponentInChildren<Text>().text = "crate.png";
            maker.ApplyTextureButton();
            Frames(2);
            Assert.Equal(2, made.GetComponent<Renderer>().material.GetTexture("_MainTex").height);

            // The same object imported again and cancelled: the files of the first import stay (the same-named normal map is not copied over it).
            foreach (var (pick, import) in new (string, Action)[] { ("crate.obj", explorer.ImportMesh), ("crate.png", explorer.ImportTexture), ("crate.png", explorer.ImportNormalMap) })
            { FileBrowser.NextPick = Path.Combine(picks, pick); import(); Frames(1); }
            menu.Cancel();
            Assert.True(File.Exists(Path.Combine(folder, "crateNormal.png")));

            // Relative indices: each face takes the three vertices read just before it (6 × 6 × 5 in all).
            File.WriteAllText(Path.Combine(picks, "pair.obj"), "v 0 0 0\nv 1 0 0\nv 0 1 0\nf -3 -2 -1\nv 5 5 5\nv 6 5 5\nv 5 6 5\nf -3 -2 -1\n");
            FileBrowser.NextPick = Path.Combine(picks, "pair.obj");
            explorer.ImportMesh();
            Frames(1);
            Assert.Equal(6, explorer.objectToImport.GetComponent<MeshFilter>().mesh.vertexCount);
            Assert.Equal(new Vector3(1f / 6f, 1f / 6f, 0.2f), explorer.objectToImport.transform.localScale);
        }
        finally
        {
            FileBrowser.NextPick = null;
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            if (Directory.Exists(Path.Combine(assets, "pair"))) Directory.Delete(Path.Combine(assets, "pair"), true);
            if (Directory.Exists(Path.Combine(assets, "heavy"))) Directory.Delete(Path.Combine(assets, "heavy"), true);
        }
    }

    /// <summary>The object maker's texture button with a picture named as a bump map: it goes to the normal map slot, not
    /// the main one, and the model, given no metallic map, is not drawn metallic.</summary>
    [Fact]
    public void BumpMapGoesToTheNormalSlotAndNoMetallicWithoutItsMap()
    {
        string folder = Path.Combine(Application.streamingAssetsPath, "rock");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "rock.obj"), "v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");
        File.WriteAllBytes(Path.Combine(folder, "rockBump.png"), new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 8, 0, 0, 0, 2 });
        try
        {
            var maker = Ui("list button", typeof(Objectmaker)).GetComponent<Objectmaker>();
            maker.error = new GameObject("error");
            Ui("text", typeof(Text), maker.transform).GetComponent<Text>().text = "rock.obj";
            Ui("text", typeof(Text), new GameObject("butt(Clone)").transform).GetComponent<Text>().text = "rock.obj";
            Ui("text", typeof(Text), new GameObject("Texture(Clone)").transform).GetComponent<Text>().text = "rockBump.png";
            maker.Create_Object_viaButton("");
            maker.ApplyTextureButton();
            Frames(2);
            var material = GameObject.FindGameObjectWithTag("Import").GetComponent<Renderer>().material;
            Assert.Null(material.GetTexture("_MainTex"));
            Assert.Equal(8, material.GetTexture("_BumpMap").width);
            Assert.DoesNotContain("_METALLICGLOSSMAP", material.shaderKeywords);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
