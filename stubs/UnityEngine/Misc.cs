// Stand-in for the smaller Unity engine parts src/ touches: SystemInfo (this machine), AssetBundle (no bundle loads), immediate-mode GUI and Gizmos (draw nothing), and the namespaces imported but unused (Assertions, Profiling).
using System;
using System.Linq;

namespace UnityEngine.Assertions { }
namespace UnityEngine.Profiling { }

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Direct3D11 = 2, Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Direct3D12 = 18, Vulkan = 21 }
}

namespace UnityEngine
{
    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    /// <summary>What the engine reports of the machine; here, the machine the stand-in runs on, with no graphics device.</summary>
    public static class SystemInfo
    {
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static OperatingSystemFamily operatingSystemFamily
            => OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
        /// <summary>
        /// Gives the name of the process architecture here, unlike Unity, which reports the
        /// processor's model name.
        /// </summary>
        public static string processorType => System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// Always 0 in this stub; Unity reports the processor's frequency in MHz.
        /// </summary>
        public static int processorFrequency => 0;
        /// <summary>
        /// Takes the memory the .NET garbage collector reports as available, which can be less than
        /// the machine's RAM, which Unity reports in megabytes.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string deviceName => Environment.MachineName;
        /// <summary>
        /// Always Null here; Unity reports Null only when it runs without a graphics device, as in
        /// batch mode with -nographics.
        /// </summary>
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
        public static string graphicsDeviceName => "Null Device";
        public static int graphicsDeviceID => 0;
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
    public class AssetBundleRequest : ResourceRequest
    {
    }

    /// <summary>No asset bundle ships with the stand-in: loading one answers null, as the engine does for a missing file.</summary>
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) { Debug.LogError("Unable to open archive file: " + path); return null; }
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset = 0) => LoadFromFile(path);
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            Debug.LogError("Unable to open archive file: " + path);
            var r = new AssetBundleCreateRequest(); r.Complete(); return r;
        }
        public bool Contains(string name) => false;
        public Object LoadAsset(string name) => null;
        public Object LoadAsset(string name, Type type) => null;
        public T LoadAsset<T>(string name) where T : Object => null;
        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync<Object>(name);
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { var r = new AssetBundleRequest(); r.Complete(); return r; }
        public T[] LoadAllAssets<T>() where T : Object => new T[0];
        public void Unload(bool unloadAllLoadedObjects) { if (IsAlive(this)) DestroyNow(); }
    }

    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    /// <summary>Immediate-mode GUI: calls draw nothing; colours and matrix are kept.</summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect, Color color, float borderWidth, float borderRadius) { }
        public static void Label(Rect position, string text) { }
        /// <summary>
        /// Always false in this stub; Unity's button returns true on the frame it is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) => false;
    }

    /// <summary>Editor gizmos: nothing is drawn; colour and matrix are kept.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawMesh(Mesh mesh) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation = default, Vector3 scale = default) { }
        public static void DrawMesh(Mesh mesh, int submeshIndex, Vector3 position = default, Quaternion rotation = default, Vector3 scale = default) { }
    }
}

// Namespaces src/ imports without using anything from them.
namespace UnityEngine.XR { }
namespace UnityEngine.UIElements { }
namespace UnityEngine.SocialPlatforms { }
namespace UnityEngine.InputSystem { }
namespace UnityEngine.Todo { }

namespace UnityEngine.Device
{
    /// <summary>Only named by a using alias in src/; nothing of it is called.</summary>
    public static class Environment { }
}
