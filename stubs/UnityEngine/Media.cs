// Stands in for the Unity engine: UnityEngine.Video, UnityEngine.Audio, UnityEngine.Rendering and Graphics.
// Nothing is decoded, drawn or played; players keep state (playing/paused/time) and raise their events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }
    public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }
    public enum VideoTimeReference { Freerun, InternalTime, ExternalTime }
    public enum Video3DLayout { No3D, SideBySide3D, OverUnder3D }

    public sealed class VideoClip : Object
    {
        public double length { get; set; }
        public ulong frameCount { get; set; }
        public double frameRate { get; set; } = 30;
        public uint width { get; set; }
        public uint height { get; set; }
        public string originalPath { get; set; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);
        public event EventHandler prepareCompleted, started, loopPointReached, seekCompleted, frameDropped;
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;
        public VideoSource source { get; set; }
        public VideoClip clip { get; set; }
        public string url { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public Camera targetCamera { get; set; }
        public float targetCameraAlpha { get; set; } = 1f;
        public RenderTexture targetTexture { get; set; }
        public Renderer targetMaterialRenderer { get; set; }
        public string targetMaterialProperty { get; set; }
        public VideoAspectRatio aspectRatio { get; set; }
        public Video3DLayout targetCamera3DLayout { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public VideoTimeReference timeReference { get; set; }
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool waitForFirstFrame { get; set; } = true;
        public bool skipOnDrop { get; set; } = true;
        public bool sendFrameReadyEvents { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public double time { get; set; }
        public long frame { get; set; }
        public double length => clip != null ? clip.length : 0;
        public ulong frameCount => clip != null ? clip.frameCount : 0;
        public float frameRate => clip != null ? (float)clip.frameRate : 0;
        public uint width => clip != null ? clip.width : 0;
        public uint height => clip != null ? clip.height : 0;
        public Texture texture => targetTexture;
        public bool canSetTime => true;
        public ushort audioTrackCount => 0;
        readonly Dictionary<ushort, AudioSource> audioTargets = new Dictionary<ushort, AudioSource>();
        public void SetTargetAudioSource(ushort track, AudioSource s) => audioTargets[track] = s;
        public AudioSource GetTargetAudioSource(ushort track) => audioTargets.TryGetValue(track, out var s) ? s : null;
        public void EnableAudioTrack(ushort track, bool enabled) { }
        public void SetDirectAudioMute(ushort track, bool mute) { }
        public void SetDirectAudioVolume(ushort track, float volume) { }
        public void Prepare()
        {
            if (isPrepared) return;
            if (clip == null && string.IsNullOrEmpty(url)) { errorReceived?.Invoke(this, "No video content set"); return; }
            isPrepared = true;
            prepareCompleted?.Invoke(this);
        }
        public void Play()
        {
            if (!isPrepared) Prepare();
            if (!isPrepared) return;
            isPlaying = true; isPaused = false;
            started?.Invoke(this);
        }
        public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } }
        public void Stop() { isPlaying = false; isPaused = false; isPrepared = false; time = 0; frame = 0; }
        public void StepForward() => frame++;
        static readonly List<VideoPlayer> players = new List<VideoPlayer>();
        public VideoPlayer() { players.Add(this); }
        // advances playback time of every playing video; called once a frame by EngineHost.Step
        internal static void TickAll()
        {
            players.RemoveAll(p => p.destroyed);
            foreach (var p in players.ToArray()) if (p.isPlaying && p.isActiveAndEnabled) p.Tick();
        }
        void Tick()
        {
            time += Time.deltaTime * playbackSpeed;
            frame = (long)(time * frameRate);
            if (frameReady != null && sendFrameReadyEvents) frameReady(this, frame);
            if (length > 0 && time >= length)
            {
                loopPointReached?.Invoke(this);
                if (isLooping) time = 0; else { isPlaying = false; time = length; }
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
        public bool ClearFloat(string name) => parameters.Remove(name);
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => new AudioMixerGroup[0];
        public AudioMixerSnapshot FindSnapshot(string name) => new AudioMixerSnapshot { name = name, audioMixer = this };
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) { }
    }
    // A group is always part of a mixer: a blank group (a placeholder) gets a mixer of its own.
    public class AudioMixerGroup : Object
    {
        AudioMixer mixer;
        public AudioMixer audioMixer { get => mixer ?? (mixer = new AudioMixer { name = name }); set => mixer = value; }
    }
    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }
        public void TransitionTo(float timeToReach) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { OpenGL2 = 0, Direct3D9 = 1, Direct3D11 = 2, PlayStation3 = 3, Null = 4, Xbox360 = 6, OpenGLES2 = 8, OpenGLES3 = 11, PlayStationVita = 12, PlayStation4 = 13, XboxOne = 14, PlayStationMobile = 15, Metal = 16, OpenGLCore = 17, Direct3D12 = 18, N3DS = 19, Vulkan = 21, Switch = 22, XboxOneD3D12 = 23, GameCoreXboxOne = 24, GameCoreXboxSeries = 25, PlayStation5 = 26, WebGPU = 27 }
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum PassType { Normal = 0, Vertex = 1, VertexLM = 2, ForwardBase = 4, ForwardAdd = 5, Deferred = 10, ShadowCaster = 8, Meta = 11, MotionVectors = 12, ScriptableRenderPipeline = 13, ScriptableRenderPipelineDefaultUnlit = 14 }
    [Flags] public enum MeshUpdateFlags { Default = 0, DontValidateIndices = 1, DontResetBoneBounds = 2, DontNotifyMeshUsers = 4, DontRecalculateBounds = 8 }
    public enum IndexFormat { UInt16, UInt32 }
    public enum VertexAttribute { Position, Normal, Tangent, Color, TexCoord0, TexCoord1, TexCoord2, TexCoord3 }
    public enum VertexAttributeFormat { Float32, Float16, UNorm8, SNorm8, UNorm16, SNorm16, UInt8, SInt8, UInt16, SInt16, UInt32, SInt32 }
    public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
    public enum StencilOp { Keep, Zero, Replace, IncrementSaturate, DecrementSaturate, Invert, IncrementWrap, DecrementWrap }
    [Flags] public enum ColorWriteMask { Alpha = 1, Blue = 2, Green = 4, Red = 8, All = 15 }
    public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, GeometryLast = 2500, Transparent = 3000, Overlay = 4000 }
    public struct VertexAttributeDescriptor
    {
        public VertexAttribute attribute; public VertexAttributeFormat format; public int dimension, stream;
        public VertexAttributeDescriptor(VertexAttribute attribute = VertexAttribute.Position, VertexAttributeFormat format = VertexAttributeFormat.Float32, int dimension = 3, int stream = 0)
        { this.attribute = attribute; this.format = format; this.dimension = dimension; this.stream = stream; }
    }
    public struct SubMeshDescriptor
    {
        public int indexStart, indexCount, baseVertex, firstVertex, vertexCount; public MeshTopology topology; public Bounds bounds;
        public SubMeshDescriptor(int indexStart, int indexCount, MeshTopology topology = MeshTopology.Triangles) { this = default; this.indexStart = indexStart; this.indexCount = indexCount; this.topology = topology; }
    }
}

