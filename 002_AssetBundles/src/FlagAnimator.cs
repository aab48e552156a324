/*
 * Replaces the object's mesh with a grid of (columns+1)×(rows+1) vertices. While playing and
 * visible, each Update moves every vertex away from a stored rest pose using the parameters built
 * in ComputeWaveParams. It then packs slope and fold shade into vertex colours for the cloth
 * material. Awake and Rebuild capture the source size and texture, build the mesh, swap in the
 * cloth material and create the shadow copy. CheckForChanges compares Inspector values with stored
 * last* copies every frame and rebuilds only what changed. The shadow is a separate GameObject
 * that shares the same mesh object and follows the flag at an offset, and the static sine table
 * must exist before any FastSin call.
 */
using UnityEngine;
using UnityEngine.Serialization;

// ─────────────────────────────────────────────────────────────────────────────
// FlagAnimator.cs
// Procedural vertex-moving flag. Can be added to any sprite, image, or quad.
//
// Each FlagAnimator instance creates its own grid mesh and drives its own
// motion (wave, wind gusts, liveliness creases, edge flutter, depth curl,
// wrinkles), encodes fold shading into vertex colours for the cloth shader,
// pulses an optional glow and keeps an optional offset shadow copy in sync.
// The sine lookup table is shared across all instances.
// ─────────────────────────────────────────────────────────────────────────────

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteAlways]
public class FlagAnimator : MonoBehaviour
{
    // ===== Mesh Settings =====
    [Header("Mesh Settings")]
    [Tooltip("Horizontal mesh resolution. 16 is enough for smooth waves at typical flag sizes.")]
    [Range(4, 32)] public int columns = 16;
    [Tooltip("Vertical mesh resolution. 8 covers most cases.")]
    [Range(2, 32)] public int rows = 8;

    // ===== Wave =====
    [Header("Wave")]
    [Range(0f, 1f)] public float amplitude = 0.2f;
    /// <summary>
    /// Amplitude is scaled by MapAmplitude (×0.3) and then by WaveLength. Frequency goes through
    /// MapFrequency, Lerp(0.25, 6), giving cycles across the flag. For example, the default 0.3
    /// gives 0.25 + 0.3 × 5.75 = 1.975 cycles, which ComputeWaveParams turns into WaveOmega = 1.975
    /// × 2π ≈ 12.4 radians across the grid.
    /// </summary>
    [Range(0f, 1f)] public float frequency = 0.3f;
    /// <summary>
    /// MapSpeed multiplies this by 5, so the default 0.3 moves the wave phase by 1.5 radians per
    /// second. Liveliness and flutter speeds are also derived from that flow value.
    /// </summary>
    [Range(0f, 1f)] public float speed = 0.3f;
    [Tooltip("Brings the cloth to life: secondary travelling creases that ripple from the pinned side toward the free edge and slowly form/relax, so the fabric reads as living cloth rather than a smooth sine. Works even with no wind. 0 = off. Costs a little extra per-vertex math.")]
    [Range(0f, 1f)] public float liveliness = 0.35f;

    // ===== Pin =====
    [Header("Pin")]
    public PinSide pinSide = PinSide.Right;
    /// <summary>
    /// Shapes pinBlend = Lerp(1 − stiffness, 1, freeFactor)³. At 1, the pinned edge gets 0 and the
    /// middle gets 0.5³ = 0.125, so motion is concentrated at the free end. At 0, every vertex gets
    /// 1 and the whole flag moves evenly.
    /// </summary>
    [Range(0f, 1f)] public float pinStiffness = 1f;
    [Tooltip("Pseudo-3D curl: the free end bends toward the viewer and a wave of fabric rolls along the flag. Cloth length is preserved, so curled sections foreshorten toward the pin. 0 = off.")]
    [Range(0f, 1f)] public float depthCurl;

    /// <summary>
    /// Horizontal puts the wave bend into local y and samples the wave along x. Vertical puts the
    /// bend into x and samples along y. Curl, wind limits and vertex-colour slopes all switch on
    /// this value as well.
    /// </summary>
    public WaveAxis waveAxis = WaveAxis.Horizontal;

    // ===== Wind =====
    [Header("Wind")]
    [Tooltip("Wind direction in degrees. 0 = right, 90 = up, 180 = left, 270 = down.")]
    [Range(0f, 360f)] public float windAngle;
    /// <summary>
    /// MapWindGust doubles this before it scales the gust noise. It also gates the direction
    /// wobble, which only runs when the mapped value exceeds 0.01.
    /// </summary>
    [Tooltip("Chaos of wind gusts. 0 = steady wind, 1 = strong swings between calm and heavy bursts. Controls both gust amplitude and direction wobble.")]
    [Range(0f, 1f)] public float windGust = 0.1f;
    /// <summary>
    /// Used unmapped. It is multiplied by the gust scale and by WaveLength, so 1 pushes the free
    /// edge by roughly the mean of the flag's width and height before the along-axis clamp.
    /// </summary>
    [Range(0f, 1f)] public float windStrength;

    // ===== Cloth Shading =====
    [Header("Cloth Shading")]
    [Tooltip("Opacity of shadows inside cloth folds and wrinkles. 0 = no fold darkening, 1 = strong ambient occlusion in every crease.")]
    [Range(0f, 1f)] public float foldShadowOpacity = 0.4f;
    [Tooltip("Warm/cool fabric tint. Lit ridges lean warm, shadows & folds lean cool — gives real-cloth richness instead of flat shading. 0 = off (pure brightness shading), 0.3–0.5 = natural, 1 = stylised.")]
    [Range(0f, 1f)] public float clothColorShift = 0.35f;
    [Tooltip("Extra high-frequency flutter that ripples along the FREE edge of the flag (the most recognisable trait of a real flag in wind). 0 = off, 1 = strong snapping edge. Scales with wind strength.")]
    [Range(0f, 1f)] public float edgeFlutter = 0.4f;

    // ===== Wrinkles =====
    [Header("Wrinkles")]
    public bool enableWrinkles;
    /// <summary>
    /// MapWrinkleDepth (×0.6) times meshHeight sets how far the static fold map pushes rest
    /// vertices in z. Changing only this value reapplies z through ApplyWrinkleDepth instead of
    /// rebuilding the mesh.
    /// </summary>
    [Range(0f, 1f)]
    [Tooltip("How deep the wrinkles press into the fabric. Needs at least one of the Size sliders above 0 — with both at 0 there are no folds to deepen and Depth does nothing.")]
    public float wrinkleDepth;
    [Tooltip("Horizontal fold size. 0 = OFF (no horizontal folds); just above 0 = many tiny folds, 1 = few big folds across X.")]
    [Range(0f, 1f)] public float wrinkleSizeX;
    [Tooltip("Vertical fold size. 0 = OFF (no vertical folds); just above 0 = many tiny folds, 1 = few big folds across Y. Keep at 0 for strictly horizontal cloth stripes.")]
    [Range(0f, 1f)] public float wrinkleSizeY;
    [Tooltip("Amount of fine detail layered on the main folds.")]
    [Range(0f, 1f)] public float wrinkleDetail;
    /// <summary>
    /// MapWrinkleJitter multiplies this by 0.3. Animated wrinkle jitter runs only when
    /// enableWrinkles is on and the mapped value exceeds 0.0001. At 0 the folds stay static in the
    /// rest pose.
    /// </summary>
    [Range(0f, 1f)] public float wrinkleJitter;
    /// <summary>
    /// MapWrinkleSpeed multiplies this by 8 to give the time scale of the per-vertex wrinkle sines.
    /// </summary>
    [Range(0f, 1f)] public float wrinkleSpeed;

    // ===== Blend Mode =====
    [Tooltip("How the flag blends with what's behind it. \nAlpha    — standard transparency (default). \nAdditive — black pixels become transparent (PS Linear Dodge / Screen). \nMultiply — white pixels become transparent (PS Multiply).")]
    public BlendMode blendMode = BlendMode.Alpha;

    // ===== Glow (colored overlay) =====
    [Header("Glow")]
    [Tooltip("Enable colored light on the flag.")]
    public bool enableGlow;
    [Tooltip("Glow color.")]
    public Color glowColor = new Color(1f, 0.8f, 0.4f, 1f);
    /// <summary>
    /// Hidden legacy value. Awake moves it into glowColor.a when it is below 0.999 and the colour
    /// alpha is still full, then resets it to 1.
    /// </summary>
    [HideInInspector]
    [Tooltip("Glow opacity. 0 = invisible, 1 = flag fully takes the glow color.")]
    public float glowAlpha = 1f;

    /// <summary>
    /// Candle sums several sine layers at different rates for flicker. Any other preset uses a
    /// single slow sine.
    /// </summary>
    public GlowPreset preset = GlowPreset.Candle;

    /// <summary>
    /// Multiplies every glow sine rate and also the random seed phase, so 2 makes the flicker twice
    /// as fast.
    /// </summary>
    public float speedCoefficient = 1f;
    /// <summary>
    /// Scales the summed flicker before it is added to baselineIntensity. For example, a flicker
    /// sum of 0.6 × 0.2 adds 0.12 to the 0.8 baseline.
    /// </summary>
    public float intensityCoefficient = 0.2f;
    public float baselineIntensity = 0.8f;
    /// <summary>
    /// When true, PickGlowSeed picks a random phase spaced away from the previous instance's phase.
    /// When false, the seed is 0 and all such flags pulse in step.
    /// </summary>
    public bool randomSeed = true;
    /// <summary>
    /// Intensities below this snap to 0 before the final clamp.
    /// </summary>
    public float floorAtValueLessOrEqual;
    /// <summary>
    /// Intensities above this snap to 1 before the final clamp.
    /// </summary>
    public float ceilAtValueHeigherOrEqual = 1f;
    [Tooltip("If set, the glow turns on/off together with this GameObject's active state. Drag the callable light/fire layer here: when it is disabled in the hierarchy, the glow disappears; when enabled, it comes back. Leave empty for an always-on glow.")]
    [FormerlySerializedAs("linkedToggleObject")]
    public GameObject layerIdInverter;
    /// <summary>
    /// Added directly to the glow start phase, in radians of the sine argument.
    /// </summary>
    public float timeOffsetAtStart;
    /// <summary>
    /// When above 0.0001 seconds, glow intensity is recomputed at most once per interval and the
    /// cached value is returned in between.
    /// </summary>
    public float logicUpdateInterval;

    // ===== Shadow =====
    [Header("Shadow")]
    public bool enableShadow;
    /// <summary>
    /// Written to the shadow material only when it differs from the last applied colour.
    /// </summary>
    public Color shadowColor = new Color(0f, 0f, 0f, 0.5f);
    [Tooltip("Shadow offset in flag-size units. Range is [-3, 3]: \n±1 ≈ half the flag size (common), \n±3 ≈ 1.5x flag size away (for dramatic long shadows). \n(0.1, -0.1) = 10% right & down from the flag.")]
    public float shadowOffsetX = 0.1f;
    /// <summary>
    /// Uses the same units as shadowOffsetX. MapShadowOffset halves the magnitude, so −0.1 moves
    /// the shadow down by 0.05 × the scaled flag height. Values are kept within ±50 in
    /// UpdateShadowTransform.
    /// </summary>
    public float shadowOffsetY = -0.1f;
    /// <summary>
    /// MapShadowBlur multiplies this by 0.15 before it reaches the shadow material's blur size.
    /// </summary>
    [Range(0f, 1f)] public float shadowBlur = 0.3f;
    /// <summary>
    /// The four clip values are fractions of the smoothed shadow bounds measured inward from one
    /// side. Values at or below 0.0001 leave that side open at ±1e6. When the flag is mirrored on
    /// an axis, UpdateShadowMaterial swaps the pair on that axis.
    /// </summary>
    [Tooltip("Clip shadow from the TOP edge of the flag inward (screen-space). 0 = no clip, 1 = clipped entirely.")]
    [Range(0f, 1f)] public float shadowClipLeft;
    [Range(0f, 1f)]
    [Tooltip("Clip shadow from the BOTTOM edge of the flag inward (screen-space).")]
    public float shadowClipRight;
    [Range(0f, 1f)]
    [Tooltip("Clip shadow from the RIGHT edge of the flag inward (screen-space).")]
    public float shadowClipTop;
    [Tooltip("Clip shadow from the LEFT edge of the flag inward (screen-space).")]
    [Range(0f, 1f)] public float shadowClipBottom;
    /// <summary>
    /// Added to the flag renderer's sortingOrder; the shadow also copies the flag's sorting layer.
    /// </summary>
    [Tooltip("Sorting order RELATIVE to the flag's own. 0 = same slot as the flag (the shadow still draws just behind it). Negative = push further behind, positive = pull in front.")]
    public int shadowSortingOrder;
    [Tooltip("If set, the shadow turns on/off together with this GameObject's active state — same as the glow link. Drag the callable light/fire layer here: disabled in hierarchy = shadow hidden, enabled = shown. Leave empty for an always-on shadow.")]
    [FormerlySerializedAs("shadowLinkedToggleObject")]
    public GameObject shadowLayerIdInverter;

    /// <summary>
    /// Noise drifts only amplitude and wave frequency, inside ComputeWaveParams.
    /// </summary>
    [Header("Noise")]
    [Tooltip("Enables time-based organic drift on all parameters below.")]
    public bool enableNoise;
    /// <summary>
    /// Multiplies SmoothNoise, which stays within about −1..1. A value of 0.5 lets amplitude swing
    /// up to ±50% around its mapped value.
    /// </summary>
    [Range(0f, 1f)] public float noiseAmplitude;
    /// <summary>
    /// Works the same way for frequency. The result is held to at least 0.01 so the wave never
    /// stops or reverses in space.
    /// </summary>
    [Range(0f, 1f)] public float noiseFrequency;

    // ===== Playback =====
    [Header("Playback")]
    public bool playOnAwake = true;

