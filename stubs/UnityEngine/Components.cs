// Stand-in for Unity's built-in components (the engine is not rebuilt): they keep the state the code sets and reads; nothing is drawn, played or simulated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // ----- colliders and bodies -----
    public class Collider : Component
    {
        internal bool m_ColliderEnabled = true;
        public bool enabled { get => m_ColliderEnabled; set => m_ColliderEnabled = value; }
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        /// <summary>
        /// Tests the ray only against the axis-aligned world bounds, not the collider's real shape,
        /// and gives the reversed ray direction as the normal, whereas Unity reports the surface
        /// normal at the hit.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!bounds.IntersectRay(ray, out float d) || d > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, normal = -ray.direction, m_Collider = this };
            return true;
        }
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
        /// <summary>
        /// Returns the nearest point on the bounds box rather than on the collider's shape, so a
        /// sphere's result can lie off its surface, unlike Unity.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class PhysicMaterial : Object
    {
        public float bounciness { get; set; }
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
    }

    // World bounds: center and size scaled by the transform (rotation ignored: an axis-aligned box).
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Abs(Vector3.Scale(transform.lossyScale, size)));
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds { get { var s = transform.lossyScale; float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f); } }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public bool OverlapPoint(Vector2 point) { var b = bounds; return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public override Bounds bounds => new Bounds(transform.TransformPoint(offset), Collider.Abs(Vector3.Scale(transform.lossyScale, new Vector3(size.x, size.y, 0))));
    }

    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

    // Keeps velocity and forces as state; there is no physics simulation.
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public bool detectCollisions { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public Vector3 centerOfMass { get; set; }
        bool m_Sleeping;
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        /// <summary>
        /// Changes velocity at once, with mass at or below zero treated as 1, whereas Unity gathers
        /// forces and applies them at the next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / m * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / m; break;
                default: velocity += force; break;
            }
            m_Sleeping = false;
        }
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));
        public void AddRelativeForce(Vector3 force) => AddForce(transform.TransformDirection(force));
        public void AddTorque(Vector3 torque) => angularVelocity += torque / (mass > 0f ? mass : 1f) * Time.fixedDeltaTime;
        /// <summary>
        /// The mode is ignored and the torque is always applied as a Force scaled by mass, unlike
        /// Unity, which honours the mode and uses the inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode) => AddTorque(torque);
        /// <summary>
        /// The full force is applied as an impulse anywhere within the radius, with no falloff over
        /// distance as in Unity.
        /// </summary>
        public void AddExplosionForce(float force, Vector3 position, float radius) { var d = transform.position - position; if (d.magnitude <= radius) AddForce(d.normalized * force, ForceMode.Impulse); }
        /// <summary>
        /// Sets the position at once, whereas Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) => position = p;
        public void MoveRotation(Quaternion r) => rotation = r;
        public void Sleep() { m_Sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        public void WakeUp() => m_Sleeping = false;
        public bool IsSleeping() => m_Sleeping;
    }

    // ----- rendering (nothing is drawn) -----
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        internal bool m_RendererEnabled = true;
        public bool enabled { get => m_RendererEnabled; set => m_RendererEnabled = value; }
        public bool isVisible => m_RendererEnabled && gameObject.activeInHierarchy;
        /// <summary>
        /// Returns the held material itself, the same one as sharedMaterial, whereas Unity's
        /// material instantiates a copy for this renderer.
        /// </summary>
        public Material material { get => m_Materials.Length > 0 ? m_Materials[0] : null; set => m_Materials = value != null ? new[] { value } : new Material[0]; }
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => m_Materials; set => m_Materials = value ?? new Material[0]; }
        public Material[] sharedMaterials { get => m_Materials; set => m_Materials = value ?? new Material[0]; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool receiveShadows { get; set; }
        public bool castShadows { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }
    public class ParticleSystemRenderer : Renderer { }
    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        /// <summary>
        /// Getter and sharedMesh give the same instance, unlike Unity, where mesh hands back a copy
        /// owned by this filter.
        /// </summary>
        public Mesh mesh { get => m_Mesh ??= new Mesh(); set => m_Mesh = value; }
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public int cullingMask { get; set; } = -1;
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
    }

    // ----- legacy animation: a clip "plays" for its length -----
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public class TrackedReference
    {
        public static bool operator ==(TrackedReference x, TrackedReference y) => ReferenceEquals(x, y);
        public static bool operator !=(TrackedReference x, TrackedReference y) => !ReferenceEquals(x, y);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class AnimationState : TrackedReference
    {
        internal Animation m_Owner;
        internal float m_StartTime;
        internal bool m_Playing;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public bool enabled { get => m_Playing; set => m_Playing = value; }
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float time { get => m_Playing ? (Time.time - m_StartTime) * speed : 0f; set => m_StartTime = Time.time - (speed != 0f ? value / speed : 0f); }
        public float normalizedTime { get => length > 0f ? time / length : 1f; set => time = value * length; }
        internal bool Running
        {
            get
            {
                if (!m_Playing) return false;
                var wm = wrapMode != WrapMode.Default ? wrapMode : m_Owner.wrapMode;
                if (wm == WrapMode.Loop || wm == WrapMode.PingPong || wm == WrapMode.ClampForever) return true;
                if (length <= 0f || speed == 0f || (Time.time - m_StartTime) * Math.Abs(speed) >= length) { m_Playing = false; return false; }
                return true;
            }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        [NonSerialized] readonly List<AnimationState> m_States = new List<AnimationState>();   // a copy builds its own states
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public AnimationCullingType cullingType { get; set; }
        public bool isPlaying => m_States.Any(s => s.Running);
        public AnimationState this[string name] => m_States.FirstOrDefault(s => s.name == name);
        public int GetClipCount() => m_States.Count;

        void Awake()
        {
            if (clip != null && this[clip.name] == null) AddClip(clip, clip.name);
        }
        void OnEnable() { if (playAutomatically && clip != null) Play(); }

        AnimationState StateFor(string name)
        {
            var s = this[name];
            if (s == null && clip != null && (name == null || clip.name == name)) s = AddState(clip, clip.name);
            // An unknown name gets a new state with an empty clip, so playing an unknown name
            // still succeeds.
            if (s == null && name != null) s = AddState(new AnimationClip { m_Name = name }, name);
            return s;
        }
        AnimationState AddState(AnimationClip c, string name)
        {
            var s = new AnimationState { m_Owner = this, clip = c, name = name, wrapMode = c.wrapMode };
            m_States.Add(s);
            return s;
        }
        public void AddClip(AnimationClip c, string newName)
        {
            if (c == null) return;
            m_States.RemoveAll(s => s.name == newName);
            AddState(c, newName);
        }
        public void AddClip(AnimationClip c, string newName, int firstFrame, int lastFrame) => AddClip(c, newName);
        public void AddClip(AnimationClip c, string newName, int firstFrame, int lastFrame, bool addLoopFrame) => AddClip(c, newName);
        public void RemoveClip(AnimationClip c) => m_States.RemoveAll(s => s.clip == c);
        public void RemoveClip(string clipName) => m_States.RemoveAll(s => s.name == clipName);
        public AnimationClip GetClip(string name) => this[name]?.clip;

        public bool Play() => Play(clip != null ? clip.name : null, PlayMode.StopSameLayer);
        public bool Play(PlayMode mode) => Play(clip != null ? clip.name : null, mode);
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode)
        {
            var s = StateFor(animation);
            // Gives true in every case, whereas Unity returns false when the animation can't be
            // played.
            if (s == null) return true;
            foreach (var o in m_States) if (o != s) o.m_Playing = false;
            s.m_Playing = true;
            s.m_StartTime = Time.time;
            return true;
        }
        /// <summary>
        /// Switches at once with no fade, and fadeLength is ignored.
        /// </summary>
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public void CrossFade(string animation, float fadeLength, PlayMode mode) => Play(animation, mode);
        public void Blend(string animation) => Blend(animation, 1f, 0.3f);
        public void Blend(string animation, float targetWeight) => Blend(animation, targetWeight, 0.3f);
        /// <summary>
        /// The weight jumps straight to targetWeight and fadeLength is ignored, unlike Unity's
        /// gradual blend.
        /// </summary>
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            var s = StateFor(animation);
            if (s == null) return;
            s.weight = targetWeight;
            if (!s.m_Playing) { s.m_Playing = true; s.m_StartTime = Time.time; }
        }
        /// <summary>
        /// Plays at once instead of after the current animation, and returns the existing state,
        /// not a queued copy as Unity does.
        /// </summary>
        public AnimationState PlayQueued(string animation) { Play(animation); return this[animation]; }
        public AnimationState PlayQueued(string animation, QueueMode queue) { Play(animation); return this[animation]; }
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode) { Play(animation); return this[animation]; }
        public AnimationState CrossFadeQueued(string animation) { Play(animation); return this[animation]; }
        public AnimationState CrossFadeQueued(string animation, float fadeLength) { Play(animation); return this[animation]; }
        public void Stop() { foreach (var s in m_States) s.m_Playing = false; }
        public void Stop(string name) { var s = this[name]; if (s != null) s.m_Playing = false; }
        public void Rewind() { foreach (var s in m_States) s.m_StartTime = Time.time; }
        public void Rewind(string name) { var s = this[name]; if (s != null) s.m_StartTime = Time.time; }
        public void Sample() { }
        public bool IsPlaying(string name) => this[name]?.Running ?? false;
        public IEnumerator GetEnumerator() => m_States.GetEnumerator();
    }

    // ----- Animator: parameters and the state the code asks to play -----
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_Time, m_Length;
        public int fullPathHash => m_Hash;
        public int shortNameHash => m_Hash;
        public int nameHash => m_Hash;
        public float normalizedTime => m_Length > 0f ? m_Time / m_Length : 1f;
        public float length => m_Length;
        /// <summary>
        /// Speed is fixed at 1, loop is always false and IsTag always fails, whatever was played,
        /// unlike Unity.
        /// </summary>
        public float speed => 1f;
        public bool loop => false;
        public bool IsName(string name) => Animator.StringToHash(name) == m_Hash;
        public bool IsTag(string tag) => false;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        int m_State;
        float m_StateStart;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        /// <summary>
        /// The layer count is fixed at 1, and Play ignores its layer and normalizedTime arguments.
        /// </summary>
        public int layerCount => 1;
        public bool isInitialized => true;
        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = 23;
                foreach (char c in name ?? "") h = h * 31 + c;
                return h;
            }
        }
        T Get<T>(int id) => m_Params.TryGetValue(id, out var v) && v is T t ? t : default;
        public void SetBool(string name, bool value) => m_Params[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Params[id] = value;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetInteger(string name, int value) => m_Params[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_Params[id] = value;
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);
        public void SetFloat(string name, float value) => m_Params[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Params[id] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        /// <summary>
        /// The trigger stays set until ResetTrigger or Rebind, whereas Unity consumes it when a
        /// transition uses it.
        /// </summary>
        public void SetTrigger(string name) => m_Params[StringToHash(name)] = true;
        public void SetTrigger(int id) => m_Params[id] = true;
        public void ResetTrigger(string name) => m_Params.Remove(StringToHash(name));
        public void ResetTrigger(int id) => m_Params.Remove(id);
        public void Play(string stateName) => Play(StringToHash(stateName), -1, 0f);
        public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer, float normalizedTime) { m_State = stateNameHash; m_StateStart = Time.time; }
        /// <summary>
        /// Switches at once with no transition, so IsInTransition is always false.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) => Play(stateName);
        public void CrossFade(string stateName, float transitionDuration, int layer) => Play(stateName);
        public void Rebind() { m_Params.Clear(); m_State = 0; }
        public void Update(float deltaTime) { }
        /// <summary>
        /// The length is always 0, so normalizedTime always reads 1.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Hash = m_State, m_Time = Time.time - m_StateStart, m_Length = 0f };
        public bool IsInTransition(int layerIndex) => false;
    }

    // ----- audio (nothing is played) -----
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public class AudioSource : Behaviour
    {
        float m_StartTime = -1f;
        bool m_Paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool bypassEffects { get; set; }
        public float time { get => isPlaying ? Time.time - m_StartTime : 0f; set => m_StartTime = Time.time - value; }
        // Playing until the clip's length has passed (placeholder clips have none), or until stopped when looping.
        public bool isPlaying
        {
            get
            {
                if (m_StartTime < 0f || m_Paused) return false;
                if (loop && clip != null) return true;
                float len = clip != null ? clip.length : 0f;
                if (Time.time - m_StartTime < len) return true;
                m_StartTime = -1f;
                return false;
            }
        }
        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() { m_StartTime = -1f; }
        public void Play() { m_StartTime = Time.time; m_Paused = false; }
        /// <summary>
        /// The delay is ignored and playback starts at once.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void PlayScheduled(double time) => Play();
        /// <summary>
        /// Does nothing, and isPlaying is left unchanged.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() { m_StartTime = -1f; m_Paused = false; }
        public void Pause() => m_Paused = true;
        public void UnPause() => m_Paused = false;
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    // ----- particles (none are emitted) -----
    public class ParticleSystem : Component
    {
        float m_StartTime = -1f;
        bool m_Paused;
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startRotation { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float gravityModifier { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public float simulationSpeed { get => playbackSpeed; set => playbackSpeed = value; }
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public int maxParticles { get; set; } = 1000;
        /// <summary>
        /// Always 0, since no particles exist.
        /// </summary>
        public int particleCount => 0;
        public float time { get => isPlaying ? Time.time - m_StartTime : 0f; set => m_StartTime = Time.time - value; }
        public bool isPlaying
        {
            get
            {
                if (m_StartTime < 0f || m_Paused) return false;
                if (loop || Time.time - m_StartTime < duration + startDelay) return true;
                m_StartTime = -1f;
                return false;
            }
        }
        public bool isStopped => m_StartTime < 0f;
        public bool isPaused => m_Paused;
        public bool isEmitting => isPlaying && enableEmission;
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        IEnumerable<ParticleSystem> All(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in All(withChildren)) { p.m_StartTime = Time.time; p.m_Paused = false; } }
        public void Stop() => Stop(true);
        /// <summary>
        /// Clears the start time at once, so isStopped is immediately true, whereas Unity's default
        /// lets live particles die out first.
        /// </summary>
        public void Stop(bool withChildren) { foreach (var p in All(withChildren)) p.m_StartTime = -1f; }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (var p in All(withChildren)) p.m_Paused = true; }
        /// <summary>
        /// Clear, Simulate and Emit have empty bodies here.
        /// </summary>
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren) { }
        public void Simulate(float t, bool withChildren, bool restart) { }
        public void Emit(int count) { }
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren) => All(withChildren).Any(p => p.isPlaying);

        public struct MainModule
        {
            readonly ParticleSystem m_P;
            internal MainModule(ParticleSystem p) { m_P = p; }
            public float duration { get => m_P.duration; set => m_P.duration = value; }
            public bool loop { get => m_P.loop; set => m_P.loop = value; }
            public bool playOnAwake { get => m_P.playOnAwake; set => m_P.playOnAwake = value; }
            public float simulationSpeed { get => m_P.playbackSpeed; set => m_P.playbackSpeed = value; }
            public int maxParticles { get => m_P.maxParticles; set => m_P.maxParticles = value; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem m_P;
            internal EmissionModule(ParticleSystem p) { m_P = p; }
            public bool enabled { get => m_P.enableEmission; set => m_P.enableEmission = value; }
            public float rateOverTimeMultiplier { get => m_P.emissionRate; set => m_P.emissionRate = value; }
        }
    }
}
