// Stand-in for the game engine's pointer input, orthographic camera, sprites and 2D colliders:
// the player sets the pointer; OnMouseDown/Drag/Up go to the topmost enabled collider under it, and
// overlapping colliders get OnTriggerEnter2D / OnTriggerExit2D.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Pointer state is set from outside and read by frame number. Physics2DEvents runs once a
    /// frame: it gives mouse messages to the enabled collider under the pointer with the smallest
    /// z. It also compares the axis-aligned boxes of every pair of enabled colliders to send
    /// trigger enter and exit.
    /// </summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static readonly bool[] buttons = new bool[3];
        static readonly int[] downFrame = new int[3], upFrame = new int[3];
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static bool GetMouseButton(int button) => buttons[button];
        public static bool GetMouseButtonDown(int button) => buttons[button] && downFrame[button] == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => !buttons[button] && upFrame[button] == Time.frameCount;
        public static int touchCount => touchList.Length;
        public static Touch GetTouch(int index) => touchList[index];

        /// <summary>Set by the player: the change counts from the next frame.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (buttons[button] == pressed) return;
            buttons[button] = pressed;
            if (pressed) downFrame[button] = Time.frameCount + 1; else upFrame[button] = Time.frameCount + 1;
        }
        public static void SetTouches(params Touch[] current) => touchList = current;
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public Color backgroundColor = Color.black;

        /// <summary>
        /// Takes the first enabled camera found, where Unity returns the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectsByType<Camera>(FindObjectsSortMode.None).FirstOrDefault(c => c.enabled);

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
    }

    public class Renderer : Component
    {
        Material shared;
        public Material material { get => shared ??= new Material(Shader.Find("Sprites/Default")); set => shared = value; }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Vector2 size = Vector2.one;
        public Color color = Color.white;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal virtual Vector2 Size => Vector2.one;

        /// <summary>World-space box (rotation is left out).</summary>
        internal Rect WorldRect
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 size = Vector2.Scale(Size, new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y)));
                Vector2 center = (Vector2)transform.position + Vector2.Scale(offset, new Vector2(s.x, s.y));
                return new Rect(center.x - size.x / 2, center.y - size.y / 2, size.x, size.y);
            }
        }
        public bool OverlapPoint(Vector2 point) => WorldRect.Contains(point);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }

    /// <summary>
    /// Uses the one-unit box of Collider2D rather than a polygon shape.
    /// </summary>
    public sealed class PolygonCollider2D : Collider2D { }

    /// <summary>Sends the pointer and trigger messages once a frame (the loop calls it after Update).</summary>
    internal static class Physics2DEvents
    {
        static Collider2D pressed;
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> Enabled() => Object.FindObjectsByType<Collider2D>(FindObjectsSortMode.None).Where(c => c.enabled).ToList();

        internal static void Step()
        {
            Camera cam = Camera.main;
            if (cam != null && Input.GetMouseButtonDown(0))
            {
                Vector2 point = cam.ScreenToWorldPoint(Input.mousePosition);
                pressed = Enabled().Where(c => c.OverlapPoint(point)).OrderBy(c => c.transform.position.z).FirstOrDefault();
                if (pressed) SendAll(pressed, "OnMouseDown");
            }
            else if (pressed && Input.GetMouseButton(0)) SendAll(pressed, "OnMouseDrag");
            else if (pressed && Input.GetMouseButtonUp(0))
            {
                Collider2D released = pressed;
                pressed = null;
                SendAll(released, "OnMouseUp");
            }

            List<Collider2D> colliders = Enabled();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // No Rigidbody2D is needed here, while Unity sends trigger messages only when
                    // one of the pair has one.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlaps(a.WorldRect, b.WorldRect)) now.Add((a, b));
                }
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList())
            {
                SendAll(a, "OnTriggerEnter2D", b);
                SendAll(b, "OnTriggerEnter2D", a);
            }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToList())
            {
                if (a) SendAll(a, "OnTriggerExit2D", b);
                if (b) SendAll(b, "OnTriggerExit2D", a);
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        /// <summary>The message goes to every script on the collider's object, as the engine sends it.</summary>
        static void SendAll(Collider2D collider, string message, params object[] args)
        {
            foreach (MonoBehaviour script in collider.gameObject.GetComponents<MonoBehaviour>()) EngineLoop.Send(script, message, args);
        }

        static bool Overlaps(Rect a, Rect b) => a.xMin < b.xMax && b.xMin < a.xMax && a.yMin < b.yMax && b.yMin < a.yMax;
    }

    public class TouchScreenKeyboard
    {
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public static class RectTransformUtility
    {
        /// <summary>A screen point in the rectangle's local space (canvas in screen space: one unit a pixel).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local);
            return rect.rect.Contains(local);
        }
    }
}