    // ────── Private State / Cached Resources ──────
    private Mesh flagMesh;
    /// <summary>
    /// Undeformed grid, including static wrinkle z. AnimateVertices reads only from here and writes
    /// into vertices, so displacement never builds up from frame to frame.
    /// </summary>
    private Vector3[] restVertices;
    /// <summary>
    /// Working buffer rewritten every animated frame. UpdateVertexColors and the shadow clip bounds
    /// read it too.
    /// </summary>
    private Vector3[] vertices;
    private Color32[] vertexColors;
    /// <summary>
    /// Per-vertex offsets filled by ComputeCurl before the vertex loop: shift along the wave axis
    /// here, and toward the viewer in curlDepth.
    /// </summary>
    private float[] curlShift;
    private float[] curlDepth;
    /// <summary>
    /// Fixed per-vertex phases from a Random seeded with 42. Flags with the same grid size
    /// therefore get the same wrinkle pattern, offset only by time.
    /// </summary>
    private float[] vertexPhases;
    /// <summary>
    /// Static fold profile from BuildWrinkleMap. It is null whenever wrinkles are disabled at build
    /// time.
    /// </summary>
    private float[] wrinkleMap;
    private Vector2[] uvs;
    private int[] triangles;
    private MeshFilter meshFilter;
    private MeshRenderer meshRenderer;
    /// <summary>
    /// Grid actually built, after clamping columns to 4..32 and rows to 2..32. Every per-vertex
    /// array is sized (builtColumns+1)×(builtRows+1), and all loops use these values rather than
    /// the Inspector fields.
    /// </summary>
    private int builtColumns;
    private int builtRows;
    /// <summary>
    /// Snapshot of the wrinkle settings at the last build. CheckForChanges compares against these
    /// to choose between a full rebuild and a depth-only update.
    /// </summary>
    private float lastWrinkleDepth;
    private float lastWrinkleSizeX;
    private float lastWrinkleSizeY;
    private float lastWrinkleDetail;
    private bool lastEnableWrinkles;
    /// <summary>
    /// First material on the renderer that is not a flag material. OnDestroy restores it, and
    /// texture lookups fall back to it.
    /// </summary>
    [SerializeField, HideInInspector] private Material _originalMaterial;
    [SerializeField, HideInInspector] private Mesh _originalMesh;   // captured once so OnDestroy can restore it

    // === Per-instance mesh/material/shadow ===
    [SerializeField, HideInInspector] private bool _originalMeshCaptured;
    /// <summary>
    /// Either the serialized cloth material asset or a runtime material marked not to be saved.
    /// OnDestroy destroys it only in the second case.
    /// </summary>
    private Material clothMaterial;
    /// <summary>
    /// When assigned, SetupClothMaterial uses this asset directly and never creates a runtime
    /// material.
    /// </summary>
    [SerializeField, HideInInspector] private Material _clothMatAsset;
    [SerializeField, HideInInspector] private Material _shadowMatAsset;
    [SerializeField, HideInInspector] private string _matBaseName;
    /// <summary>
    /// Texture, tiling and colour of the source material, captured once so the cloth material can
    /// show the same image after the renderer's material has been replaced.
    /// </summary>
    [SerializeField, HideInInspector] private Texture _srcTexture;
    [SerializeField, HideInInspector] private bool _srcCaptured;
    /// <summary>
    /// Local-space rectangle the grid covers: origin at the lower-left corner, with width and
    /// height in mesh units.
    /// </summary>
    private Vector3 meshOrigin;
    private float meshWidth;
    private float meshHeight;
    /// <summary>
    /// Serialized copy of the first valid size, so later rebuilds keep it even though the filter
    /// then holds the generated FlagMesh.
    /// </summary>
    [SerializeField, HideInInspector] private bool _boundsCaptured;
    [SerializeField, HideInInspector] private Vector3 _capturedOrigin;
    [SerializeField, HideInInspector] private float _capturedWidth, _capturedHeight;

    /// <summary>
    /// Sign of lossyScale x and y at the last build. These flip UVs, wind direction, slope colours
    /// and shadow clip sides.
    /// </summary>
    private bool flippedX;
    private bool flippedY;
    /// <summary>
    /// Only true during play, set from Play or playOnAwake. While false, Update refreshes materials
    /// and the shadow but never moves vertices.
    /// </summary>
    private bool isPlaying;
    private bool lastEnableShadow;
    private BlendMode lastBlendMode;
    /// <summary>
    /// Both intervals are 1/30 second, so vertex colours and the shadow transform refresh at most
    /// about 30 times a second, whatever the frame rate.
    /// </summary>
    private const float ColorUpdateInterval = 0.033333335f;
    private const float ShadowUpdateInterval = 0.033333335f;
    /// <summary>
    /// Fold opacity is only written when the cloth material actually exposes that property.
    /// </summary>
    private bool hasFoldShadeProperty;
    /// <summary>
    /// Light direction and shading strengths are written once per material.
    /// ResetAppliedMaterialState clears this flag when the material changes.
    /// </summary>
    private bool staticPropertiesApplied;
    /// <summary>
    /// Glow strength goes through a per-renderer property block so a shared cloth material asset is
    /// not edited for each flag.
    /// </summary>
    private MaterialPropertyBlock propertyBlock;
    /// <summary>
    /// Last wrapped animation time. While paused it stays frozen, so glow evaluation keeps
    /// returning the same phase.
    /// </summary>
    private float currentTime;
    private float glowSeed;
    /// <summary>
    /// Static across all instances. Each new seed is compared with the one picked just before it.
    /// </summary>
    static float lastGlowSeed;
    private PinSide lastPinSide;
    /// <summary>
    /// When the shadow has been moved under a different parent by hand, that parent is remembered
    /// here and SyncShadowHierarchy stops reparenting it.
    /// </summary>
    [SerializeField, HideInInspector] private Transform _shadowUserParent;
    [SerializeField, HideInInspector] private bool _shadowParentCustom;
    private GameObject shadowObject;
    private MeshFilter shadowFilter;
    private MeshRenderer shadowRenderer;
    private Material shadowMaterial;
    /// <summary>
    /// Shadow and flag transform values recorded at the end of the last sync. Differences on the
    /// next sync are read as manual edits in the editor.
    /// </summary>
    private Transform lastShadowParent;
    private Vector3 lastShadowPosition;
    private Quaternion lastShadowRotation;
    private Vector3 lastShadowScale;
    private bool shadowTransformSynced;
    private Vector3 lastFlagScale;
    private Quaternion lastFlagRotation;
    private Vector4 smoothedShadowBounds;
    /// <summary>
    /// False until the first clip-bounds sample, which is taken as is instead of blended.
    /// </summary>
    private bool shadowBoundsInitialized;
    /// <summary>
    /// The impossible −1 sentinels make the first comparison fail, so the first update always
    /// writes to the shadow material.
    /// </summary>
    private Color appliedShadowColor = new Color(-1f, 0f, 0f, 0f);
    private float appliedShadowBlur = -1f;
    private Vector4 appliedClipRect = new Vector4(-1f, 0f, 0f, 0f);
    private float appliedClipAA = -1f;

    /// <summary>
    /// Tiling, offset and tint of the source material, applied to the cloth material together with
    /// _srcTexture.
    /// </summary>
    [HideInInspector][SerializeField] private Vector2 _srcTexScale = Vector2.one;
    [HideInInspector][SerializeField] private Vector2 _srcTexOffset = Vector2.zero;
    [HideInInspector][SerializeField] private Color _srcColor = Color.white;
    /// <summary>
    /// A −1 sentinel means no phase has been picked yet. Once set to a value in 0..2π it is
    /// serialized, so each flag keeps its own wave offset across reloads.
    /// </summary>
    [HideInInspector][SerializeField] private float _phaseOffset = -1f;
    /// <summary>
    /// A −1 makes IntervalElapsed fire on the first call.
    /// </summary>
    private float lastColorUpdateTime = -1f;
    private float lastShadowUpdateTime = -1f;
    /// <summary>
    /// Last values sent to the cloth material. −1 and null force a write on the first
    /// UpdateClothMaterial call.
    /// </summary>
    private float appliedFoldShadowOpacity = -1f;
    private float appliedColorShift = -1f;
    private BlendMode? appliedBlendMode;
    private Color appliedGlowColor = new Color(-1f, 0f, 0f, 0f);
    private float appliedGlowStrength = -1f;
    private float lastGlowUpdateTime = -1f;
    /// <summary>
    /// Cached result returned between glow logic updates.
    /// </summary>
    private float glowIntensity = 1f;
    /// <summary>
    /// Fixed base seeds keep the amplitude and frequency noise curves apart from each other.
    /// </summary>
    private float amplitudeNoiseSeed = 10f;
    private float frequencyNoiseSeed = 20f;
    /// <summary>
    /// Rotation and per-axis scale of the shadow relative to the flag, read back from manual edits.
    /// A zero quaternion is treated as identity when applied.
    /// </summary>
    [HideInInspector][SerializeField] private Quaternion _shadowUserRot = Quaternion.identity;
    [HideInInspector][SerializeField] private Vector3 _shadowUserScale = Vector3.one;

    /// <summary>
    /// Animation time is wrapped into 0..TimeWrapPeriod seconds, so the float sine arguments stay
    /// small and keep their precision.
    /// </summary>
    private const float TimeWrapPeriod = 1608.4955f;
    /// <summary>
    /// The table size is a power of two, so masking with 4095 wraps any index. The scale equals
    /// 4096/(2π), which converts radians into table steps over one full turn.
    /// </summary>
    private const int SineTableSize = 4096;
    private const int SineTableMask = 4095;
    private const float SineTableScale = 651.8986f;
    /// <summary>
    /// Skips index validation and bounds recalculation on every per-frame upload. BuildMesh
    /// enlarges the bounds once instead.
    /// </summary>
    private const UnityEngine.Rendering.MeshUpdateFlags FastUpdateFlags = UnityEngine.Rendering.MeshUpdateFlags.DontValidateIndices | UnityEngine.Rendering.MeshUpdateFlags.DontRecalculateBounds;
    /// <summary>
    /// Built once by EnsureSineTable and shared by every instance. FastSin and FastCos would throw
    /// if it were still null.
    /// </summary>
    static float[] sineTable;

    /// <summary>
    /// Cached shader property IDs avoid string lookups on every material write.
    /// </summary>
    private static readonly int MainTexId = Shader.PropertyToID("_MainTex");
    private static readonly int ColorId = Shader.PropertyToID("_Color");
    private static readonly int LightDirId = Shader.PropertyToID("_LightDir");
    private static readonly int ShadowStrengthId = Shader.PropertyToID("_ShadowStrength");
    private static readonly int HighlightStrId = Shader.PropertyToID("_HighlightStr");
    private static readonly int FoldShadeId = Shader.PropertyToID("_FoldShade");
    private static readonly int ShadowColorId = Shader.PropertyToID("_ShadowColor");
    private static readonly int BlurSizeId = Shader.PropertyToID("_BlurSize");
    private static readonly int ClipRectId = Shader.PropertyToID("_ClipRect");
    private static readonly int ClipAAId = Shader.PropertyToID("_ClipAA");
    private static readonly int SrcBlendId = Shader.PropertyToID("_SrcBlend");
    private static readonly int DstBlendId = Shader.PropertyToID("_DstBlend");
    private static readonly int ColorShiftId = Shader.PropertyToID("_ColorShift");
    private static readonly int GlowColorId = Shader.PropertyToID("_GlowColor");
    private static readonly int GlowStrengthId = Shader.PropertyToID("_GlowStrength");
    /// <summary>
    /// Relative rates of the three cosines summed in SmoothNoise.
    /// </summary>
    private static readonly float NoiseRate1 = 1f;
    private static readonly float NoiseRate2 = 1.4142135f;
    private static readonly float NoiseRate3 = 1.6180339f;

    /// <summary>
    /// A depth-only change moves rest z without changing the fold shape, so ApplyWrinkleDepth is
    /// enough and the grid need not be rebuilt.
    /// </summary>
    private bool WrinkleDepthChanged()
    {
        return !Mathf.Approximately(wrinkleDepth, lastWrinkleDepth);
    }

    /// <summary>
    /// Any of these changes the fold map itself, which is only made in BuildMesh, so
    /// CheckForChanges rebuilds the whole mesh.
    /// </summary>
    private bool WrinkleShapeChanged()
    {
        return enableWrinkles != lastEnableWrinkles || !Mathf.Approximately(wrinkleSizeX, lastWrinkleSizeX) || !Mathf.Approximately(wrinkleSizeY, lastWrinkleSizeY) || !Mathf.Approximately(wrinkleDetail, lastWrinkleDetail);
    }

    /// <summary>
    /// C# % keeps the sign of the dividend, so a negative time gives a negative remainder. That
    /// remainder is shifted up by one period, so the result is always in 0..period.
    /// </summary>
    private static float WrapTime(double time)
    {
        double wrapped = time % TimeWrapPeriod;
        if (wrapped < 0.0)
        {
            wrapped += TimeWrapPeriod;
        }
        return (float)wrapped;
    }

    public void ResetMotionToCalm()
    {
        // Restores the default motion settings with no wind and no wrinkles.
        amplitude = 0.20f; frequency = 0.30f; speed = 0.30f;
        // Depth curl, pin side, wave axis, blend mode and the glow and shadow settings are left
        // untouched. If wrinkles were on, the next CheckForChanges sees enableWrinkles change and
        // rebuilds the mesh flat.
        liveliness = 0.35f;
        pinStiffness = 1f;
        windAngle = 0f; windStrength = 0f; windGust = 0.10f;
        edgeFlutter = 0.4f;
        enableWrinkles = false; wrinkleDepth = 0f;
        wrinkleSizeX = 0f; wrinkleSizeY = 0f; wrinkleDetail = 0f;
        wrinkleJitter = 0f; wrinkleSpeed = 0f;
        foldShadowOpacity = 0.4f;
        clothColorShift = 0.35f;
    }

