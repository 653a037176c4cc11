// Stand-in for UnityEngine's rendering side: an orthographic Camera with its point conversions,
// renderers whose visibility comes from the camera's view (OnBecameVisible/Invisible), and blank
// assets (Sprite, Material, TextAsset, AudioClip) in place of art. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// The camera is always treated as orthographic, whatever its settings; Unity cameras can
        /// also be perspective.
        /// </summary>
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (var go in EngineLoop.objects)
                    if (go.tag == "MainCamera" && !go.isAsset && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }

        Vector2 HalfSize { get { return new Vector2(orthographicSize * aspect, orthographicSize); } }

        /// <summary>
        /// These conversions use only the camera's position and ignore its rotation, which Unity
        /// takes into account. The z returned here is the plain difference in z, not the distance
        /// along the camera's view.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            Vector2 h = HalfSize;
            return new Vector3((p.x - c.x) / (2 * h.x) + 0.5f, (p.y - c.y) / (2 * h.y) + 0.5f, p.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 c = transform.position;
            Vector2 h = HalfSize;
            return new Vector3(c.x + (v.x - 0.5f) * 2 * h.x, c.y + (v.y - 0.5f) * 2 * h.y, c.z + v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
        }

        internal bool Sees(Bounds b)
        {
            Vector3 c = transform.position;
            Vector2 h = HalfSize;
            return b.max.x >= c.x - h.x && b.min.x <= c.x + h.x && b.max.y >= c.y - h.y && b.min.y <= c.y + h.y;
        }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
        public bool enabled { get; set; } = true;
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        internal bool wasVisible;

        /// <summary>
        /// Only Camera.main counts, as of the last UpdateVisibility. Unity counts any camera,
        /// including the editor's scene view.
        /// </summary>
        public bool isVisible { get { return wasVisible; } }

        public virtual Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0));
            }
        }

        internal static void UpdateVisibility()
        {
            Camera cam = Camera.main;
            foreach (var go in EngineLoop.objects.ToArray())
            {
                if (go.isAsset || go.destroyed) continue;
                foreach (var c in go.components.ToArray())
                {
                    if (!(c is Renderer r)) continue;
                    bool visible = cam != null && r.enabled && go.activeInHierarchy && cam.Sees(r.bounds);
                    if (visible == r.wasVisible) continue;
                    r.wasVisible = visible;
                    if (!go.activeInHierarchy) continue;
                    foreach (var other in go.components.ToArray())
                        if (other is MonoBehaviour mb && mb.awoken) Messages.Send(mb, visible ? "OnBecameVisible" : "OnBecameInvisible");
                }
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 size = sprite != null ? sprite.bounds.size : Vector3.one;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x * size.x), Math.Abs(s.y * size.y), 0));
            }
        }
    }

    public class LineRenderer : Renderer
    {
        public float widthMultiplier { get; set; } = 1f;
        /// <summary>
        /// The point is dropped here, whereas Unity stores it in the line.
        /// </summary>
        public void SetPosition(int index, Vector3 position) { }
    }

    public class Canvas : Behaviour { }

    // A blank placeholder for a sprite: only its size is known.
    public class Sprite : Object
    {
        public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
        public Sprite() { }
        public Sprite(string name) { this.name = name; }
    }

    public class Material : Object
    {
        /// <summary>
        /// Both setters discard their values here, whereas Unity stores them on the material.
        /// </summary>
        public void SetColor(string property, Color color) { }
        public void SetFloat(string property, float value) { }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }
    }

    public static class GeometryUtility
    {
        /// <summary>
        /// Only the four side planes are returned; Unity returns six, adding near and far.
        /// </summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 min = camera.ViewportToWorldPoint(Vector3.zero), max = camera.ViewportToWorldPoint(Vector3.one);
            return new Plane[] {
                new Plane(Vector3.right, min), new Plane(-Vector3.right, max),
                new Plane(Vector3.up, min), new Plane(-Vector3.up, max) };
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var p in planes)
            {
                Vector3 far = new Vector3(p.normal.x >= 0 ? bounds.max.x : bounds.min.x, p.normal.y >= 0 ? bounds.max.y : bounds.min.y, 0);
                if (p.GetDistanceToPoint(far) < 0) return false;
            }
            return true;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
