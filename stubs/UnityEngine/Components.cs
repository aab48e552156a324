// Stands in for the Unity engine: built-in components (RectTransform, Canvas, CanvasGroup, Camera, renderers,
// ParticleSystem, Animator, AudioSource, VideoPlayer...). Nothing is drawn or played; every call keeps its values.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }
        public enum Axis { Horizontal, Vertical }
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        Vector2 ParentSize => parentTr is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
        public Rect rect
        {
            get
            {
                var size = sizeDelta + Vector2.Scale(anchorMax - anchorMin, ParentSize);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var ps = ParentSize; var s = sizeDelta;
            if (axis == Axis.Horizontal) s.x = size - ps.x * (anchorMax.x - anchorMin.x); else s.y = size - ps.y * (anchorMax.y - anchorMin.y);
            sizeDelta = s;
        }
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            var amin = anchorMin; var amax = anchorMax; amin[axis] = amax[axis] = end ? 1 : 0; anchorMin = amin; anchorMax = amax;
            var sd = sizeDelta; sd[axis] = size; sizeDelta = sd;
            var ap = anchoredPosition; ap[axis] = end ? -inset - size * (1 - pivot[axis]) : inset + size * pivot[axis]; anchoredPosition = ap;
        }
        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
            corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
        public void ForceUpdateRectTransforms() { }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
            => rect != null && rect.rect.Contains((Vector2)rect.InverseTransformPoint(screenPoint));
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            return true;
        }
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;
        public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas) => rectTransform.rect;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum AdditionalCanvasShaderChannels { None = 0, TexCoord1 = 1, TexCoord2 = 2, TexCoord3 = 4, Normal = 8, Tangent = 16 }

    public sealed class Canvas : Behaviour
    {
        public static event Action willRenderCanvases;
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public float planeDistance { get; set; } = 100f;
        public bool pixelPerfect { get; set; }
        public bool overridePixelPerfect { get; set; }
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas { get { Canvas c = this; for (var t = transform.parent; t != null; t = t.parent) { var p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        public int renderOrder => sortingOrder;
        public static void ForceUpdateCanvases() => willRenderCanvases?.Invoke();
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        public Color color = Color.white;
        public float alpha = 1f;
        public bool cull { get; set; }
        public int materialCount { get; set; }
        public bool cullTransparentMesh { get; set; }
        public void SetColor(Color c) => color = c;
        public Color GetColor() => color;
        public void SetAlpha(float a) => alpha = a;
        public float GetAlpha() => alpha;
        public void SetMaterial(Material m, int index) { }
        public void SetTexture(Texture t) { }
        public void SetMesh(Mesh m) { }
        public void Clear() { }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public sealed class Camera : Behaviour
    {
        public static Camera main { get { var all = FindObjectsOfType<Camera>(); return Array.Find(all, c => c.CompareTag("MainCamera")) ?? (all.Length > 0 ? all[0] : null); } }
        public static Camera current => main;
        public static Camera[] allCameras => FindObjectsOfType<Camera>();
        public static int allCamerasCount => allCameras.Length;
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public float aspect => pixelHeight == 0 ? 1 : (float)pixelWidth / pixelHeight;
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = Color.black;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect => new Rect(0, 0, pixelWidth, pixelHeight);
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        public int renderedFrames { get; private set; }
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            orthographicSize = other.orthographicSize; orthographic = other.orthographic; fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane; depth = other.depth; cullingMask = other.cullingMask; backgroundColor = other.backgroundColor;
            clearFlags = other.clearFlags; targetTexture = other.targetTexture; rect = other.rect; allowHDR = other.allowHDR; allowMSAA = other.allowMSAA;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }
        public void Render() => renderedFrames++;
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
        public Vector3 WorldToViewportPoint(Vector3 p) => new Vector3(p.x / Math.Max(1, pixelWidth), p.y / Math.Max(1, pixelHeight), p.z);
        public Vector3 ViewportToWorldPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);
        public Vector3 ScreenToViewportPoint(Vector3 p) => WorldToViewportPoint(p);
        public Vector3 ViewportToScreenPoint(Vector3 p) => ViewportToWorldPoint(p);
        public Ray ScreenPointToRay(Vector3 p) => new Ray(p, Vector3.forward);
    }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float d) => origin + direction * d;
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        public bool enabled { get; set; } = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }
        public Bounds bounds { get; set; }
        public Material material
        {
            get { if (mats.Length == 0) mats = new[] { new Material((Shader)null) }; else if (mats[0] != null && !instanced) { mats[0] = new Material(mats[0]); instanced = true; } return mats.Length > 0 ? mats[0] : null; }
            set { mats = new[] { value }; instanced = false; }
        }
        bool instanced;
        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set { mats = new[] { value }; instanced = false; } }
        public Material[] materials { get => mats; set => mats = value ?? new Material[0]; }
        public Material[] sharedMaterials { get => mats; set => mats = value ?? new Material[0]; }
        readonly MaterialPropertyBlock block = new MaterialPropertyBlock();
        public void SetPropertyBlock(MaterialPropertyBlock b) { }
        public void GetPropertyBlock(MaterialPropertyBlock b) { }
    }
    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }
    public sealed class MeshRenderer : Renderer { }
    public sealed class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }
    public sealed class LineRenderer : Renderer
    {
        public int positionCount { get; set; }
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public Color startColor { get; set; }
        public Color endColor { get; set; }
        public void SetPosition(int index, Vector3 p) { }
    }
    public sealed class TrailRenderer : Renderer { public float time { get; set; } public void Clear() { } }
    public sealed class MeshFilter : Component
    {
        Mesh m;
        public Mesh mesh { get => m ??= new Mesh(); set => m = value; }
        public Mesh sharedMesh { get => m; set => m = value; }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }
    public enum ParticleSystemRenderMode { Billboard, Stretch, HorizontalBillboard, VerticalBillboard, Mesh, None }

    public struct ParticleSystemMinMaxCurve
    {
        public ParticleSystemCurveMode mode;
        public float constant, constantMin, constantMax, curveMultiplier;
        public ParticleSystemMinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constantMin = constantMax = constant; curveMultiplier = 1; }
        public ParticleSystemMinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constant = max; constantMin = min; constantMax = max; curveMultiplier = 1; }
        public float Evaluate(float time) => constant;
        public static implicit operator ParticleSystemMinMaxCurve(float constant) => new ParticleSystemMinMaxCurve(constant);
    }
    public struct ParticleSystemMinMaxGradient
    {
        public ParticleSystemGradientMode mode;
        public Color color, colorMin, colorMax;
        public ParticleSystemMinMaxGradient(Color color) { mode = ParticleSystemGradientMode.Color; this.color = colorMin = colorMax = color; }
        public static implicit operator ParticleSystemMinMaxGradient(Color color) => new ParticleSystemMinMaxGradient(color);
    }

    public sealed class ParticleSystem : Component
    {
        internal class Settings
        {
            public float duration = 5, startDelay, simulationSpeed = 1, gravityModifier; public bool loop = true, playOnAwake = true, emissionEnabled = true;
            public ParticleSystemMinMaxCurve startLifetime = 5, startSpeed = 5, startSize = 1, startRotation = 0, rateOverTime = 10;
            public ParticleSystemMinMaxGradient startColor = Color.white; public int maxParticles = 1000;
            public ParticleSystemSimulationSpace simulationSpace; public ParticleSystemScalingMode scalingMode; public bool useUnscaledTime;
            public bool colorOverLifetime; public ParticleSystemMinMaxGradient lifetimeColor = Color.white;
        }
        internal readonly Settings s = new Settings();
        public struct MainModule
        {
            internal Settings s;
            public float duration { get => s.duration; set => s.duration = value; }
            public bool loop { get => s.loop; set => s.loop = value; }
            public bool playOnAwake { get => s.playOnAwake; set => s.playOnAwake = value; }
            public ParticleSystemMinMaxCurve startDelay { get => s.startDelay; set => s.startDelay = value.constant; }
            public ParticleSystemMinMaxCurve startLifetime { get => s.startLifetime; set => s.startLifetime = value; }
            public ParticleSystemMinMaxCurve startSpeed { get => s.startSpeed; set => s.startSpeed = value; }
            public ParticleSystemMinMaxCurve startSize { get => s.startSize; set => s.startSize = value; }
            public ParticleSystemMinMaxCurve startRotation { get => s.startRotation; set => s.startRotation = value; }
            public ParticleSystemMinMaxGradient startColor { get => s.startColor; set => s.startColor = value; }
            public float simulationSpeed { get => s.simulationSpeed; set => s.simulationSpeed = value; }
            public ParticleSystemMinMaxCurve gravityModifier { get => s.gravityModifier; set => s.gravityModifier = value.constant; }
            public int maxParticles { get => s.maxParticles; set => s.maxParticles = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => s.simulationSpace; set => s.simulationSpace = value; }
            public ParticleSystemScalingMode scalingMode { get => s.scalingMode; set => s.scalingMode = value; }
            public bool useUnscaledTime { get => s.useUnscaledTime; set => s.useUnscaledTime = value; }
        }
        public struct EmissionModule
        {
            internal Settings s;
            public bool enabled { get => s.emissionEnabled; set => s.emissionEnabled = value; }
            public ParticleSystemMinMaxCurve rateOverTime { get => s.rateOverTime; set => s.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => s.rateOverTime.constant; set => s.rateOverTime = value; }
        }
        public struct ColorOverLifetimeModule
        {
            internal Settings s;
            public bool enabled { get => s.colorOverLifetime; set => s.colorOverLifetime = value; }
            public ParticleSystemMinMaxGradient color { get => s.lifetimeColor; set => s.lifetimeColor = value; }
        }
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { s = s };
        public MainModule main => new MainModule { s = s };
        public EmissionModule emission => new EmissionModule { s = s };
        bool playing, paused; int emitted;
        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        public bool isStopped => !playing;
        public bool isEmitting => playing && !paused && s.emissionEnabled;
        public float time { get; set; }
        public int particleCount => playing ? Math.Min(emitted, s.maxParticles) : 0;
        public bool useAutoRandomSeed { get; set; } = true;
        public uint randomSeed { get; set; }
        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) { p.playing = true; p.paused = false; } }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { foreach (var p in Systems(withChildren)) { p.playing = false; p.paused = false; if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.emitted = 0; } }
        public void Pause(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.paused = true; }
        public void Clear(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.emitted = 0; }
        public void Emit(int count) => emitted += count;
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true) { time = t; }
        public bool IsAlive(bool withChildren = true) => playing;
    }
    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public Material trailMaterial { get; set; }
        public float sortingFudge { get; set; }
        public Mesh mesh { get; set; }
    }

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public struct AnimatorStateInfo
    {
        internal int hash; internal float time;
        public float normalizedTime => time;
        public float length => 1f;
        public float speed => 1f;
        public int shortNameHash => hash;
        public int fullPathHash => hash;
        public bool loop => false;
        public bool IsName(string name) => Animator.StringToHash(name) == hash || name.EndsWith("." + Animator.Names(hash));
    }
    public sealed class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        internal static string Names(int hash) => names.TryGetValue(hash, out var n) ? n : "";
        public static int StringToHash(string name) { int h = name.GetHashCode(StringComparison.Ordinal) & 0x7fffffff; lock (names) names[h] = name; return h; }
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        int state; float stateStart;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool keepAnimatorStateOnDisable { get; set; }
        public bool isInitialized => true;
        public int layerCount => 1;
        public bool hasBoundPlayables => runtimeAnimatorController != null;
        public void SetTrigger(string name) => parameters[StringToHash(name)] = true;
        public void SetTrigger(int id) => parameters[id] = true;
        public void ResetTrigger(string name) => parameters.Remove(StringToHash(name));
        public void ResetTrigger(int id) => parameters.Remove(id);
        public void SetBool(string name, bool v) => parameters[StringToHash(name)] = v;
        public void SetBool(int id, bool v) => parameters[id] = v;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => parameters.TryGetValue(id, out var v) && v is bool b && b;
        public void SetFloat(string name, float v) => parameters[StringToHash(name)] = v;
        public void SetFloat(int id, float v) => parameters[id] = v;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => parameters.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int v) => parameters[StringToHash(name)] = v;
        public void SetInteger(int id, int v) => parameters[id] = v;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => parameters.TryGetValue(id, out var v) && v is int i ? i : 0;
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { state = stateNameHash; stateStart = Time.time - normalizedTime; }
        public void CrossFade(string stateName, float duration, int layer = -1, float normalizedTime = 0f) => Play(stateName, layer, normalizedTime);
        public void CrossFadeInFixedTime(string stateName, float duration, int layer = -1) => Play(stateName, layer);
        public void Rebind() { parameters.Clear(); state = 0; }
        public void Update(float deltaTime) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { hash = state, time = Time.time - stateStart };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => default;
        public bool IsInTransition(int layer) => false;
        public bool HasState(int layer, int stateID) => true;
        public int GetLayerIndex(string layerName) => 0;
        public void SetLayerWeight(int layer, float weight) { }
        public float GetLayerWeight(int layer) => 1f;
    }

    public class AnimationState
    {
        public string name; public float time, speed = 1, weight, normalizedTime; public bool enabled; public WrapMode wrapMode; public AnimationClip clip;
        public float length => clip != null ? clip.length : 0;
    }
    public sealed class Animation : Behaviour, System.Collections.IEnumerable
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        string playingName;
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool isPlaying => playingName != null;
        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : null;
        public void AddClip(AnimationClip c, string newName) => states[newName] = new AnimationState { name = newName, clip = c };
        public void RemoveClip(string name) => states.Remove(name);
        public bool Play() { playingName = clip?.name ?? ""; return true; }
        public bool Play(string animation) { playingName = animation; return true; }
        public void CrossFade(string animation) => Play(animation);
        public void Stop() => playingName = null;
        public void Stop(string name) { if (playingName == name) playingName = null; }
        public bool IsPlaying(string name) => playingName == name;
        public int GetClipCount() => states.Count;
        public void Sample() { }
        public System.Collections.IEnumerator GetEnumerator() => states.Values.GetEnumerator();
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool bypassEffects { get; set; }
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public int priority { get; set; } = 128;
        public float time { get; set; }
        public int timeSamples { get; set; }
        public float minDistance { get; set; } = 1;
        public float maxDistance { get; set; } = 500;
        public AudioRolloffMode rolloffMode { get; set; }
        public UnityEngine.Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        bool playing, paused; float playStart;
        public readonly List<AudioClip> oneShots = new List<AudioClip>();
        public bool isPlaying
        {
            get
            {
                if (!playing || paused) return false;
                if (!loop && clip != null && clip.length > 0 && Time.unscaledTime - playStart >= clip.length) playing = false;
                return playing;
            }
        }
        public void Play() { playing = true; paused = false; playStart = Time.unscaledTime; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void PlayScheduled(double time) => Play();
        public void Stop() { playing = false; paused = false; }
        public void Pause() => paused = true;
        public void UnPause() => paused = false;
        public void PlayOneShot(AudioClip c) => oneShots.Add(c);
        public void PlayOneShot(AudioClip c, float volumeScale) => oneShots.Add(c);
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume = 1f) { }
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public class Collider : Component { public bool enabled { get; set; } = true; public bool isTrigger { get; set; } }
    public class BoxCollider : Collider { public Vector3 size { get; set; } = Vector3.one; public Vector3 center { get; set; } }
    public class Collider2D : Behaviour { public bool isTrigger { get; set; } }
    public class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; public Vector2 offset { get; set; } }
    public class Rigidbody : Component { public Vector3 velocity { get; set; } public bool isKinematic { get; set; } public bool useGravity { get; set; } = true; }
    public class Rigidbody2D : Component { public Vector2 velocity { get; set; } public bool isKinematic { get; set; } public float gravityScale { get; set; } = 1; }
}