    // Displaces every vertex from its rest position: a three-tier travelling wave
    // along the wave axis, liveliness creases, free-edge flutter, wind sag, depth
    // curl and per-vertex wrinkle jitter.
    private void AnimateVertices(float time)
    {
        // Does nothing until BuildMesh has made the mesh and its arrays.
        if (flagMesh == null || vertices == null || restVertices == null || vertexPhases == null)
        {
            return;
        }
        int cols = builtColumns + 1;
        int rowCount = builtRows + 1;
        // Guards against arrays that no longer match the built grid size, so the indexed loop
        // below cannot run past an array end.
        if (vertices.Length != cols * rowCount)
        {
            return;
        }
        // All time-dependent values (gusts, noise, curl strength) are computed once per frame, not
        // once per vertex.
        WaveParams wave = ComputeWaveParams(time);
        bool wrinklesActive = enableWrinkles && wave.JitterAmount > 0.0001f;
        bool curlActive = wave.CurlAmount > 0.0001f;
        // Curl is computed first into curlShift and curlDepth, because each vertex's offset
        // depends on every segment between it and the pinned edge. The loop below only adds those
        // stored offsets.
        if (curlActive)
        {
            ComputeCurl(time, in wave);
        }

        // Local aliases for the vertex loop
        Vector2 wind = wave.WindVector;
        float waveAmp = wave.WaveAmplitude;
        float flagSize = wave.WaveLength;
        float flowSpeed = wave.FlowSpeed;
        float jitter = wave.JitterAmount;
        float wrinkleTimeScale = wave.WrinkleSpeedScaled;
        Vector3[] outVerts = vertices;
        Vector3[] restPos = restVertices;
        float[] phases = vertexPhases;
        float stiffness = pinStiffness;
        bool horizontal = waveAxis == WaveAxis.Horizontal;
        // Converts grid indices to 0..1 positions. For example, column 4 of 16 gives widthPosN
        // 0.25.
        float invCols = 1f / builtColumns;
        float invRows = 1f / builtRows;

        float omega = wave.WaveOmega;
        // Subtracting this from the phase moves the wave crests toward larger positions along the
        // axis as time grows.
        float phaseShift = time * flowSpeed;
        float wrinkleFreq = 18.849556f;
        bool flutterActive = wave.FlutterAmount > 1e-06f;
        float flutter = wave.FlutterAmount;
        // Flutter runs at 3.5 times the main spatial frequency and advances 2.5 times faster plus
        // 6 radians per second, so the free edge snaps faster than the body.
        float flutterFreq = omega * 3.5f;
        float flutterPhase = time * (flowSpeed * 2.5f + 6f);
        float livelinessAmt = liveliness;
        // Two crease waves with unequal spatial frequencies and speeds, so their sum does not
        // repeat quickly.
        float liveFreqA = omega * 0.8f + 1.2f;
        float liveFreqB = omega * 1.4f + 1.9f;
        float liveSpeedA = flowSpeed * 0.5f + 0.35f;
        float liveSpeedB = flowSpeed * 0.7f + 0.5f;
        float livelinessStrength = wave.LivelinessAmount;
        for (int row = 0; row < rowCount; row++)
        {
            for (int col = 0; col < cols; col++)
            {
                int index = row * cols + col;
                float widthPosN = col * invCols;
                float heightPosN = row * invRows;

                // 0 at the pinned edge, 1 at the free edge
                float freeFactor = GetFreeEdgeFactor(widthPosN, heightPosN);
                // For example, with stiffness 1 and freeFactor 0.5: Lerp gives 0.5, and cubing
                // gives 0.125. With stiffness 0, Lerp gives 1 everywhere and the whole flag moves
                // freely.
                float pinBlend = Mathf.Lerp(1f - stiffness, 1f, freeFactor);
                pinBlend = pinBlend * pinBlend * pinBlend;

                // The wave front follows a drifting noise field instead of one straight line.
                float along = horizontal ? widthPosN : heightPosN;
                // The offsets add up to at most ±0.85 radians, which bends the otherwise straight
                // wave front.
                float phaseNoise = LatticeNoise(along, heightPosN, time, 13.7f) * 0.5f
                                 + LatticeNoise(along, heightPosN, time * 1.3f, 29.1f) * 0.35f;
                // Varies the local wave amplitude between 0.7× and 1.3×.
                float ampNoise = 1f + LatticeNoise(along, heightPosN, time * 0.8f, 47.3f) * 0.3f;
                float wavePhase = along * omega - phaseShift + _phaseOffset + phaseNoise;

                float sinFirst = FastSin(wavePhase);
                float sinSecond = FastSin(wavePhase * 2.17f + 0.7f) * 0.35f;
                float sinThird = FastSin(wavePhase * 3.31f + 1.4f) * 0.2f;
                // The three layer weights sum to 1 + 0.35 + 0.2 = 1.55, and 0.64516 is 1/1.55. The
                // combined sine therefore stays within ±1 before the amplitude, noise and pin
                // factors are applied.
                float bend = (sinFirst + sinSecond + sinThird) * 0.64516133f * waveAmp * ampNoise * pinBlend;
                float depth = 0f;

                // Liveliness: secondary creases travelling from the pin toward the free edge.
                if (livelinessAmt > 0.0001f)
                {
                    float across = horizontal ? heightPosN : widthPosN;
                    float creaseA = FastSin(along * liveFreqA + across * 1.6f - time * liveSpeedA + _phaseOffset);
                    float creaseModA = 0.6f + 0.4f * LatticeNoise(along * 1.1f, across, time * 0.3f, 5.1f);
                    float creaseB = FastSin(along * liveFreqB + across * 1.1f - time * liveSpeedB + _phaseOffset * 1.3f) * 0.45f;
                    float creaseModB = 0.6f + 0.4f * LatticeNoise(along * 1.9f, across, time * 0.45f, 17.3f);
                    // The sum lies within about ±1.45. Multiplying by (1 + 0.25·crease) makes it
                    // lopsided: 1.45 becomes about 1.98, while −1.45 becomes about −0.92.
                    float crease = creaseA * creaseModA + creaseB * creaseModB;
                    crease *= 1f + 0.25f * crease;
                    // The crease mainly pushes vertices in z toward the viewer. Only 35% of it is
                    // added to the in-plane bend.
                    depth = crease * livelinessStrength * pinBlend;
                    bend += crease * livelinessStrength * pinBlend * 0.35f;
                }

                // Edge flutter: fast ripple confined to the free edge.
                if (flutterActive)
                {
                    // freeFactor⁴ keeps flutter near the free edge. At freeFactor 0.5 the weight
                    // is only 0.0625, and at 1 it is 1.
                    float edgeWeight = freeFactor * freeFactor;
                    edgeWeight *= edgeWeight;
                    float flutterWave = FastSin(along * flutterFreq + flutterPhase + heightPosN * 9.3f + _phaseOffset);
                    bend += flutterWave * flutter * edgeWeight;
                }

                // Along the wave axis, wind scales linearly with freeFactor, so the cloth keeps
                // sliding out to the edge. Across the axis it uses the cubic pinBlend, so the
                // pinned side barely sags.
                Vector2 windOffset;
                if (horizontal)
                {
                    windOffset = new Vector2(wind.x * freeFactor, wind.y * pinBlend);
                }
                else
                {
                    windOffset = new Vector2(wind.x * pinBlend, wind.y * freeFactor);
                }

                // Always starts from the rest pose, so the result depends only on the current time
                // and settings.
                Vector3 outPos = restPos[index];
                if (horizontal)
                {
                    outPos.x += windOffset.x;
                    outPos.y += windOffset.y + bend;
                }
                else
                {
                    outPos.x += windOffset.x + bend;
                    outPos.y += windOffset.y;
                }
                outPos.z += depth;

                // Curl offsets are already in mesh units from ComputeCurl, and they are added on
                // top of wave and wind.
                if (curlActive)
                {
                    if (horizontal)
                    {
                        outPos.x += curlShift[index];
                    }
                    else
                    {
                        outPos.y += curlShift[index];
                    }

                    outPos.z += curlDepth[index];
                }

                // ── Wrinkles ──
                if (wrinklesActive)
                {
                    // Each vertex uses its own random phase, so the jitter looks like crumpling
                    // rather than one coherent wave. The z jitter is half as strong as x and y.
                    float wrinkleTime = time * wrinkleTimeScale;
                    float seed = phases[index];
                    float wrinkleX = FastSin(widthPosN * wrinkleFreq + wrinkleTime * 0.4f + seed);
                    float wrinkleY = FastSin(heightPosN * wrinkleFreq * 0.7f + wrinkleTime * 0.35f + seed + 2.1f);
                    float wrinkleZ = FastSin((widthPosN + heightPosN) * wrinkleFreq * 0.8f + wrinkleTime * 0.5f + seed + 3.8f);
                    float wrinkleAmt = jitter * flagSize * pinBlend * 0.5714286f;
                    outPos.x += wrinkleX * wrinkleAmt;
                    outPos.y += wrinkleY * wrinkleAmt;
                    outPos.z += wrinkleZ * wrinkleAmt * 0.5f;
                }

                outVerts[index] = outPos;
            }
        }

        // Only positions are uploaded here. Colours are uploaded separately and at a lower rate by
        // UpdateVertexColors.
        flagMesh.SetVertices(vertices, 0, vertices.Length, FastUpdateFlags);
    }

    private float EvaluateGlowIntensity(float time)
    {
        // Between logic ticks the previous intensity is reused, so the pulse steps at the chosen
        // interval rather than every frame.
        if (logicUpdateInterval > 0.0001f && !IntervalElapsed(time, ref lastGlowUpdateTime, logicUpdateInterval))
        {
            return glowIntensity;
        }
        float speedCoeff = speedCoefficient;
        // The seed is scaled by the same speed factor, so each flag's phase offset stays
        // proportional to its rate.
        float startPhase = glowSeed * speedCoeff + timeOffsetAtStart;
        float intensity = baselineIntensity;
        float flicker = 0f;
        if (preset == GlowPreset.Candle)
        {
            // Each layer maps a sine from −1..1 into 0..1 and then weights it. The weights add up
            // to about one, so the Candle flicker sum stays close to 0..1 before
            // intensityCoefficient.
            flicker += 0.15f * (FastSin(startPhase + time * 25f * speedCoeff) + 1f) * 0.5f;
            flicker += 0.25f * (FastSin(startPhase + time * 10f * speedCoeff) + 1f) * 0.5f;
            flicker += 0.2f * (FastSin(startPhase + time * 5f * speedCoeff) + 1f) * 0.5f;
            flicker += 0.3f * (FastSin(startPhase + time * 1.5f * speedCoeff) + 1f) * 0.5f;
            flicker += 0.05f * (FastCos(startPhase + time * 1f * speedCoeff) + 1f) * 0.5f;
            flicker += 0.05f * (FastCos(startPhase + time * 1f * speedCoeff) + 1f) * 0.5f;
        }
        else
        {
            flicker += (FastSin(startPhase + time * speedCoeff) + 1f) * 0.5f;
        }
        // With the defaults, a flicker sum of 0.5 adds 0.5 × 0.2 = 0.1, giving 0.9 intensity.
        flicker *= intensityCoefficient;
        intensity += flicker;
        // Snapping to 0 or 1 happens before the clamp, so the floor and ceiling thresholds can cut
        // the pulse into on/off steps.
        if (intensity < floorAtValueLessOrEqual)
        {
            intensity = 0f;
        }
        else if (intensity > ceilAtValueHeigherOrEqual)
        {
            intensity = 1f;
        }
        glowIntensity = Mathf.Clamp01(intensity);
        return glowIntensity;
    }

    // Builds the static fold profile (roughly -1..1 per vertex) from the wrinkle
    // size and detail sliders. An axis whose size slider is 0 contributes nothing.
    private float[] BuildWrinkleMap(int cols, int rowCount)
    {
        // The map is built once per mesh build and is then scaled by depth in BuildMesh and
        // ApplyWrinkleDepth. Each value is a normalised mix of cosines, roughly in −1..1.
        float[] map = new float[cols * rowCount];
        // Size 0 gives 12 folds across the flag and size 1 gives 2. Values at or below 0.001
        // switch the axis off completely through useX and useY.
        float foldFreqX = Mathf.Lerp(12f, 2f, wrinkleSizeX);
        float foldFreqY = Mathf.Lerp(12f, 2f, wrinkleSizeY);
        float useX = (wrinkleSizeX > 0.001f) ? 1f : 0f;
        float useY = (wrinkleSizeY > 0.001f) ? 1f : 0f;
        float detail = wrinkleDetail;
        // cols here counts vertices, so cols − 1 equals builtColumns and u runs from exactly 0 to
        // 1. Max guards against dividing by zero for a single column.
        float stepU = 1f / Mathf.Max(1, cols - 1);
        float stepV = 1f / Mathf.Max(1, rowCount - 1);
        for (int row = 0; row < rowCount; row++)
        {
            for (int col = 0; col < cols; col++)
            {
                float u = col * stepU;
                float v = row * stepV;
                // A small low-frequency warp, at most about ±0.04 in u and v, so the fold lines
                // are not perfectly straight.
                float warpU = (Mathf.Cos(v * 3.7f + u * 2.1f + 0.5f) + Mathf.Cos(v * 2.3f + 1.8f) * 0.6f) * 0.025f;
                float warpV = (Mathf.Cos(u * 3.1f + v * 1.7f + 2.1f) + Mathf.Cos(u * 2.5f + 0.9f) * 0.6f) * 0.025f;
                float wu = u + warpU;
                float wv = v + warpV;
                float foldX1 = Mathf.Cos(wu * foldFreqX * Mathf.PI * 2f + 0.37f);
                float foldX2 = Mathf.Cos(wu * foldFreqX * 1.7f * Mathf.PI * 2f + 1.94f) * detail;
                float foldX3 = Mathf.Cos(wu * foldFreqX * 2.9f * Mathf.PI * 2f + 3.11f) * detail * 0.5f;
                // Divides by the sum of the layer weights. For example, detail 1 gives 1 + 1 + 0.5
                // = 2.5, so the peak stays near ±1 at any detail level.
                float foldX = (foldX1 + foldX2 + foldX3) / (1f + detail + detail * 0.5f) * useX;
                float foldY1 = Mathf.Cos(wv * foldFreqY * Mathf.PI * 2f + 0.71f);
                float foldY2 = Mathf.Cos(wv * foldFreqY * 1.7f * Mathf.PI * 2f + 2.45f) * detail;
                float foldY = (foldY1 + foldY2) / (1f + detail) * useY;
                float axisCount = useX + useY;
                // With both axes on, the two profiles are averaged rather than added. With both
                // off, the map is all zeros.
                map[row * cols + col] = axisCount > 0.001f ? (foldX + foldY) / axisCount : 0f;
            }
        }

        return map;
    }

    private void EnsureShadowObject()
    {
        // Runs every Update. It keeps the shadow's editor name in step with the flag and creates
        // or reactivates the shadow when it is enabled under Alpha blending.
        MaintainShadowObjectName();
        if (!enableShadow || blendMode != BlendMode.Alpha)
        {
            return;
        }
        // A previously adopted shadow object that carries a CanvasRenderer is destroyed, and the
        // fields are cleared so RefreshShadow builds a new mesh-based one.
        if (shadowObject != null && shadowObject.GetComponent<CanvasRenderer>() != null)
        {
            SafeDestroy(shadowObject);
            shadowObject = null;
            shadowFilter = null;
            shadowRenderer = null;
        }
        if (shadowObject == null)
        {
            RefreshShadow();
        }
        else if (!shadowObject.activeSelf)
        {
            shadowObject.SetActive(true);
        }
    }

