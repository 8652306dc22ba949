// Stand-in for Devdog General's CursorIcon (namespace Devdog.General): a cursor texture with its hotspot and mode; Enable sets it as the engine's cursor and remembers it as the current one. Needs the engine's Cursor and CursorMode.
using System;
using UnityEngine;

namespace Devdog.General
{
    [Serializable]
    public class CursorIcon
    {
        /// <summary>The cursor in use; at first the system cursor (no texture).</summary>
        public static CursorIcon current = new CursorIcon(null, Vector2.zero, CursorMode.Auto);

        public Texture2D texture;
        public Vector2 hotspot;
        public CursorMode cursorMode;

        public CursorIcon(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            this.texture = texture;
            this.hotspot = hotspot;
            this.cursorMode = cursorMode;
        }

        public void Enable()
        {
            Cursor.SetCursor(texture, hotspot, cursorMode);
            current = this;
        }
    }
}
