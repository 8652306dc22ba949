// Stand-in for TextMesh Pro (TMPro): TMP_Text, TextMeshProUGUI, TextMeshPro with text kept and its rich-text links parsed into textInfo; font and sprite assets as plain assets; nothing drawn.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224, Converted = 65535
    }

    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }

    public class TMP_Asset : ScriptableObject { }
    public class TMP_FontAsset : TMP_Asset { }
    public class TMP_SpriteAsset : TMP_Asset
    {
        // The names of the asset's sprites, in index order.
        public List<string> spriteNames = new List<string>();
        public int GetSpriteIndexFromName(string name) => spriteNames.IndexOf(name);
    }

    public struct TMP_LinkInfo
    {
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        internal string m_Id;
        public string GetLinkID() => m_Id ?? "";
    }

    public class TMP_TextInfo
    {
        public int linkCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex s_Tag = new Regex(@"<(/?)([a-zA-Z#]+)(?:=(?:""([^""]*)""|([^>]*)))?[^>]*>");

        [SerializeField] protected string m_text = "";
        TMP_TextInfo m_TextInfo;
        string m_Parsed = "";
        bool m_Dirty = true;

        public virtual string text
        {
            get => m_text;
            set { value ??= ""; if (m_text == value) return; m_text = value; m_Dirty = true; }
        }
        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;

        public float fontSize { get; set; } = 36f;
        public float fontSizeMax { get; set; } = 72f;
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public Vector4 margin { get; set; }
        public float alpha { get => color.a; set { Color c = color; c.a = value; color = c; } }

        /// <summary>
        /// The text is reparsed here on the first read after a change. In TextMesh Pro, textInfo is
        /// filled when the mesh is generated, so reading it right after setting text needs a
        /// ForceMeshUpdate call first.
        /// </summary>
        public TMP_TextInfo textInfo { get { if (m_Dirty) ForceMeshUpdate(); return m_TextInfo; } }
        public string GetParsedText() { if (m_Dirty) ForceMeshUpdate(); return m_Parsed; }

        // Strips the rich-text tags and records the <link="id">..</link> spans, as the text generator fills textInfo.
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            var links = new List<TMP_LinkInfo>();
            var shown = new StringBuilder();
            string src = m_text ?? "", openId = null;
            int pos = 0, openStart = 0;
            // Every tag-shaped run is dropped from the shown text here. TextMesh Pro removes only
            // the tags it recognizes and shows other angle-bracket text as typed.
            foreach (Match m in s_Tag.Matches(src))
            {
                shown.Append(src, pos, m.Index - pos);
                pos = m.Index + m.Length;
                if (!string.Equals(m.Groups[2].Value, "link", StringComparison.OrdinalIgnoreCase)) continue;
                if (m.Groups[1].Value == "") { openId = m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value; openStart = shown.Length; }
                else if (openId != null)
                {
                    links.Add(new TMP_LinkInfo { m_Id = openId, linkTextfirstCharacterIndex = openStart, linkTextLength = shown.Length - openStart });
                    openId = null;
                }
            }
            shown.Append(src, pos, src.Length - pos);
            m_Parsed = shown.ToString();
            m_TextInfo = new TMP_TextInfo { linkInfo = links.ToArray(), linkCount = links.Count };
            m_Dirty = false;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_SelectionCaret : MaskableGraphic { }

    public static class TMP_TextUtilities
    {
        // Text is not laid out by a font here: characters are taken as set one after another along a single line, half the font size wide,
        // from the left of the text's rect, and the link holding the character under the point is answered.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            if (text == null) return -1;
            RectTransform rt = text.rectTransform;
            if (rt == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, position, camera, out Vector2 local)) return -1;
            Rect r = rt.rect;
            if (!r.Contains(local)) return -1;
            float charWidth = Mathf.Max(1f, text.fontSize * 0.5f);
            int index = Mathf.FloorToInt((local.x - r.xMin) / charWidth);
            var info = text.textInfo;
            for (int i = 0; i < info.linkCount; i++)
            {
                var l = info.linkInfo[i];
                if (index >= l.linkTextfirstCharacterIndex && index < l.linkTextfirstCharacterIndex + l.linkTextLength) return i;
            }
            return -1;
        }
    }
}
