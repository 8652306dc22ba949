using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UltimateSurvival
{
    /// <summary>Small helpers of the kit: explicit UI navigation, UI points, snapping to the ground and saving/restoring layers.</summary>
    public static class Extensions
    {
        /// <summary>A sprite showing the whole texture, pivot in the middle.</summary>
        public static Sprite ConvertTextureToSprite(this Texture2D texture)
        {
            return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        // UI navigation: each call switches the selectable to explicit navigation and sets one or more links.

        public static void SetNavigationMode(this Selectable selectable, Navigation.Mode mode)
        {
            if (selectable == null)
                return;
            var navigation = selectable.navigation;
            navigation.mode = mode;
            selectable.navigation = navigation;
        }

        public static void SetNavigationUp(this Selectable selectable, Selectable up)
        {
            if (selectable == null)
                return;
            var navigation = selectable.navigation;
            navigation.mode = Navigation.Mode.Explicit;
            navigation.selectOnUp = up;
            selectable.navigation = navigation;
        }

        public static void SetNavigationDown(this Selectable selectable, Selectable down)
        {
            if (selectable == null)
                return;
            var navigation = selectable.navigation;
            navigation.mode = Navigation.Mode.Explicit;
            navigation.selectOnDown = down;
            selectable.navigation = navigation;
        }

        public static void SetNavigationLeft(this Selectable selectable, Selectable left)
        {
            if (selectable == null)
                return;
            var navigation = selectable.navigation;
            navigation.mode = Navigation.Mode.Explicit;
            navigation.selectOnLeft = left;
            selectable.navigation = navigation;
        }

        public static void SetNavigationRight(this Selectable selectable, Selectable right)
        {
            if (selectable == null)
                return;
            var navigation = selectable.navigation;
            navigation.mode = Navigation.Mode.Explicit;
            navigation.selectOnRight = right;
            selectable.navigation = navigation;
        }

        public static void SetNavigationVertical(this Selectable selectable, Selectable up, Selectable down)
        {
            selectable.SetNavigationUp(up);
            selectable.SetNavigationDown(down);
        }

        public static void SetNavigationFull(this Selectable selectable, Selectable up, Selectable right, Selectable down, Selectable left)
        {
            selectable.SetNavigationUp(up);
            selectable.SetNavigationRight(right);
            selectable.SetNavigationDown(down);
            selectable.SetNavigationLeft(left);
        }

        /// <summary>True when both colours have the same channels (up to float rounding).</summary>
        public static bool Compare(this Color color, Color other)
        {
            return color == other;
        }

        // UI points

        /// <summary>The world position of the widget's centre.</summary>
        public static Vector3 GetWidgetWorldPoint(this RectTransform target)
        {
            return target.TransformPoint(target.rect.center);
        }

        /// <summary>A world point in the widget's local space.</summary>
        public static Vector3 GetWorldPointInWidget(this RectTransform target, Vector3 worldPoint)
        {
            return target.InverseTransformPoint(worldPoint);
        }

        /// <summary>
        /// Clamps a local position (of a centre-pivoted rect inside <paramref name="bounds"/>) so the whole rect stays inside the bounds.
        /// </summary>
        public static Vector3 KeepFullyOnScreen(this RectTransform rect, RectTransform bounds, Vector3 localPosition)
        {
            if (rect == null || bounds == null)
                return localPosition;
            Rect area = bounds.rect;
            Vector2 half = rect.sizeDelta / 2f;
            float minX = area.xMin + half.x, maxX = area.xMax - half.x;
            float minY = area.yMin + half.y, maxY = area.yMax - half.y;
            localPosition.x = minX > maxX ? area.center.x : Mathf.Clamp(localPosition.x, minX, maxX);
            localPosition.y = minY > maxY ? area.center.y : Mathf.Clamp(localPosition.y, minY, maxY);
            return localPosition;
        }

        // Ground

        /// <summary>
        /// Looks for ground from <paramref name="up"/> above the point to <paramref name="down"/> below it; snapped is the ground
        /// point when found, the point itself otherwise.
        /// </summary>
        public static bool SnapToTerrain(Vector3 point, float up, float down, out RaycastHit hit, out Vector3 snapped)
        {
            if (Physics.Raycast(point + Vector3.up * up, Vector3.down, out hit, up + down, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
            {
                snapped = hit.point;
                return true;
            }
            snapped = point;
            return false;
        }

        /// <summary>Moves the transform onto the ground found from <paramref name="up"/> above it to <paramref name="down"/> below it.</summary>
        public static bool SnapToTerrain(this Transform transform, float up, float down, out RaycastHit hit)
        {
            return SnapToTerrain(transform, up, down, out hit, Vector3.zero);
        }

        /// <summary>As above, raised by the offset.</summary>
        public static bool SnapToTerrain(this Transform transform, float up, float down, out RaycastHit hit, Vector3 offset)
        {
            if (!SnapToTerrain(transform.position, up, down, out hit, out Vector3 snapped))
                return false;
            transform.position = snapped + offset;
            return true;
        }

        /// <summary>The point on the ground plane (x, z).</summary>
        public static Vector2 Vector2_XZ(this Vector3 point)
        {
            return new Vector2(point.x, point.z);
        }

        /// <summary>Moves the transform down onto the ground below it (within the distance), raised by the offset.</summary>
        public static bool SnapToTerrainOnlyDown(this Transform transform, float distance, out RaycastHit hit, Vector3 offset)
        {
            if (Physics.Raycast(transform.position, Vector3.down, out hit, distance, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
            {
                transform.position = hit.point + offset;
                return true;
            }
            return false;
        }

        // Hierarchy and layers

        /// <summary>The names of the object and its parents, root first, joined by the separator.</summary>
        public static string GetFullName(this GameObject gameObject, string separator = "/")
        {
            string name = gameObject.name;
            for (Transform parent = gameObject.transform.parent; parent != null; parent = parent.parent)
                name = parent.name + separator + name;
            return name;
        }

        /// <summary>Takes the transform out of its parent to the scene root (keeping its world place).</summary>
        public static void SetNullParent(this Transform transform)
        {
            if (transform != null)
                transform.SetParent(null, true);
        }

        /// <summary>Destroys the object (at the end of the frame, as Object.Destroy does).</summary>
        public static void Destroy(this GameObject gameObject)
        {
            Object.Destroy(gameObject);
        }

        /// <summary>The enabled state of every collider under the root, by instance id; the colliders are handed out.</summary>
        public static Dictionary<int, bool> CacheCollidersEnabledState(this Transform root, out Collider[] colliders)
        {
            colliders = root.GetComponentsInChildren<Collider>(true);
            var states = new Dictionary<int, bool>();
            foreach (var c in colliders)
                states[c.GetInstanceID()] = c.enabled;
            return states;
        }

        /// <summary>Gives the colliders under the root back the enabled states cached before.</summary>
        public static void LoadCacheCollidersEnabledState(this Transform root, Dictionary<int, bool> states)
        {
            if (states == null)
                return;
            foreach (var c in root.GetComponentsInChildren<Collider>(true))
                if (states.TryGetValue(c.GetInstanceID(), out bool enabled))
                    c.enabled = enabled;
        }

        /// <summary>The layer of every transform, by instance id.</summary>
        public static Dictionary<int, int> CacheLayers(this Transform[] children)
        {
            var layers = new Dictionary<int, int>();
            if (children != null)
                foreach (var child in children)
                    if (child != null)
                        layers[child.GetInstanceID()] = child.gameObject.layer;
            return layers;
        }

        /// <summary>Adds the layer of the transform and all its descendants (by instance id) to the cache.</summary>
        public static void CacheLayers(this Transform root, ref Dictionary<int, int> layers)
        {
            if (layers == null)
                layers = new Dictionary<int, int>();
            foreach (var child in root.GetComponentsInChildren<Transform>(true))
                layers[child.GetInstanceID()] = child.gameObject.layer;
        }

        /// <summary>Gives the children back the layers cached for them.</summary>
        public static void LoadCacheLayers(this GameObject gameObject, Dictionary<int, int> layers, Transform[] children)
        {
            if (layers == null || children == null)
                return;
            foreach (var child in children)
                if (child != null && layers.TryGetValue(child.GetInstanceID(), out int layer))
                    child.gameObject.layer = layer;
        }

        public static void LoadCacheLayers(this Transform root, Dictionary<int, int> layers)
        {
            if (root == null)
                return;
            root.gameObject.LoadCacheLayers(layers, root.GetComponentsInChildren<Transform>(true));
        }

        /// <summary>Puts the transform and all its descendants on the given layer.</summary>
        public static void SetLayerForAllChildren(this Transform root, int layer)
        {
            foreach (var child in root.GetComponentsInChildren<Transform>(true))
                child.gameObject.layer = layer;
        }
    }
}
