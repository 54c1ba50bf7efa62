// Stand-in for Unity's Camera, Physics and LayerMask (the engine is not rebuilt): simple projection math and raycasts over the colliders in the scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public static Camera current { get; internal set; }
        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera[] allCameras =>
            EngineCore.behaviours.OfType<Camera>().Where(c => !c.m_Destroyed && c.m_Enabled && c.gameObject.activeInHierarchy).OrderBy(c => c.depth).ToArray();
        public static int allCamerasCount => allCameras.Length;
        public static int GetAllCameras(Camera[] cameras) { var all = allCameras; Array.Copy(all, cameras, Math.Min(all.Length, cameras.Length)); return all.Length; }
        internal static void Reset() { current = null; }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect { get => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); set => rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        /// <summary>
        /// The setter is empty in this stub, so aspect always comes from the pixel size, unlike
        /// Unity, where an assigned aspect overrides it until ResetAspect.
        /// </summary>
        public float aspect { get => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; set { } }
        public RenderTexture targetTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowHDR { get; set; }
        public Matrix4x4 worldToCameraMatrix => transform.worldToLocalMatrix;
        public Matrix4x4 cameraToWorldMatrix => transform.localToWorldMatrix;
        /// <summary>
        /// The matrix starts as identity and is not built from fieldOfView, the clip planes or
        /// aspect in this stub, unlike Unity, which derives the projection from those settings.
        /// </summary>
        public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;
        /// <summary>
        /// Nothing is drawn in this stub, unlike Unity, where Render draws the camera's view into
        /// its target.
        /// </summary>
        public void Render() { }
        public void ResetAspect() { }
        public void ResetProjectionMatrix() { }

        float HalfHeight(float dist) => orthographic ? orthographicSize : dist * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // Viewport (0..1, z = distance from the camera) <-> world.
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float hh = HalfHeight(v.z), hw = hh * aspect;
            var local = new Vector3((v.x - 0.5f) * 2f * hw, (v.y - 0.5f) * 2f * hh, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float hh = HalfHeight(local.z), hw = hh * aspect;
            if (Math.Abs(hh) < 1e-9f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (2f * hw) + 0.5f, local.y / (2f * hh) + 0.5f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { var r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Ray ViewportPointToRay(Vector3 v)
        {
            if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), transform.forward);
            var a = transform.position;
            return new Ray(a, ViewportToWorldPoint(new Vector3(v.x, v.y, 1f)) - a);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        /// <summary>
        /// Always zero in this stub, unlike Unity, which gives the UV at the hit point on a mesh
        /// collider.
        /// </summary>
        public Vector2 textureCoord => Vector2.zero;
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
    }

    public struct LayerMask
    {
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
        /// <summary>
        /// Only these six built-in layers have names here, so any other layer name yields -1 and
        /// other indices yield an empty string, unlike Unity, where user-defined names fill up to
        /// 32 layers.
        /// </summary>
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static string LayerToName(int layer) => layer >= 0 && layer < s_Names.Length ? s_Names[layer] : "";
        public static int NameToLayer(string layerName) => Array.IndexOf(s_Names, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers { get; set; } = true;

        // Enabled colliders on active objects whose world box the ray crosses, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var go in EngineCore.sceneObjects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.m_Components)
                    if (c is Collider col && !col.m_Destroyed && col.enabled && col.Raycast(ray, out var hit, maxDistance)) hits.Add(hit);
            }
            // Results are sorted nearest first in this stub, whereas Unity documents the order of
            // RaycastAll results as undefined.
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var all = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = all.Length > 0 ? all[0] : default;
            return all.Length > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(ray, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers) =>
            EngineCore.sceneObjects.Where(g => !g.m_Destroyed && g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.m_Components.OfType<Collider>()).Where(c => c.enabled && c.bounds.SqrDistance(position) <= radius * radius).ToArray();
        /// <summary>
        /// Empty in this stub, so the pair still collides, unlike Unity, which stops collisions
        /// between the two colliders.
        /// </summary>
        public static void IgnoreCollision(Collider a, Collider b) { }
        public static void IgnoreCollision(Collider a, Collider b, bool ignore) { }
        public static void IgnoreLayerCollision(int layer1, int layer2) { }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { }
    }
}