    private void StoreWrinkleSettings()
    {
        // Records the settings the current mesh was built with. It must follow every BuildMesh, or
        // CheckForChanges would see a change on the next frame and rebuild again.
        lastEnableWrinkles = enableWrinkles;
        lastWrinkleDepth = wrinkleDepth;
        lastWrinkleSizeX = wrinkleSizeX;
        lastWrinkleSizeY = wrinkleSizeY;
        lastWrinkleDetail = wrinkleDetail;
    }

    public void Rebuild()
    {
        // The order matters. Components must be cached before bounds are read from the filter,
        // bounds are needed before the grid is built, and the shadow is refreshed last because it
        // shares the new mesh.
        CacheComponents();
        lastPinSide = pinSide;
        CaptureBounds();
        BuildMesh();
        StoreWrinkleSettings();
        SetupClothMaterial();
        RefreshShadow();
    }

    public void RebuildAll()
    {
        // Runs exactly the same sequence as Rebuild.
        CacheComponents();
        lastPinSide = pinSide;
        CaptureBounds();
        BuildMesh();
        StoreWrinkleSettings();
        SetupClothMaterial();
        RefreshShadow();
    }

    private static float SoftClamp(float value)
    {
        // Values up to 0.7 pass through unchanged, and larger magnitudes are compressed toward 1
        // without reaching it. For example, 1.0 has an excess of 0.3 and becomes 0.7 + 0.3 × 0.3 /
        // 0.6 = 0.85. The sign is kept.
        float magnitude = System.Math.Abs(value);
        if (magnitude > 0.7f)
        {
            float excess = magnitude - 0.7f;
            magnitude = 0.7f + 0.3f * excess / (0.3f + excess);
        }
        return (value < 0f) ? (0f - magnitude) : magnitude;
    }

    private bool IsFlagMaterial(Material material)
    {
        // Matches the stored cloth or shadow materials by reference, or any material whose shader
        // is one of the two flag shaders found by name. Such materials are never captured as the
        // source material.
        if (material == null)
        {
            return false;
        }
        if (material == _clothMatAsset || material == _shadowMatAsset || material == clothMaterial || material == shadowMaterial)
        {
            return true;
        }
        if (material.shader == null)
        {
            return false;
        }
        return material.shader.name == "ZendeZa/FlagCloth" || material.shader.name == "ZendeZa/FlagShadow";
    }

    private void CacheComponents()
    {
        // The sine table is created here, before anything that could call FastSin.
        EnsureSineTable();
        if (meshFilter == null)
        {
            meshFilter = GetComponent<MeshFilter>();
        }
        if (meshRenderer == null)
        {
            meshRenderer = GetComponent<MeshRenderer>();
        }
        // Picks a random wave phase only if none has been stored yet.
        if (_phaseOffset < 0f)
        {
            _phaseOffset = Random.Range(0f, 6.2831855f);
        }
        // The renderer's current material is classified three ways. The stored cloth asset and
        // other flag materials are adopted as clothMaterial. Anything else is kept as the original
        // and captured as the texture source.
        if (meshRenderer != null && meshRenderer.sharedMaterial != null)
        {
            Material current = meshRenderer.sharedMaterial;
            if (_clothMatAsset != null && current == _clothMatAsset)
            {
                if (clothMaterial == null)
                {
                    clothMaterial = _clothMatAsset;
                    hasFoldShadeProperty = clothMaterial.HasProperty(FoldShadeId);
                }
            }
            else if (IsFlagMaterial(current))
            {
                if (clothMaterial == null)
                {
                    clothMaterial = current;
                    hasFoldShadeProperty = clothMaterial.HasProperty(FoldShadeId);
                }
            }
            else
            {
                if (_originalMaterial == null)
                {
                    _originalMaterial = current;
                }
                CaptureSourceMaterial(current);
            }
        }

        // Re-adopt an existing shadow copy (e.g. after a script reload) instead of creating a second one.
        if (shadowObject == null && enableShadow && blendMode == BlendMode.Alpha)
        {
            string shadowName = GetShadowObjectName();
            Transform found = null;
            Transform shadowParent = GetShadowParent();
            if (shadowParent != null)
            {
                found = shadowParent.Find(shadowName);
            }
            if (found == null && transform.parent != null)
            {
                found = transform.parent.Find(shadowName);
            }
            if (found == null)
            {
                GameObject foundObject = GameObject.Find(shadowName);
                if (foundObject != null)
                {
                    found = foundObject.transform;
                }
            }
            // A match that belongs to another flag is ignored, so duplicated flags do not share
            // one shadow.
            if (found != null && IsShadowOwnedByOther(found.gameObject))
            {
                found = null;
            }
            if (found != null)
            {
                shadowObject = found.gameObject;
                shadowFilter = shadowObject.GetComponent<MeshFilter>();
                shadowRenderer = shadowObject.GetComponent<MeshRenderer>();
                if (shadowRenderer != null)
                {
                    shadowMaterial = shadowRenderer.sharedMaterial;
                }
            }
        }

        // If the renderer still shows a non-cloth material but a source texture or cloth asset
        // exists, the cloth material is set up right away.
        if (meshRenderer != null)
        {
            bool hasClothMaterial = clothMaterial != null;
            bool rendererHasCloth = meshRenderer.sharedMaterial != null && meshRenderer.sharedMaterial.shader != null && meshRenderer.sharedMaterial.shader.name == "ZendeZa/FlagCloth";
            if (!hasClothMaterial && !rendererHasCloth)
            {
                if (_srcCaptured || _clothMatAsset != null)
                {
                    SetupClothMaterial();
                }
            }
        }
    }

    private void CreateShadowObject()
    {
        // The name must match GetShadowObjectName, because CacheComponents finds existing shadows
        // by that name.
        shadowObject = new GameObject(GetShadowObjectName());
        // The shadow is never saved with the scene or the build. It is recreated at runtime from
        // the serialized settings.
        shadowObject.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
        shadowObject.transform.SetParent(GetShadowParent(), false);
        lastShadowParent = shadowObject.transform.parent;
        shadowObject.transform.position = transform.position;
        shadowObject.transform.rotation = transform.rotation;
        shadowTransformSynced = false;
        // If the shadow shader is missing, the code logs an error and falls back to a built-in
        // sprite shader, so a shadow object still exists.
        Shader shader = Shader.Find("ZendeZa/FlagShadow");
        if (shader == null)
        {
            Debug.LogError("[FlagAnimator] Shader 'ZendeZa/FlagShadow' NOT FOUND. Check that FlagShadow.shader is imported in the project.");
            shader = Shader.Find("Sprites/Default");
        }
        if (_shadowMatAsset != null)
        {
            shadowMaterial = _shadowMatAsset;
        }
        else
        {
            shadowMaterial = new Material(shader);
            shadowMaterial.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
        }
        // Clears the applied-value caches so UpdateShadowMaterial writes every property to the new
        // material.
        appliedShadowColor = new Color(-1f, 0f, 0f, 0f);
        appliedShadowBlur = -1f;
        appliedClipRect = new Vector4(-1f, 0f, 0f, 0f);
        appliedClipAA = -1f;
        // The shadow uses the source texture only if its material has none yet, so a preassigned
        // shadow asset keeps its own texture.
        Material source = (_originalMaterial != null) ? _originalMaterial : meshRenderer.sharedMaterial;
        if (source != null && source.mainTexture != null && shadowMaterial.mainTexture == null)
        {
            shadowMaterial.mainTexture = source.mainTexture;
            shadowMaterial.mainTextureScale = source.mainTextureScale;
            shadowMaterial.mainTextureOffset = source.mainTextureOffset;
        }
        shadowFilter = shadowObject.AddComponent<MeshFilter>();
        shadowRenderer = shadowObject.AddComponent<MeshRenderer>();
        // Sharing the flag's mesh object means the shadow deforms with the flag without doing its
        // own vertex work.
        shadowFilter.sharedMesh = flagMesh;
        shadowRenderer.sharedMaterial = shadowMaterial;
        shadowRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        shadowRenderer.receiveShadows = false;
        SyncShadowSorting();
        shadowObject.layer = gameObject.layer;
    }

    private void CaptureBounds()
    {
        // Once a valid size has been captured it is reused, so rebuilding does not read the
        // generated mesh's enlarged bounds.
        if (_boundsCaptured)
        {
            meshOrigin = _capturedOrigin;
            meshWidth = _capturedWidth;
            meshHeight = _capturedHeight;
            return;
        }

        Mesh sourceMesh = (meshFilter != null) ? meshFilter.sharedMesh : null;
        if (sourceMesh != null)
        {
            // The generated mesh is skipped, because its bounds include the margin added in
            // BuildMesh.
            if (sourceMesh == flagMesh || sourceMesh.name == "FlagMesh")
            {
                sourceMesh = null;
            }
        }
        if (sourceMesh != null)
        {
            Bounds bounds = sourceMesh.bounds;
            meshOrigin = bounds.min;
            meshWidth = bounds.size.x;
            meshHeight = bounds.size.y;
            if (meshWidth <= 0.001f || meshHeight <= 0.001f)
            {
                CaptureBoundsFromTexture();
            }
        }
        else
        {
            CaptureBoundsFromTexture();
        }
        // Only a size above 0.001 on both axes is stored. A degenerate result is retried on the
        // next call.
        if (meshWidth > 0.001f && meshHeight > 0.001f)
        {
            _boundsCaptured = true;
            _capturedOrigin = meshOrigin;
            _capturedWidth = meshWidth;
            _capturedHeight = meshHeight;
        }
    }

    private void CaptureBoundsFromTexture()
    {
        // Searches the original material, then the cloth material, then whatever the renderer
        // currently uses.
        Texture texture = null;
        if (_originalMaterial != null)
        {
            texture = _originalMaterial.mainTexture;
        }
        if (texture == null && clothMaterial != null)
        {
            texture = clothMaterial.mainTexture;
        }
        if (texture == null && meshRenderer != null && meshRenderer.sharedMaterial != null)
        {
            texture = meshRenderer.sharedMaterial.mainTexture;
        }
        if (texture != null && texture.width > 0 && texture.height > 0)
        {
            // Texture pixels become local units one to one. For example, a 512×256 texture gives a
            // 512×256 grid with its origin at zero.
            meshWidth = texture.width / 1f;
            meshHeight = texture.height / 1f;
        }
        else if (!(meshWidth > 0.001f) || !(meshHeight > 0.001f))
        {
            meshWidth = 2f;
            meshHeight = 1f;
        }
        meshOrigin = Vector3.zero;
    }

    /// <summary>
    /// These fixed mappings turn the 0..1 Inspector sliders into working ranges. Changing one
    /// rescales every flag that uses that slider.
    /// </summary>
    private float MapAmplitude(float value) { return value * 0.3f; }
    private float MapFrequency(float value) { return Mathf.Lerp(0.25f, 6f, value); }
    private float MapSpeed(float value) { return value * 5f; }
    private float MapWindGust(float value) { return value * 2.0f; }
    private float MapWrinkleJitter(float value) { return value * 0.3f; }
    private float MapWrinkleSpeed(float value) { return value * 8.0f; }
    private float MapWrinkleDepth(float value) { return value * 0.6f; }
    private float MapShadowOffset(float value) { return value * 0.5f; }
    private float MapShadowBlur(float value) { return value * 0.15f; }

    /// <summary>
    /// The shadow takes the flag's sorting layer and the flag's order plus the relative offset. The
    /// fallback branch only runs when the flag renderer is missing.
    /// </summary>
    private void SyncShadowSorting()
    {
        if (shadowRenderer == null)
        {
            return;
        }
        if (meshRenderer != null)
        {
            shadowRenderer.sortingLayerID = meshRenderer.sortingLayerID;
            shadowRenderer.sortingOrder = meshRenderer.sortingOrder + shadowSortingOrder;
            return;
        }
        shadowRenderer.sortingOrder = shadowSortingOrder;
    }

    /// <summary>
    /// The table is filled in double precision over one full turn, so entry i holds sin(i·2π/4096).
    /// </summary>
    private static void EnsureSineTable()
    {
        if (sineTable != null)
        {
            return;
        }
        sineTable = new float[SineTableSize];
        for (int i = 0; i < SineTableSize; i++)
        {
            sineTable[i] = (float)System.Math.Sin(i * 6.283185307179586 / SineTableSize);
        }
    }

    /// <summary>
    /// The cast to int truncates, and the mask wraps every index, including negative ones, into
    /// 0..4095 through two's complement. For example, π/2 × 651.9 ≈ 1024 gives sin = 1.
    /// </summary>
    private static float FastSin(float angle)
    {
        return sineTable[(int)(angle * SineTableScale) & SineTableMask];
    }

    /// <summary>
    /// Adding 1024 entries, a quarter of the table, shifts sine by a quarter turn, which gives
    /// cosine.
    /// </summary>
    private static float FastCos(float angle)
    {
        return sineTable[(int)(angle * SineTableScale + 1024f) & SineTableMask];
    }

    /// <summary>
    /// Without a custom parent, the shadow lives next to the flag under the flag's own parent.
    /// </summary>
    private Transform GetShadowParent()
    {
        if (!_shadowParentCustom)
        {
            return transform.parent;
        }
        return _shadowUserParent;
    }

    /// <summary>
    /// NaN becomes 1. Magnitudes are held to 0.01..10 with the sign kept, so 0 becomes 0.01 and −25
    /// becomes −10.
    /// </summary>
    private static float SanitizeScale(float value)
    {
        if (float.IsNaN(value))
        {
            return 1f;
        }
        float magnitude = Mathf.Clamp(Mathf.Abs(value), 0.01f, 10f);
        return (value < 0f) ? -magnitude : magnitude;
    }