namespace UnityEngine
{
    public static class Graphics
    {
        public static int blitCount { get; private set; }
        public static void Blit(Texture source, RenderTexture dest) => blitCount++;
        public static void Blit(Texture source, RenderTexture dest, Material mat) => blitCount++;
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) => blitCount++;
        public static void Blit(Texture source, Material mat) => blitCount++;
        public static void Blit(Texture source, Material mat, int pass) => blitCount++;
        public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset) => blitCount++;
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
        public static void CopyTexture(Texture src, Texture dst) { }
    }
    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
        public static void TexCoord2(float x, float y) { }
        public static void Color(Color c) { }
        public static bool sRGBWrite { get; set; }
        public const int QUADS = 7, TRIANGLES = 4, LINES = 1;
    }
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine
{
    // layers: the built-in names, then custom names get the next free index (8..31) as first asked for
    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        int mask;
        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = names.IndexOf(layerName);
            if (i >= 0) return i;
            if (names.Count >= 32) return -1;
            names.Add(layerName);
            return names.Count - 1;
        }
        public static string LayerToName(int layer) => layer >= 0 && layer < names.Count ? names[layer] : "";
        public static int GetMask(params string[] layerNames) { int m = 0; foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }

    // immediate-mode GUI: nothing is drawn; buttons are never pressed, fields give back their text
    // The system clipboard of the device: kept in memory here.
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public sealed class GUILayoutOption { internal readonly string kind; internal readonly float value; internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; } }
    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static string TextField(string text, params GUILayoutOption[] options) => text;
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static GUILayoutOption MinHeight(float minHeight) => new GUILayoutOption("minHeight", minHeight);
        public static GUILayoutOption Height(float height) => new GUILayoutOption("height", height);
        public static GUILayoutOption Width(float width) => new GUILayoutOption("width", width);
    }
}
