// Stand-in for Easy Save 2's Texture2D handling: a texture is kept as its encoded image bytes.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Texture2D's members belong to the engine-modules stand-in, so its image calls are found by name
/// (EncodeToPNG/EncodeToJPG and LoadImage, as instance or extension methods). Without them a texture
/// is kept as an empty image, which still reads back as a texture.
/// </summary>
static class ES2TextureCodec
{
    static bool s_Looked;
    static MethodInfo s_Encode, s_Load;

    static void Look()
    {
        if (s_Looked) return;
        s_Looked = true;
        Type tex = typeof(Texture2D);
        MethodInfo[] statics = tex.Assembly.GetTypes()
            .Where(t => t.IsAbstract && t.IsSealed)
            .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
            .ToArray();
        foreach (string name in new[] { "EncodeToPNG", "EncodeToJPG" })
        {
            s_Encode = tex.GetMethod(name, Type.EmptyTypes)
                ?? statics.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(tex));
            if (s_Encode != null) break;
        }
        s_Load = tex.GetMethod("LoadImage", new[] { typeof(byte[]) })
            ?? statics.FirstOrDefault(m => m.Name == "LoadImage" && m.GetParameters().Length == 2
                && m.GetParameters()[0].ParameterType.IsAssignableFrom(tex) && m.GetParameters()[1].ParameterType == typeof(byte[]));
    }

    public static byte[] Encode(Texture2D texture)
    {
        Look();
        if (s_Encode == null) return Array.Empty<byte>();
        object bytes = s_Encode.IsStatic ? s_Encode.Invoke(null, new object[] { texture }) : s_Encode.Invoke(texture, null);
        return bytes as byte[] ?? Array.Empty<byte>();
    }

    public static Texture2D Decode(byte[] image)
    {
        Look();
        ConstructorInfo sized = typeof(Texture2D).GetConstructor(new[] { typeof(int), typeof(int) });
        var texture = sized != null ? (Texture2D)sized.Invoke(new object[] { 2, 2 }) : (Texture2D)Activator.CreateInstance(typeof(Texture2D));
        if (image.Length > 0 && s_Load != null)
        {
            if (s_Load.IsStatic) s_Load.Invoke(null, new object[] { texture, image });
            else s_Load.Invoke(texture, new object[] { image });
        }
        return texture;
    }
}