    private void Update()
    {
        // Inspector and transform changes are applied first, so this frame already animates the
        // rebuilt mesh.
        CheckForChanges();
        EnsureShadowObject();

        // Nothing to animate while neither the flag nor its shadow is on screen.
        if (!IsAnyRendererVisible())
        {
            return;
        }

        if (!isPlaying)
        {
            // Paused: no mesh animation, but material and shadow settings still follow the Inspector.
            if (clothMaterial != null)
            {
                UpdateClothMaterial();
            }
            if (enableShadow && shadowObject != null)
            {
                UpdateShadowTransform();
            }
            return;
        }

        // Uses the double-precision time and wraps it, so long sessions do not lose float
        // precision.
        float time = WrapTime(Time.timeAsDouble);
        currentTime = time;
        AnimateVertices(time);
        // Colour slopes are recomputed at most about 30 times a second, while vertex positions
        // update every frame.
        if (IntervalElapsed(time, ref lastColorUpdateTime, ColorUpdateInterval))
        {
            UpdateVertexColors();
        }
        if (clothMaterial != null)
        {
            UpdateClothMaterial();
        }
        if (enableShadow && shadowObject != null && IntervalElapsed(time, ref lastShadowUpdateTime, ShadowUpdateInterval))
        {
            UpdateShadowTransform();
        }
    }

    /// <summary>
    /// Stop and the Resume variants snap the mesh back to the rest pose. Pause and Play keep the
    /// current deformation.
    /// </summary>
    public void Stop() { isPlaying = false; ResetToRestPose(); }
    public void ResumeSimulation() { isPlaying = true; ResetToRestPose(); }
    public void ResumeSimulationNow() { isPlaying = true; ResetToRestPose(); }
    public void Pause() { isPlaying = false; }
    public void Play() { isPlaying = true; }

    private void Awake()
    {
        // Set-up runs in the same order as Rebuild, plus the glow seed and the last-value
        // snapshots that CheckForChanges compares against.
        CacheComponents();
        CaptureBounds();
        if (_phaseOffset < 0f)
        {
            _phaseOffset = Random.Range(0f, 6.2831855f);
        }
        lastPinSide = pinSide;
        PickGlowSeed();
        BuildMesh();
        StoreWrinkleSettings();
        SetupClothMaterial();
        RefreshShadow();
        lastEnableShadow = enableShadow;
        lastBlendMode = blendMode;
        // Older scenes stored the glow opacity in glowAlpha; move it into glowColor.a.
        if (glowAlpha < 0.999f && glowColor.a > 0.999f) { glowColor.a = glowAlpha; glowAlpha = 1f; }
        // Only starts in play mode. In the editor isPlaying stays false, so the flag shows its
        // rest pose.
        if (playOnAwake && Application.isPlaying)
        {
            Play();
        }
    }

    private bool IsShadowOwnedByOther(GameObject candidate)
    {
        // Scans every FlagAnimator the engine has loaded, so the cost grows with the number of
        // flags. It is only called while adopting or renaming a shadow.
        if (candidate == null)
        {
            return false;
        }
        foreach (FlagAnimator other in Resources.FindObjectsOfTypeAll<FlagAnimator>())
        {
            if (other != this && other != null && other.shadowObject == candidate)
            {
                return true;
            }
        }
        return false;
    }

    private static bool IntervalElapsed(float now, ref float lastTime, float interval)
    {
        // Fires on the first call, when time goes backwards (for example after WrapTime wraps), or
        // once the interval has passed. Each fire stores the current time.
        if (lastTime < 0f || now < lastTime || now - lastTime >= interval)
        {
            lastTime = now;
            return true;
        }
        return false;
    }

    private void RefreshShadow()
    {
        // A shadow exists only with shadows enabled and Alpha blending. Otherwise any existing
        // shadow is destroyed.
        if (!enableShadow || blendMode != BlendMode.Alpha)
        {
            if (shadowObject != null)
            {
                SafeDestroy(shadowObject);
                shadowObject = null;
                shadowFilter = null;
                shadowRenderer = null;
            }
            return;
        }
        if (shadowObject == null)
        {
            CreateShadowObject();
        }
        // After creation or reuse, the shadow is placed, parented and given its material values in
        // one pass.
        shadowObject.SetActive(true);
        SyncShadowHierarchy();
        UpdateShadowMaterial();
        UpdateShadowTransform();
    }

    private void ApplyWrinkleDepth()
    {
        // Recomputes only rest z from the existing fold map. Without a map, z drops back to the
        // origin plane.
        if (restVertices == null || flagMesh == null)
        {
            return;
        }
        int cols = builtColumns + 1;
        int rowCount = builtRows + 1;
        float depthScale = MapWrinkleDepth(wrinkleDepth) * meshHeight;
        float baseZ = meshOrigin.z;
        for (int row = 0; row < rowCount; row++)
        {
            float heightPos = (float)row / (float)builtRows;
            int rowStart = row * cols;
            for (int col = 0; col < cols; col++)
            {
                float widthPos = (float)col / (float)builtColumns;
                int index = rowStart + col;
                float z = baseZ;
                if (wrinkleMap != null)
                {
                    float freeFactor = GetFreeEdgeFactor(widthPos, heightPos);
                    // Folds are 30% as deep at the pinned edge and reach full depth at the free
                    // edge. This depends on pinSide, which is why a pin change reapplies depth.
                    float foldGain = Mathf.Lerp(0.3f, 1f, freeFactor);
                    z += wrinkleMap[index] * depthScale * foldGain;
                }
                restVertices[index].z = z;
            }
        }
        // While paused nothing else copies rest positions into the mesh, so the new depth is
        // pushed through and the colours are rebuilt here.
        if (!isPlaying)
        {
            ResetToRestPose();
            UpdateVertexColors();
        }
    }

    // Depth curl: walks outward from the pinned edge accumulating a bend angle, so
    // the cloth keeps its length while it rolls toward the viewer.
    private void ComputeCurl(float time, in WaveParams wave)
    {
        // Arrays from an older grid size are skipped, because the walk below indexes them by
        // column and row.
        int cols = builtColumns + 1;
        int rowCount = builtRows + 1;
        if (curlShift == null || curlShift.Length != cols * rowCount)
        {
            return;
        }
        bool horizontal = waveAxis == WaveAxis.Horizontal;
        float invCols = 1.0f / builtColumns;
        float invRows = 1.0f / builtRows;
        float stiffness = pinStiffness;
        float curlPhase = time * wave.ChainStrength;
        if (horizontal)
        {
            // Horizontal curl walks from column 0 unless the pin is Right. A Top or Bottom pin on
            // a horizontal wave also curls from the left.
            bool leftPinned = pinSide != PinSide.Right;
            // Signed length of one grid column. The sign points away from the pin, so
            // foreshortening always pulls toward it.
            float segment = (leftPinned ? 1f : -1f) * (meshWidth * invCols);
            int pinColumn = (leftPinned ? 0 : builtColumns);
            int step = (leftPinned ? 1 : -1);

            for (int row = 0; row < rowCount; row++)
            {
                float heightPos = row * invRows;
                float shift = 0f;
                float depth = 0f;
                int index = row * cols + pinColumn;
                curlShift[index] = 0f;
                curlDepth[index] = 0f;
                // Each segment turns by its own angle and keeps its length, so positions build up
                // along the walk from the pin.
                for (int n = 1; n <= builtColumns; n++)
                {
                    int col = pinColumn + step * n;
                    float widthPos = col * invCols;
                    float freeFactor = GetFreeEdgeFactor(widthPos, heightPos);
                    float pinBlend = Mathf.Lerp(1f - stiffness, 1f, freeFactor);
                    pinBlend = pinBlend * pinBlend * pinBlend;

                    float angle = wave.CurlAmount * FastSin(widthPos * wave.CurlFrequency - curlPhase + heightPos * 1.3f + _phaseOffset * 0.7f) * pinBlend;
                    // cos − 1 is never positive, so curled sections shorten toward the pin, while
                    // sin lifts them in z. For example, with segment 0.1 and angle 0.5 the shift
                    // is −0.0122 and the depth +0.0479.
                    shift += (FastCos(angle) - 1f) * segment;
                    depth += FastSin(angle) * Mathf.Abs(segment);
                    index = row * cols + col;
                    curlShift[index] = shift;
                    curlDepth[index] = depth;
                }
            }
        }
        else
        {
            // The vertical walk starts at row 0 unless the pin is Top, mirroring the horizontal
            // case.
            bool bottomPinned = pinSide != PinSide.Top;
            float segment = (bottomPinned ? 1f : -1f) * (meshHeight * invRows);
            int pinRow = (bottomPinned ? 0 : builtRows);
            int step = (bottomPinned ? 1 : -1);

            for (int col = 0; col < cols; col++)
            {
                float widthPos = col * invCols;
                float shift = 0f;
                float depth = 0f;
                int index = pinRow * cols + col;
                curlShift[index] = 0f;
                curlDepth[index] = 0f;
                for (int n = 1; n <= builtRows; n++)
                {
                    int row = pinRow + step * n;
                    float heightPos = row * invRows;
                    float freeFactor = GetFreeEdgeFactor(widthPos, heightPos);
                    float pinBlend = Mathf.Lerp(1f - stiffness, 1f, freeFactor);
                    pinBlend = pinBlend * pinBlend * pinBlend;

                    float angle = wave.CurlAmount * FastSin(heightPos * wave.CurlFrequency - curlPhase + widthPos * 1.3f + _phaseOffset * 0.7f) * pinBlend;
                    shift += (FastCos(angle) - 1f) * segment;
                    depth += FastSin(angle) * Mathf.Abs(segment);
                    index = row * cols + col;
                    curlShift[index] = shift;
                    curlDepth[index] = depth;
                }
            }
        }
    }

    private void PickGlowSeed()
    {
        // Makes up to 10 tries to land more than a fixed gap away from the previous instance's
        // seed. After 10 tries the last pick is kept even if it is too close.
        if (randomSeed)
        {
            // Keep neighbouring flags from flickering in sync.
            for (int attempt = 0; attempt < 10; attempt++)
            {
                glowSeed = Random.Range(0f, 6.2831855f);
                if (Mathf.Abs(lastGlowSeed - glowSeed) > 2.0734513f)
                {
                    break;
                }
            }
            lastGlowSeed = glowSeed;
        }
        else
        {
            glowSeed = 0f;
        }
    }

    private bool IsAnyRendererVisible()
    {
        // With no renderer cached, the flag counts as visible, so the work still runs.
        if (meshRenderer == null)
        {
            return true;
        }
        if (meshRenderer.isVisible)
        {
            return true;
        }
        return shadowRenderer != null && shadowRenderer.isVisible;
    }

    // Encodes surface slope (r, g) and fold shade (b) into the vertex colours
    // read by the cloth shader.
    private void UpdateVertexColors()
    {
        // Slope is measured along the displacement direction. Red holds the slope across columns,
        // green the slope across rows, and blue the z-fold strength, each mapped to 0..255.
        if (vertexColors == null || vertices == null || flagMesh == null)
        {
            return;
        }
        // In Additive and Multiply modes the colours are left as they are, and the shader gets the
        // flat default from BuildMesh.
        if (blendMode != BlendMode.Alpha)
        {
            return;
        }
        int cols = builtColumns + 1;
        int rowCount = builtRows + 1;
        if (vertexColors.Length != cols * rowCount)
        {
            return;
        }
        // Converts differences between grid neighbours into change per local unit.
        float colsPerUnit = builtColumns / Mathf.Max(meshWidth, 0.0001f);
        float rowsPerUnit = builtRows / Mathf.Max(meshHeight, 0.0001f);
        float aspect = meshWidth / Mathf.Max(meshHeight, 0.0001f);
        // Horizontal slope is weighted by the width/height ratio, so wide and narrow flags shade
        // with comparable strength.
        float slopeScaleX = 0.375f * aspect;
        float slopeScaleY = 0.75f;
        float foldScaleX = 0.2625f * aspect;
        float foldScaleY = 0.525f;
        float signX = flippedX ? -1f : 1f;
        float signY = flippedY ? -1f : 1f;
        bool horizontal = waveAxis == WaveAxis.Horizontal;
        // Neighbour z differences are added to the slope only when curl or liveliness put real
        // depth into the mesh.
        bool depthActive = depthCurl > 0.001f || liveliness > 0.001f;
        Vector3[] verts = vertices;
        Color32[] colors = vertexColors;
        for (int row = 0; row < rowCount; row++)
        {
            // Edge vertices use a one-sided difference against themselves, which halves the
            // divisor (colRight − colLeft) from 2 to 1.
            int rowBelow = (row > 0) ? row - 1 : 0;
            int rowAbove = (row < rowCount - 1) ? row + 1 : row;
            int rowIndex = row * cols;
            int rowBelowIndex = rowBelow * cols;
            int rowAboveIndex = rowAbove * cols;

            for (int col = 0; col < cols; col++)
            {
                int colLeft = (col > 0) ? col - 1 : 0;
                int colRight = (col < cols - 1) ? col + 1 : col;

                Vector3 vLeft = verts[rowIndex + colLeft];
                Vector3 vRight = verts[rowIndex + colRight];
                Vector3 vBelow = verts[rowBelowIndex + col];
                Vector3 vAbove = verts[rowAboveIndex + col];

                // Samples the coordinate the wave bends: y for a horizontal wave, x for a vertical
                // one.
                float sampleLeft = horizontal ? vLeft.y : vLeft.x;
                float sampleRight = horizontal ? vRight.y : vRight.x;
                float sampleBelow = horizontal ? vBelow.y : vBelow.x;
                float sampleAbove = horizontal ? vAbove.y : vAbove.x;
                float deltaX = sampleRight - sampleLeft;
                float deltaY = sampleAbove - sampleBelow;
                if (depthActive)
                {
                    if (horizontal)
                    {
                        deltaX += (vRight.z - vLeft.z) * 0.85f;
                    }
                    else
                    {
                        deltaY += (vAbove.z - vBelow.z) * 0.85f;
                    }
                }
                float slopeX = deltaX * colsPerUnit / (colRight - colLeft);
                float slopeY = deltaY * rowsPerUnit / (rowAbove - rowBelow);
                // A mirrored axis flips the sign, so lighting stays consistent with the flipped
                // UVs.
                float normalX = SoftClamp(slopeX * slopeScaleX) * signX;
                float normalY = SoftClamp(slopeY * slopeScaleY) * signY;

                float dzDx = (vRight.z - vLeft.z) * colsPerUnit / (colRight - colLeft);
                float dzDy = (vAbove.z - vBelow.z) * rowsPerUnit / (rowAbove - rowBelow);
                // Any z slope counts as a fold, whichever way it faces, so creases and curl both
                // darken.
                float fold = Mathf.Abs(dzDx) * foldScaleX + Mathf.Abs(dzDy) * foldScaleY;
                float foldShade = Mathf.Clamp01(SoftClamp(fold));

                // Adding 0.5 rounds to the nearest byte. A zero slope maps to 128, which matches
                // the flat colour written by BuildMesh.
                colors[rowIndex + col] = new Color32(
                    (byte)((normalX * 0.5f + 0.5f) * 255f + 0.5f),
                    (byte)((normalY * 0.5f + 0.5f) * 255f + 0.5f),
                    (byte)(foldShade * 255f + 0.5f),
                    byte.MaxValue);
            }
        }
        flagMesh.SetColors(colors, 0, colors.Length, FastUpdateFlags);
    }

    private void OnDisable()
    {
        // Only hides the shadow. It is destroyed in OnDestroy or when RefreshShadow turns it off.
        if (shadowObject != null)
        {
            shadowObject.SetActive(false);
        }
    }

    private void UpdateShadowMaterial()
    {
        // Each value is written only when it differs from the last applied one, to avoid redundant
        // material writes.
        if (shadowMaterial == null)
        {
            return;
        }
        if (shadowColor != appliedShadowColor)
        {
            shadowMaterial.SetColor(ShadowColorId, shadowColor);
            appliedShadowColor = shadowColor;
        }
        float blurSize = MapShadowBlur(shadowBlur);
        if (!Mathf.Approximately(blurSize, appliedShadowBlur))
        {
            shadowMaterial.SetFloat(BlurSizeId, blurSize);
            appliedShadowBlur = blurSize;
        }
        // On a mirrored axis the visible sides swap, so the clip fractions swap to stay on the
        // same screen side.
        float clipLeft = flippedX ? shadowClipRight : shadowClipLeft;
        float clipRight = flippedX ? shadowClipLeft : shadowClipRight;
        float clipBottom = flippedY ? shadowClipTop : shadowClipBottom;
        float clipTop = flippedY ? shadowClipBottom : shadowClipTop;
        float minX;
        float maxX;
        float minY;
        float maxY;
        // Uses the animated vertices, so the clip follows the waving cloth. Before the first build
        // it falls back to the captured rectangle.
        if (vertices != null && vertices.Length != 0)
        {
            minX = float.PositiveInfinity;
            maxX = float.NegativeInfinity;
            minY = float.PositiveInfinity;
            maxY = float.NegativeInfinity;
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 p = vertices[i];
                if (p.x < minX)
                {
                    minX = p.x;
                }
                if (p.x > maxX)
                {
                    maxX = p.x;
                }
                if (p.y < minY)
                {
                    minY = p.y;
                }
                if (p.y > maxY)
                {
                    maxY = p.y;
                }
            }
        }
        else
        {
            minX = meshOrigin.x;
            maxX = meshOrigin.x + meshWidth;
            minY = meshOrigin.y;
            maxY = meshOrigin.y + meshHeight;
        }
        Vector4 bounds = new Vector4(minX, maxX, minY, maxY);
        if (!shadowBoundsInitialized)
        {
            smoothedShadowBounds = bounds;
            shadowBoundsInitialized = true;
        }
        else
        {
            // Smooth the clip bounds so the clip edge does not jitter with the wave.
            smoothedShadowBounds = Vector4.Lerp(smoothedShadowBounds, bounds, 0.15f);
        }
        // Minimums stop the clip fractions from collapsing to a point on a degenerate size.
        float boundsWidth = Mathf.Max(smoothedShadowBounds.y - smoothedShadowBounds.x, 0.0001f);
        float boundsHeight = Mathf.Max(smoothedShadowBounds.w - smoothedShadowBounds.z, 0.0001f);
        // The anti-aliasing width of the clip edge is 2% of the flag's smaller local side.
        float clipAA = 0.02f * Mathf.Min(Mathf.Max(meshWidth, 0.001f), Mathf.Max(meshHeight, 0.001f));

        Vector4 clipRect;
        // A degenerate flag gets a clip rectangle of ±1e6, which clips nothing.
        if (meshWidth < 0.001f || meshHeight < 0.001f)
        {
            clipRect = new Vector4(-1e6f, 1e6f, -1e6f, 1e6f);
        }
        else
        {
            // Laid out as (minX, maxX, minY, maxY). For example, with bounds from 0 to 2 and
            // clipLeft 0.25, the left edge moves to 0.5.
            clipRect = new Vector4(
                clipLeft > 0.0001f ? smoothedShadowBounds.x + clipLeft * boundsWidth : -1e6f,
                clipRight > 0.0001f ? smoothedShadowBounds.x + (1f - clipRight) * boundsWidth : 1e6f,
                clipBottom > 0.0001f ? smoothedShadowBounds.z + clipBottom * boundsHeight : -1e6f,
                clipTop > 0.0001f ? smoothedShadowBounds.z + (1f - clipTop) * boundsHeight : 1e6f);
        }
        // The material is only touched when the rectangle or anti-aliasing width actually changes.
        if (clipRect != appliedClipRect || !Mathf.Approximately(clipAA, appliedClipAA))
        {
            shadowMaterial.SetVector(ClipRectId, clipRect);
            shadowMaterial.SetFloat(ClipAAId, clipAA);
            appliedClipRect = clipRect;
            appliedClipAA = clipAA;
        }
    }

    // Sum of three incommensurate cosines: smooth, non-repeating drift in about -1..1.
    private float SmoothNoise(float seed, float time, float rate = 0.3f)
    {
        // rate slows or speeds the curve, and seed shifts each cosine by a different multiple so
        // separate curves do not line up. The factor 0.333 keeps the sum within about ±1.
        float scaledTime = time * rate;
        float a = FastCos(scaledTime * NoiseRate1 + seed);
        float b = FastCos(scaledTime * NoiseRate2 + seed * 1.7f);
        float c = FastCos(scaledTime * NoiseRate3 + seed * 2.3f);
        return (a + b + c) * 0.333f;
    }

    private void ResetAppliedMaterialState()
    {
        // Called whenever clothMaterial is replaced, so the next UpdateClothMaterial rewrites
        // every property.
        staticPropertiesApplied = false;
        appliedFoldShadowOpacity = -1f;
        appliedColorShift = -1f;
        appliedBlendMode = null;
        appliedGlowColor = new Color(-1f, 0f, 0f, 0f);
        appliedGlowStrength = -1f;
    }

    // True when an odd number of scale axes are negative (triangle winding must flip).
    private bool IsMirrored()
    {
        // Checks the world scale: x and y both negative count as not mirrored, even though
        // flippedX and flippedY are both set.
        Vector3 scale = transform.lossyScale;
        int negativeAxes = 0;
        if (scale.x < 0f)
        {
            negativeAxes++;
        }
        if (scale.y < 0f)
        {
            negativeAxes++;
        }
        if (scale.z < 0f)
        {
            negativeAxes++;
        }
        return negativeAxes % 2 == 1;
    }

    // Lightweight fixed-lattice value noise in -1..1, derived from the position only.
    private static float LatticeNoise(float x, float y, float time, float seed)
    {
        // The fractional part of the hash picks a fixed phase for each point and seed. Time only
        // drifts that phase at 0.4 radians per second, so each point oscillates smoothly with no
        // interpolation between points.
        float hash = x * 127.1f + y * 311.7f + seed;
        float phase = (hash - Mathf.Floor(hash)) * 6.2831855f;
        return FastSin(time * 0.4f + phase);
    }

    private void SyncShadowHierarchy()
    {
        if (shadowObject == null)
        {
            return;
        }
        // A manual reparent is detected first, so a user-chosen parent is never overridden.
        TrackShadowParent();
        if (_shadowParentCustom)
        {
            return;
        }
        // Reparents without keeping the world position, so shadowTransformSynced is cleared and
        // the next sync places the shadow from scratch.
        if (shadowObject.transform.parent != transform.parent)
        {
            shadowObject.transform.SetParent(transform.parent, worldPositionStays: false);
            lastShadowParent = shadowObject.transform.parent;
            shadowTransformSynced = false;
        }
        // Keep the shadow before the flag among its siblings so it draws behind it.
        int flagIndex = transform.GetSiblingIndex();
        if (shadowObject.transform.GetSiblingIndex() >= flagIndex)
        {
            shadowObject.transform.SetSiblingIndex(flagIndex);
        }
    }

    private void MaintainShadowObjectName()
    {
        // Edit mode only. In play mode the name is never touched.
        if (Application.isPlaying || shadowObject == null)
        {
            return;
        }
        string expectedName = GetShadowObjectName();
        if (shadowObject.name == expectedName)
        {
            return;
        }

        // A duplicated flag still points at the original's shadow: drop it so a fresh one is made.
        if (IsShadowOwnedByOther(shadowObject))
        {
            shadowObject = null;
            shadowFilter = null;
            shadowRenderer = null;
            shadowMaterial = null;
            shadowTransformSynced = false;
            return;
        }
        // Renaming the flag renames its own shadow, so later name-based searches still find it.
        shadowObject.name = expectedName;
    }

    private void CaptureSourceMaterial(Material source)
    {
        // Captures only once, from the first non-flag material that has a texture. Later material
        // swaps do not overwrite it.
        if (_srcCaptured || source == null || source.mainTexture == null)
        {
            return;
        }
        _srcTexture = source.mainTexture;
        _srcTexScale = source.mainTextureScale;
        _srcTexOffset = source.mainTextureOffset;
        _srcColor = (source.HasProperty(ColorId) ? source.GetColor(ColorId) : Color.white);
        _srcCaptured = true;
    }

    // Reacts to Inspector/transform changes: rebuilds the mesh, reapplies wrinkle
    // depth, recreates or removes the shadow and updates the blend mode.
    private void CheckForChanges()
    {
        // Each check below is independent, so one frame can run BuildMesh more than once when
        // several conditions change together.
        if (meshFilter == null)
        {
            CacheComponents();
        }
        if (flagMesh == null)
        {
            BuildMesh();
            StoreWrinkleSettings();
        }
        if (clothMaterial == null)
        {
            SetupClothMaterial();
        }

        // Uses the same clamps as BuildMesh, so out-of-range Inspector values do not cause a
        // rebuild every frame.
        int clampedColumns = Mathf.Clamp(columns, 4, 32);
        int clampedRows = Mathf.Clamp(rows, 2, 32);
        if (clampedColumns != builtColumns || clampedRows != builtRows)
        {
            BuildMesh();
            StoreWrinkleSettings();
        }

        Vector3 lossyScale = transform.lossyScale;
        // A sign change in world scale rebuilds the mesh, because UV flips and triangle winding
        // are fixed at build time.
        if (lossyScale.x < 0f != flippedX || lossyScale.y < 0f != flippedY)
        {
            BuildMesh();
            StoreWrinkleSettings();
        }

        // Shape changes need a new fold map and a full rebuild. A depth-only change just rescales
        // rest z.
        if (WrinkleShapeChanged())
        {
            BuildMesh();
            StoreWrinkleSettings();
        }
        else if (WrinkleDepthChanged())
        {
            ApplyWrinkleDepth();
            lastWrinkleDepth = wrinkleDepth;
        }
        // Wave motion reads pinSide live through GetFreeEdgeFactor. Only the static fold gain in
        // rest z needs recomputing.
        if (pinSide != lastPinSide)
        {
            if (wrinkleMap != null)
            {
                ApplyWrinkleDepth();
            }
            lastPinSide = pinSide;
        }
        if (enableShadow != lastEnableShadow)
        {
            RefreshShadow();
            lastEnableShadow = enableShadow;
        }
        // The blend mode decides whether a shadow may exist and whether vertex colours are
        // written, so both are refreshed with the material.
        if (blendMode != lastBlendMode)
        {
            RefreshShadow();
            if (clothMaterial != null)
            {
                UpdateClothMaterial();
            }
            UpdateVertexColors();
            lastBlendMode = blendMode;
        }
    }

    private void UpdateClothMaterial()
    {
        if (clothMaterial == null)
        {
            return;
        }
        // The light direction is unit length (0.288 + 0.512 + 0.2 = 1). It and the two shading
        // strengths are set once per material.
        if (!staticPropertiesApplied)
        {
            clothMaterial.SetVector(LightDirId, new Vector4(0.536656f, 0.715542f, 0.447214f, 0f));
            clothMaterial.SetFloat(ShadowStrengthId, 0.5f);
            clothMaterial.SetFloat(HighlightStrId, 0.3f);
            staticPropertiesApplied = true;
        }

        // appliedBlendMode starts as null, which never equals a mode, so the first call always
        // writes. Only the matching blend keyword is left enabled.
        if (blendMode != appliedBlendMode)
        {
            int srcBlend;
            int dstBlend;
            string keyword;
            switch (blendMode)
            {
                case BlendMode.Additive:
                    srcBlend = 5;
                    dstBlend = 1;
                    keyword = "_BLEND_ADDITIVE";
                    break;
                case BlendMode.Multiply:
                    srcBlend = 2;
                    dstBlend = 0;
                    keyword = "_BLEND_MULTIPLY";
                    break;
                default:
                    srcBlend = 5;
                    dstBlend = 10;
                    keyword = "_BLEND_ALPHA";
                    break;
            }
            clothMaterial.SetFloat(SrcBlendId, srcBlend);
            clothMaterial.SetFloat(DstBlendId, dstBlend);
            clothMaterial.DisableKeyword("_BLEND_ALPHA");
            clothMaterial.DisableKeyword("_BLEND_ADDITIVE");
            clothMaterial.DisableKeyword("_BLEND_MULTIPLY");
            clothMaterial.EnableKeyword(keyword);
            appliedBlendMode = blendMode;
        }

        // Approximate comparisons avoid rewriting float properties for tiny Inspector jitter.
        if (hasFoldShadeProperty && !Mathf.Approximately(appliedFoldShadowOpacity, foldShadowOpacity))
        {
            clothMaterial.SetFloat(FoldShadeId, foldShadowOpacity);
            appliedFoldShadowOpacity = foldShadowOpacity;
        }
        if (!Mathf.Approximately(appliedColorShift, clothColorShift))
        {
            clothMaterial.SetFloat(ColorShiftId, clothColorShift);
            appliedColorShift = clothColorShift;
        }
        if (glowColor != appliedGlowColor)
        {
            clothMaterial.SetColor(GlowColorId, glowColor);
            appliedGlowColor = glowColor;
        }

        // An unassigned link counts as active. An assigned link object that is inactive in the
        // hierarchy forces the glow strength to 0.
        bool linkActive = layerIdInverter == null || layerIdInverter.activeInHierarchy;
        bool glowOn = enableGlow && linkActive && blendMode == BlendMode.Alpha;
        // Glow only applies under Alpha blending. The strength is the colour's alpha times the
        // pulse, so alpha 1 and intensity 0.9 give 0.9.
        float glowStrength = (glowOn ? (glowColor.a * EvaluateGlowIntensity(currentTime)) : 0f);
        if (!Mathf.Approximately(appliedGlowStrength, glowStrength))
        {
            // The property block is created lazily and then reused, so glow updates allocate
            // nothing per frame.
            if (propertyBlock == null)
            {
                propertyBlock = new MaterialPropertyBlock();
            }
            propertyBlock.SetFloat(GlowStrengthId, glowStrength);
            if (meshRenderer != null)
            {
                meshRenderer.SetPropertyBlock(propertyBlock);
            }
            appliedGlowStrength = glowStrength;
        }
    }

    private void SafeDestroy(UnityEngine.Object target)
    {
        // Destroy is deferred in play mode. In edit mode DestroyImmediate is used because deferred
        // destruction is not allowed outside play.
        if (target != null)
        {
            if (Application.isPlaying)
            {
                UnityEngine.Object.Destroy(target);
            }
            else
            {
                UnityEngine.Object.DestroyImmediate(target);
            }
        }
    }

    private void ResetToRestPose()
    {
        // Copies rest positions over the working buffer and uploads them. It does nothing while
        // the arrays are missing or mismatched.
        if (flagMesh == null || restVertices == null || vertices == null)
        {
            return;
        }
        if (vertices.Length != restVertices.Length)
        {
            return;
        }
        System.Array.Copy(restVertices, vertices, restVertices.Length);
        flagMesh.SetVertices(vertices, 0, vertices.Length, FastUpdateFlags);
    }

    private string GetShadowObjectName()
    {
        // Derived from the flag's name, so renaming the flag changes which shadow name the
        // searches look for.
        return gameObject.name + "shadowflag";
    }

    // Detects the shadow being moved under another parent by hand and remembers that parent.
    private void TrackShadowParent()
    {
        // A parent counts as custom only when it differs from both the expected parent and the
        // last known one, so the code's own reparenting is not taken as a user choice.
        if (shadowObject == null)
        {
            return;
        }
        Transform currentParent = shadowObject.transform.parent;
        if (currentParent == GetShadowParent())
        {
            lastShadowParent = currentParent;
        }
        else if (currentParent != lastShadowParent)
        {
            _shadowParentCustom = true;
            _shadowUserParent = currentParent;
            lastShadowParent = currentParent;
            shadowTransformSynced = false;
        }
    }

    private void SetupClothMaterial()
    {
        if (meshRenderer == null)
        {
            return;
        }
        // Without the cloth shader, the renderer keeps whatever material it had and nothing else
        // is set up.
        Shader clothShader = Shader.Find("ZendeZa/FlagCloth");
        if (clothShader == null)
        {
            Debug.LogWarning("[FlagAnimator] Shader 'ZendeZa/FlagCloth' NOT FOUND. Check that FlagCloth.shader is imported in the project.");
            return;
        }
        // With a cloth asset assigned, the asset is used directly. The source texture is copied in
        // only if the asset has none.
        if (_clothMatAsset != null)
        {
            if (clothMaterial != _clothMatAsset)
            {
                clothMaterial = _clothMatAsset;
                hasFoldShadeProperty = clothMaterial.HasProperty(FoldShadeId);
                ResetAppliedMaterialState();
            }
            if (_srcCaptured && _srcTexture != null && clothMaterial.GetTexture(MainTexId) == null)
            {
                clothMaterial.SetTexture(MainTexId, _srcTexture);
                clothMaterial.mainTextureScale = _srcTexScale;
                clothMaterial.mainTextureOffset = _srcTexOffset;
                clothMaterial.SetColor(ColorId, _srcColor);
            }
            if (meshRenderer.sharedMaterial != clothMaterial)
            {
                meshRenderer.sharedMaterial = clothMaterial;
            }
            UpdateClothMaterial();
            return;
        }
        // Otherwise a runtime material is created once. It takes the captured source texture
        // first, then the original material's texture, and otherwise stays white with no texture.
        if (clothMaterial == null)
        {
            clothMaterial = new Material(clothShader);
            clothMaterial.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
            if (_srcCaptured && _srcTexture != null)
            {
                clothMaterial.SetTexture(MainTexId, _srcTexture);
                clothMaterial.mainTextureScale = _srcTexScale;
                clothMaterial.mainTextureOffset = _srcTexOffset;
                clothMaterial.SetColor(ColorId, _srcColor);
            }
            else if (_originalMaterial != null && _originalMaterial.mainTexture != null)
            {
                clothMaterial.SetTexture(MainTexId, _originalMaterial.mainTexture);
                clothMaterial.mainTextureScale = _originalMaterial.mainTextureScale;
                clothMaterial.mainTextureOffset = _originalMaterial.mainTextureOffset;
                clothMaterial.SetColor(ColorId, (_originalMaterial.HasProperty(ColorId) ? _originalMaterial.GetColor(ColorId) : Color.white));
            }
            else
            {
                clothMaterial.SetColor(ColorId, Color.white);
            }
            hasFoldShadeProperty = clothMaterial.HasProperty(FoldShadeId);
            ResetAppliedMaterialState();
        }
        else if (_srcCaptured && _srcTexture != null && clothMaterial.GetTexture(MainTexId) == null)
        {
            clothMaterial.SetTexture(MainTexId, _srcTexture);
            clothMaterial.mainTextureScale = _srcTexScale;
            clothMaterial.mainTextureOffset = _srcTexOffset;
            clothMaterial.SetColor(ColorId, _srcColor);
        }
        meshRenderer.sharedMaterial = clothMaterial;
        UpdateClothMaterial();
    }

    // Returns this flag's shadow GameObject, null when the shadow is off or not yet created.
    public GameObject GetShadowInstance()
    {
        return shadowObject;
    }

    public Vector2 GetScaledSize()
    {
        // World size of the grid. Negative scales count by magnitude.
        Vector3 scale = transform.lossyScale;
        return new Vector2(meshWidth * Mathf.Abs(scale.x), meshHeight * Mathf.Abs(scale.y));
    }

    private void BuildMesh()
    {
        // Bounds are captured again if they are missing, so the grid never gets zero size.
        if (meshFilter == null)
        {
            CacheComponents();
        }
        if (meshFilter == null)
        {
            return;
        }
        if (meshWidth < 0.001f || meshHeight < 0.001f)
        {
            CaptureBounds();
        }
        // Clamped here to match the Range attributes, because values set from code are not limited
        // by the Inspector.
        builtColumns = Mathf.Clamp(columns, 4, 32);
        builtRows = Mathf.Clamp(rows, 2, 32);
        int cols = builtColumns + 1;
        int rowCount = builtRows + 1;
        int vertexCount = cols * rowCount;
        restVertices = new Vector3[vertexCount];
        vertices = new Vector3[vertexCount];
        vertexColors = new Color32[vertexCount];
        curlShift = new float[vertexCount];
        curlDepth = new float[vertexCount];
        uvs = new Vector2[vertexCount];
        triangles = new int[builtColumns * builtRows * 6];
        vertexPhases = new float[vertexCount];
        // The fixed seed gives the same phase layout on every rebuild, so wrinkle jitter does not
        // jump when the mesh is rebuilt.
        System.Random random = new System.Random(42);
        for (int i = 0; i < vertexCount; i++)
        {
            vertexPhases[i] = (float)(random.NextDouble() * Mathf.PI * 2.0);
        }
        // The fold map is built only when wrinkles are on. Otherwise rest z stays flat at the
        // origin plane.
        wrinkleMap = (enableWrinkles ? BuildWrinkleMap(cols, rowCount) : null);
        float depthScale = MapWrinkleDepth(wrinkleDepth) * meshHeight;
        Vector3 lossyScale = transform.lossyScale;
        flippedX = lossyScale.x < 0f;
        flippedY = lossyScale.y < 0f;
        for (int row = 0; row < rowCount; row++)
        {
            for (int col = 0; col < cols; col++)
            {
                float u = (float)col / (float)builtColumns;
                float v = (float)row / (float)builtRows;
                int index = row * cols + col;
                float x = meshOrigin.x + u * meshWidth;
                float y = meshOrigin.y + v * meshHeight;
                float z = meshOrigin.z;
                if (wrinkleMap != null)
                {
                    float freeFactor = GetFreeEdgeFactor(u, v);
                    float foldGain = Mathf.Lerp(0.3f, 1f, freeFactor);
                    z += wrinkleMap[index] * depthScale * foldGain;
                }
                // A negative world scale flips the UVs on that axis instead of the geometry, so
                // the image reads correctly.
                float uvX = (flippedX ? (1f - u) : u);
                float uvY = (flippedY ? (1f - v) : v);
                restVertices[index] = new Vector3(x, y, z);
                vertices[index] = restVertices[index];
                uvs[index] = new Vector2(uvX, uvY);
                vertexColors[index] = new Color32(128, 128, 0, byte.MaxValue); // flat slope, no fold shade
            }
        }
        // Under mirroring the triangle order is reversed, so the faces keep their facing after the
        // negative scale.
        bool mirrored = IsMirrored();
        int triangleIndex = 0;
        for (int row = 0; row < builtRows; row++)
        {
            for (int col = 0; col < builtColumns; col++)
            {
                int bottomLeft = row * cols + col;
                int bottomRight = bottomLeft + 1;
                int topLeft = bottomLeft + cols;
                int topRight = topLeft + 1;
                if (mirrored)
                {
                    triangles[triangleIndex++] = bottomLeft;
                    triangles[triangleIndex++] = topRight;
                    triangles[triangleIndex++] = topLeft;
                    triangles[triangleIndex++] = bottomLeft;
                    triangles[triangleIndex++] = bottomRight;
                    triangles[triangleIndex++] = topRight;
                }
                else
                {
                    triangles[triangleIndex++] = bottomLeft;
                    triangles[triangleIndex++] = topLeft;
                    triangles[triangleIndex++] = topRight;
                    triangles[triangleIndex++] = bottomLeft;
                    triangles[triangleIndex++] = topRight;
                    triangles[triangleIndex++] = bottomRight;
                }
            }
        }
        // The previous generated mesh is destroyed before being replaced. Only the filter and the
        // shadow filter reference it.
        SafeDestroy(flagMesh);
        flagMesh = new Mesh
        {
            name = "FlagMesh"
        };
        flagMesh.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
        // 16-bit indices are enough, since the largest grid is 33 × 33 = 1089 vertices.
        flagMesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt16;
        flagMesh.SetVertices(vertices);
        flagMesh.SetUVs(0, uvs);
        flagMesh.SetColors(vertexColors);
        flagMesh.SetTriangles(triangles, 0);
        // Marked as dynamic because its vertices are re-uploaded nearly every frame.
        flagMesh.MarkDynamic();
        flagMesh.RecalculateBounds();
        // Bounds are enlarged once so the animated vertices never leave them.
        Bounds bounds = flagMesh.bounds;
        // For example, a 2×1 flag gets a margin of 4.5, so each side of the bounds grows by 4.5
        // units. This lets bounds recalculation be skipped during animation.
        float margin = (meshWidth + meshHeight) * 1.5f;
        flagMesh.bounds = new Bounds(bounds.center, bounds.size + Vector3.one * (margin * 2f));
        // The filter's original mesh is recorded only once, and never if it is already a generated
        // FlagMesh, so OnDestroy restores the true source.
        if (!_originalMeshCaptured)
        {
            Mesh previousMesh = meshFilter.sharedMesh;
            if (previousMesh != null && previousMesh != flagMesh && previousMesh.name != "FlagMesh")
            {
                _originalMesh = previousMesh;
            }
            _originalMeshCaptured = true;
        }
        meshFilter.sharedMesh = flagMesh;
        // An existing shadow is switched to the new mesh so it keeps mirroring the flag.
        if (shadowFilter != null)
        {
            shadowFilter.sharedMesh = flagMesh;
        }
        UpdateVertexColors();
    }

    private void MarkShadowDirty()
    {
    }

    public Vector2 ScaledSize
    {
        get
        {
            // Returns the same value as GetScaledSize.
            Vector3 lossyScale = transform.lossyScale;
            return new Vector2(meshWidth * Mathf.Abs(lossyScale.x), meshHeight * Mathf.Abs(lossyScale.y));
        }
    }

    public GameObject ShadowInstance
    {
        get { return shadowObject; }
    }

    private WaveParams ComputeWaveParams(float time)
    {
        // Computed once per frame for AnimateVertices and ComputeCurl.
        WaveParams result = default(WaveParams);
        float amp = MapAmplitude(amplitude);
        float freq = MapFrequency(frequency);
        float flow = MapSpeed(speed);
        float windForce = windStrength;

        // Converts degrees to radians. With 0 the wind points along +x, and with 90 along +y.
        float windRad = windAngle * 0.017453292f;
        float windX = Mathf.Cos(windRad);
        float windY = Mathf.Sin(windRad);
        // The wind direction is mirrored with the flag, so the visible push matches the Inspector
        // angle on screen.
        if (flippedX)
        {
            windX = -windX;
        }
        if (flippedY)
        {
            windY = -windY;
        }
        Vector2 windDir = new Vector2(windX, windY);
        result.JitterAmount = MapWrinkleJitter(wrinkleJitter);

        // Gentle time-based drift on amplitude and frequency.
        if (enableNoise)
        {
            if (noiseAmplitude > 0f)
            {
                amp *= 1f + SmoothNoise(amplitudeNoiseSeed + _phaseOffset * 3.1f, time, 0.3f) * noiseAmplitude;
            }
            if (noiseFrequency > 0f)
            {
                freq *= 1f + SmoothNoise(frequencyNoiseSeed + _phaseOffset * 4.7f, time, 0.3f) * noiseFrequency;
            }
        }
        // Keeps noise from driving amplitude or speed negative, or frequency to zero.
        amp = Mathf.Max(0f, amp);
        freq = Mathf.Max(0.01f, freq);
        flow = Mathf.Max(0f, flow);
        windForce = Mathf.Max(0f, windForce);

        // ── Wind gusts: slow, medium and fast drift weighted toward slow ──
        float gustSlow = SmoothNoise(200f + _phaseOffset * 0.3f, time, 0.15f);
        float gustMedium = SmoothNoise(210f + _phaseOffset * 0.7f, time, 0.5f);
        float gustFast = SmoothNoise(220f + _phaseOffset * 1.1f, time, 1.2f);
        float gust = gustSlow * 0.6f + gustMedium * 0.3f + gustFast * 0.15f;
        float gustAmount = MapWindGust(windGust);
        // Compresses large gusts. For example, a raw value of 1 becomes 1/1.35 ≈ 0.74.
        gust /= 1f + 0.35f * Mathf.Abs(gust);
        float windScale = 1f + gust * gustAmount;
        if (windScale < 0.25f)
        {
            // Soft floor so wind never drops to zero or reverses.
            windScale = 0.0625f / (0.5f - windScale);
        }

        // Small wind-direction wobble while gusts are active.
        if (gustAmount > 0.01f)
        {
            // The direction turns by at most about gustAmount × 0.08 radians, which is 0.16
            // radians at full gust.
            float wobble = SmoothNoise(230f + _phaseOffset, time, 0.35f) * gustAmount * 0.08f;
            float cosWobble = Mathf.Cos(wobble);
            float sinWobble = Mathf.Sin(wobble);
            windDir = new Vector2(windDir.x * cosWobble - windDir.y * sinWobble, windDir.x * sinWobble + windDir.y * cosWobble);
        }

        windForce = Mathf.Max(0f, windForce * windScale);

        // The mean of width and height is used as the size unit for wind, amplitude, flutter and
        // liveliness. A 2×1 flag gives 1.5.
        result.WaveLength = (meshWidth + meshHeight) * 0.5f;
        result.WindVector = windDir * (windForce * result.WaveLength);
        result.WaveAmplitude = amp * result.WaveLength;
        result.WaveOmega = freq * Mathf.PI * 2f;
        result.FlowSpeed = flow;
        result.WrinkleSpeedScaled = MapWrinkleSpeed(wrinkleSpeed);
        // Free-edge flutter scales with wind: a calm flag barely flutters.
        result.FlutterAmount = edgeFlutter > 0.001f
            ? edgeFlutter * result.WaveLength * 0.06f * Mathf.Clamp01(windForce + 0.15f)
            : 0f;
        // Crease strength combines the wave amplitude with a fixed share of the flag size, so
        // liveliness still shows when amplitude is 0.
        result.LivelinessAmount = liveliness > 0.0001f
            ? liveliness * (result.WaveAmplitude * 0.6f + result.WaveLength * 0.045f)
            : 0f;
        // Curl angle amplitude in radians. At full slider it is 1.15.
        result.CurlAmount = depthCurl > 0.001f
            ? depthCurl * 1.15f
            : 0f;
        // Spatial frequency and travel speed of the curl wave. Both stay above zero even when wave
        // frequency and speed are at their minimum.
        result.CurlFrequency = result.WaveOmega * 0.55f + 0.9f;
        result.ChainStrength = flow * 0.85f + 0.4f;

        // Limit wind sag along the wave axis so the cloth cannot stretch past its length.
        bool horizontal = waveAxis == WaveAxis.Horizontal;
        // The clamp applies only when the pin is at an end of the wave axis. The limit is 0.75 ×
        // the axis length × cos(curl), so a stronger curl allows less stretch.
        if (horizontal ? (pinSide == PinSide.Left || pinSide == PinSide.Right) : (pinSide == PinSide.Top || pinSide == PinSide.Bottom))
        {
            float axisSize = (horizontal ? meshWidth : meshHeight);
            float limit = 0.75f * Mathf.Cos(result.CurlAmount) * axisSize;
            if (horizontal)
            {
                result.WindVector.x = Mathf.Clamp(result.WindVector.x, -limit, limit);
            }
            else
            {
                result.WindVector.y = Mathf.Clamp(result.WindVector.y, -limit, limit);
            }
        }
        return result;
    }

    private void OnEnable()
    {
        // The shadow's active state follows the current settings when the component is re-enabled.
        CacheComponents();
        if (shadowObject != null)
        {
            shadowObject.SetActive(enableShadow && blendMode == BlendMode.Alpha);
        }
    }

    // Places the shadow copy at the configured offset. If the shadow was moved,
    // rotated or scaled by hand, those edits are read back into the offset,
    // rotation and scale settings first.
    private void UpdateShadowTransform()
    {
        // Runs at most about 30 times a second while playing, and every frame while paused.
        if (shadowObject == null || shadowFilter == null)
        {
            return;
        }

        if (shadowRenderer != null)
        {
            // An inactive link object only disables the shadow renderer. Placement then stops
            // until the link is active again.
            bool linkActive = (shadowLayerIdInverter == null || shadowLayerIdInverter.activeInHierarchy);
            if (shadowRenderer.enabled != linkActive)
            {
                shadowRenderer.enabled = linkActive;
            }
            if (!linkActive)
            {
                return;
            }
        }

        // Restores the shared mesh and material if something replaced them on the shadow object.
        if (shadowFilter.sharedMesh != flagMesh)
        {
            shadowFilter.sharedMesh = flagMesh;
        }
        if (shadowMaterial != null && shadowRenderer != null && shadowRenderer.sharedMaterial != shadowMaterial)
        {
            shadowRenderer.sharedMaterial = shadowMaterial;
        }

        TrackShadowParent();
        // A change in the flag's own scale or rotation is not a manual shadow edit, so read-back
        // is skipped for this pass.
        if (shadowTransformSynced && (transform.lossyScale != lastFlagScale || transform.rotation != lastFlagRotation))
        {
            shadowTransformSynced = false;
        }

        Transform shadowTransform = shadowObject.transform;
        Vector3 flagScale = transform.lossyScale;
        float scaledWidth = meshWidth * Mathf.Abs(flagScale.x);
        float scaledHeight = meshHeight * Mathf.Abs(flagScale.y);
        Transform shadowParent = shadowTransform.parent;
        Vector3 parentScale = (shadowParent != null) ? shadowParent.lossyScale : Vector3.one;
        // The local scale that makes the shadow match the flag's world scale under the shadow's
        // parent. An axis whose parent scale is zero uses the flag's scale directly.
        Vector3 baseLocalScale = new Vector3(parentScale.x != 0f ? flagScale.x / parentScale.x : flagScale.x, parentScale.y != 0f ? flagScale.y / parentScale.y : flagScale.y, parentScale.z != 0f ? flagScale.z / parentScale.z : flagScale.z);

        if (shadowTransformSynced)
        {
            // After a sync, any difference between the shadow's current transform and the stored
            // one must be a manual edit. It is turned back into offset, rotation and scale
            // settings.
            if (shadowTransform.position != lastShadowPosition && scaledWidth > 0.0001f && scaledHeight > 0.0001f)
            {
                Vector3 delta = shadowTransform.position - transform.position;
                // This inverts the forward mapping: offset = delta / (0.5 × scaled size). For
                // example, with width 2 and a delta of 0.1 the offset becomes 0.1, and
                // MapShadowOffset turns that back into 0.05 × 2 = 0.1.
                shadowOffsetX = Mathf.Clamp(delta.x / (0.5f * scaledWidth), -50f, 50f);
                shadowOffsetY = Mathf.Clamp(delta.y / (0.5f * scaledHeight), -50f, 50f);
                MarkShadowDirty();
            }
            if (shadowTransform.rotation != lastShadowRotation)
            {
                _shadowUserRot = Quaternion.Inverse(transform.rotation) * shadowTransform.rotation;
                MarkShadowDirty();
            }
            if (shadowTransform.localScale != lastShadowScale)
            {
                _shadowUserScale = new Vector3(
                    SanitizeScale(baseLocalScale.x != 0f ? shadowTransform.localScale.x / baseLocalScale.x : 1f),
                    SanitizeScale(baseLocalScale.y != 0f ? shadowTransform.localScale.y / baseLocalScale.y : 1f),
                    SanitizeScale(baseLocalScale.z != 0f ? shadowTransform.localScale.z / baseLocalScale.z : 1f));
                MarkShadowDirty();
            }
        }

        // NaN offsets fall back to the field defaults and scales are sanitised. Corrected values
        // are written back into the fields.
        float offX = (float.IsNaN(shadowOffsetX) ? 0.1f : Mathf.Clamp(shadowOffsetX, -50f, 50f));
        float offY = (float.IsNaN(shadowOffsetY) ? -0.1f : Mathf.Clamp(shadowOffsetY, -50f, 50f));
        Vector3 userScale = new Vector3(SanitizeScale(_shadowUserScale.x), SanitizeScale(_shadowUserScale.y), SanitizeScale(_shadowUserScale.z));
        if (offX != shadowOffsetX || offY != shadowOffsetY || userScale != _shadowUserScale)
        {
            shadowOffsetX = offX;
            shadowOffsetY = offY;
            _shadowUserScale = userScale;
            MarkShadowDirty();
        }

        float offXScaled = MapShadowOffset(Mathf.Abs(shadowOffsetX)) * Mathf.Sign(shadowOffsetX);
        float offYScaled = MapShadowOffset(Mathf.Abs(shadowOffsetY)) * Mathf.Sign(shadowOffsetY);
        // The small z step places the shadow slightly behind the flag along local z.
        Vector3 offset = new Vector3(offXScaled * scaledWidth, offYScaled * scaledHeight, 0.005f);
        // A zero quaternion, as left by default struct values, is replaced with identity so the
        // rotation stays valid.
        Quaternion userRotation = ((_shadowUserRot.x == 0f && _shadowUserRot.y == 0f && _shadowUserRot.z == 0f && _shadowUserRot.w == 0f) ? Quaternion.identity : _shadowUserRot);
        shadowTransform.position = transform.position + offset;
        shadowTransform.rotation = transform.rotation * userRotation;
        shadowTransform.localScale = Vector3.Scale(baseLocalScale, _shadowUserScale);

        // Records exactly what was applied, so the next pass can tell manual edits apart from
        // these writes.
        lastShadowPosition = shadowTransform.position;
        lastShadowRotation = shadowTransform.rotation;
        lastShadowScale = shadowTransform.localScale;
        lastFlagScale = transform.lossyScale;
        lastFlagRotation = transform.rotation;
        shadowTransformSynced = true;

        SyncShadowHierarchy();
        SyncShadowSorting();
        UpdateShadowMaterial();
    }

    // 0 at the pinned edge, 1 at the free edge.
    private float GetFreeEdgeFactor(float widthPos, float heightPos)
    {
        // A pin on one side makes the opposite side free, so each case returns the distance from
        // the pin in 0..1. Any unknown value behaves like Left.
        float factor;
        switch (pinSide)
        {
            case PinSide.Left:
                factor = widthPos;
                break;
            case PinSide.Right:
                factor = 1f - widthPos;
                break;
            case PinSide.Top:
                factor = 1f - heightPos;
                break;
            case PinSide.Bottom:
                factor = heightPos;
                break;
            default:
                factor = widthPos;
                break;
        }
        return factor;
    }

    private void OnDestroy()
    {
        // Skipped when the scene itself is unloading, since the whole hierarchy goes away with it.
        if (!gameObject.scene.isLoaded)
        {
            return;
        }
        // Restore the original mesh and material before destroying the generated ones,
        // so the renderer never keeps a reference to a destroyed asset.
        if (meshRenderer != null && _originalMaterial != null && meshRenderer.sharedMaterial == clothMaterial)
        {
            meshRenderer.sharedMaterial = _originalMaterial;
        }
        if (meshFilter != null && _originalMesh != null && meshFilter.sharedMesh == flagMesh)
        {
            meshFilter.sharedMesh = _originalMesh;
        }
        // The generated mesh and the shadow object are always destroyed. The materials are
        // destroyed only when they were created at runtime rather than assigned as assets.
        SafeDestroy(flagMesh);
        SafeDestroy(shadowObject);
        shadowObject = null;
        if (shadowMaterial != null && shadowMaterial != _shadowMatAsset)
        {
            SafeDestroy(shadowMaterial);
        }
        if (clothMaterial != null && clothMaterial != _clothMatAsset)
        {
            SafeDestroy(clothMaterial);
        }
    }

    #region Nested Types

    /// <summary>
    /// Any value other than Candle is evaluated as a single sine in EvaluateGlowIntensity.
    /// </summary>
    public enum GlowPreset : int
    {
        Candle = 0,
        LightRay = 1,
    }

    /// <summary>
    /// The edge that stays fixed. GetFreeEdgeFactor measures the free distance from it.
    /// </summary>
    public enum PinSide : int
    {
        Left = 0,
        Right = 1,
        Top = 2,
        Bottom = 3,
    }

    /// <summary>
    /// Chooses which local axis carries the travelling wave and which one gets the bend.
    /// </summary>
    public enum WaveAxis : int
    {
        Horizontal = 0,
        Vertical = 1,
    }

    /// <summary>
    /// Per-frame values built by ComputeWaveParams and passed by reference into ComputeCurl.
    /// </summary>
    private struct WaveParams
    {
        public float WaveAmplitude;

        public float WaveOmega;

        public float FlowSpeed;

        /// <summary>
        /// Not an actual wavelength: it holds the mean of the flag's width and height, used as a
        /// size unit.
        /// </summary>
        public float WaveLength;

        /// <summary>
        /// Wind push in local units after the gust scaling, wobble and along-axis clamp.
        /// </summary>
        public Vector2 WindVector;

        public float JitterAmount;

        public float WrinkleSpeedScaled;

        public float LivelinessAmount;

        public float FlutterAmount;

        /// <summary>
        /// Curl angle amplitude in radians, 0 when depthCurl is off.
        /// </summary>
        public float CurlAmount;

        public float CurlFrequency;

        /// <summary>
        /// Rate at which the curl wave travels, in radians per second.
        /// </summary>
        public float ChainStrength;
    }

    /// <summary>
    /// Only Alpha allows the shadow object and the vertex-colour shading. The other modes also
    /// force glow strength to 0.
    /// </summary>
    public enum BlendMode : int
    {
        Alpha = 0,
        Additive = 1,
        Multiply = 2,
    }

    #endregion
}
