/*
 * Draws a rounded-corner glow band around the inside edge of its rect and animates it. Show and
 * Hide set a flag that Update follows. Update drives a fade progress that both scales the band's
 * size and multiplies a slow breathing alpha on an optional CanvasGroup, and it switches the
 * object off once fully faded. The band's tint is blended toward the waiting colour through a
 * private copy of the assigned material. OnPopulateMesh rebuilds the band geometry from the
 * current scale whenever Update marks the vertices dirty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StoryInterfaceAutoReaderGlow : Graphic
{
    #region Fields & Properties

    /// <summary>
    /// 外边缘宽度
    /// </summary>
    public float borderThickness = 104;

    /// <summary>
    /// 圆角半径
    /// </summary>
    public float cornerRadius = 72;

    /// <summary>
    /// 淡入耗时
    /// </summary>
    public float fadeInTime = 0.4f;
    /// <summary>
    /// 淡出耗时
    /// </summary>
    public float fadeOutTime = 0.6f;

    /// <summary>
    /// 律动周期
    /// </summary>
    public float breathePeriod = 3;
    /// <summary>
    /// 律动下限
    /// </summary>
    public float breatheAlphaMin = 0.096f;
    /// <summary>
    /// 律动上限
    /// </summary>
    public float breatheAlphaMax = 0.224f;

    /// <summary>
    /// 等待用户输入时的颜色
    /// </summary>
    public Color waitingColor = new Color(0.902f, 0.271f, 0.165f, 1.000f);
    /// <summary>
    /// Progress per second toward the waiting colour; 2 means a full blend in 0.5 s.
    /// </summary>
    public float waitingColorTransitionSpeed = 2.0f;
    /// <summary>
    /// Replaced by the material's own _Color once the material copy is made.
    /// </summary>
    private Color startColor = Color.white;

    private Material dynamicMaterial = null;

    /// <summary>
    /// Maps a sine in [-1, 1] onto [0, 1] as 0.5 + 0.5 * sin.
    /// </summary>
    private const float TARGET = 0.5f;

    private bool show;
    private bool isWaitingForUserInput;
    private bool meshErrorLogged;
    private float colorTransProgress;
    private float initProgress;
    private float scale;
    private float breathe;
    private float time;
    private CanvasGroup canvasGroup;
    #endregion

    #region Internal Methods

    protected override void Awake()
    {
        base.Awake();
        // Keeps this full-screen overlay from being hit by the UI raycaster.
        raycastTarget = false;

        // Without a CanvasGroup the fade and breathing do not change alpha; only the size and
        // colour animate.
        canvasGroup = GetComponent<CanvasGroup>();
        if (null != canvasGroup)
            canvasGroup.alpha = 0.000f;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (null != dynamicMaterial)
            Destroy(dynamicMaterial);
    }

    #endregion

    private void Update()
    {
        if (false == Application.isPlaying)
            return;

        if (show)
            initProgress = Mathf.MoveTowards(initProgress, 1.000f, 0.0000f < fadeInTime ? Time.deltaTime / fadeInTime : 1);
        else
        {
            initProgress = Mathf.MoveTowards(initProgress, 0.000f, 0.0000f < fadeOutTime ? Time.deltaTime / fadeOutTime : 1);
            // A fully faded glow deactivates itself, and Show is what turns it back on.
            if (initProgress <= 0.000f)
            {
                if (null != canvasGroup)
                    canvasGroup.alpha = 0.000f;

                gameObject.SetActive(false);
                return;
            }
        }
        // Sine ease-out, so a half-finished fade already gives 0.707 of full size.
        float zoomProgress = Mathf.Sin(initProgress * Mathf.PI * 0.5f);
        // Rebuilding only on change avoids regenerating the mesh every frame once the fade has
        // settled.
        if (false == Mathf.Approximately(zoomProgress, scale))
        {
            scale = zoomProgress;
            SetVerticesDirty();
        }
        time += Time.deltaTime;
        // The phase shift starts each cycle at the minimum; with the defaults the target swings
        // from 0.096 at t=0 to 0.224 at 1.5 s and back by 3 s.
        float breatheFactor = breatheAlphaMin + (breatheAlphaMax - breatheAlphaMin) * (TARGET + TARGET * Mathf.Sin(time / breathePeriod * Mathf.PI * 2 - Mathf.PI * 0.5f));
        // Limiting change to 0.5 per second makes breathe ramp up from 0 after a reset instead of
        // popping to the target.
        breathe = Mathf.MoveTowards(breathe, breatheFactor, Time.deltaTime * 0.5f);
        if (null != canvasGroup)
            canvasGroup.alpha = initProgress * breathe;

        float colorProgress = isWaitingForUserInput ? 1.000f : 0.000f;
        // Once the blend reaches its target, the material is no longer touched each frame.
        if (false == Mathf.Approximately(colorProgress, colorTransProgress))
        {
            colorTransProgress = Mathf.MoveTowards(colorTransProgress, colorProgress, Time.deltaTime * waitingColorTransitionSpeed);

            if (null != dynamicMaterial)
                dynamicMaterial.SetColor("_Color", Color.Lerp(startColor, waitingColor, colorTransProgress));
        }
    }

    /// <summary>
    /// Update eases the colour toward the new state rather than switching it at once.
    /// </summary>
    public void SetWaitingForUserInput(bool aaf)
    {
        isWaitingForUserInput = aaf;
    }

    public void Hide()
    {
        show = false;
    }

    public void Show()
    {
        // Each Show starts in the normal colour and blends back only if waiting is set again.
        isWaitingForUserInput = false;

        // Breathing and colour restart only from a fully hidden state, so showing again during a
        // fade-out continues smoothly from the current values.
        if (false == gameObject.activeSelf)
        {
            time = 0;
            breathe = 0;
            colorTransProgress = 0;

            if (null != dynamicMaterial)
                dynamicMaterial.SetColor("_Color", startColor);
        }

        EnsureDynamicMaterial();

        show = true;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Copies the assigned material once and uses the copy, so colour changes stay off the shared
    /// asset. Outside play mode, or with no material assigned, no copy is made and the colour never
    /// changes.
    /// </summary>
    private void EnsureDynamicMaterial()
    {
        if (null != dynamicMaterial || false == Application.isPlaying)
            return;

        if (null != material)
        {
            dynamicMaterial = new Material(material);
            startColor = dynamicMaterial.GetColor("_Color");
            material = dynamicMaterial;
        }
    }

    /// <summary>
    /// A geometry error leaves an empty mesh instead of a broken one, and it is logged only once
    /// for the life of this component.
    /// </summary>
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
        try
        {
            PopulateBorderMesh(vh);
        }
        catch (Exception e)
        {
            vh.Clear();
            if (false == meshErrorLogged)
            {
                meshErrorLogged = true;
                GameUtils.LogException3(e);
            }
        }
    }

    private void PopulateBorderMesh(VertexHelper vh)
    {
        Rect RectTransform = GetPixelAdjustedRect();
        float minHalfSide = Mathf.Min(RectTransform.width, RectTransform.height) * 0.5f;

        // Thickness is kept between 0.01 and half the shorter side, and the radius gets what
        // remains. For a 1920×1080 rect at full scale: half side 540, thickness 104, radius 72, so
        // the inner corners sit 176 in from each edge.
        float scaledBorderThickness = Mathf.Clamp(borderThickness * scale, 0.01f, minHalfSide);
        float scaledRadius = Mathf.Clamp(cornerRadius * scale, 0, minHalfSide - scaledBorderThickness); //由边框粗度截断
        float scaledDistance = scaledBorderThickness + scaledRadius;

        //准备顶点数据
        UIVertex simpleVert = UIVertex.simpleVert;
        // uv0.x is 0 on the rect edge and 1 on the inner line of the band, giving a coordinate
        // across its width.
        simpleVert.color = color;

        Vector2[] outerCorners = new Vector2[] {
            new Vector2(RectTransform.xMin, RectTransform.yMin),//左下 0
            new Vector2(RectTransform.xMax, RectTransform.yMin),//右下 1
            new Vector2(RectTransform.xMax, RectTransform.yMax),//右上 2
            new Vector2(RectTransform.xMin, RectTransform.yMax) //左上 3
        };

        Vector2[] innerCorners = new Vector2[] {
            new Vector2(RectTransform.xMin + scaledDistance, RectTransform.yMin + scaledDistance), //左下 0
            new Vector2(RectTransform.xMax - scaledDistance, RectTransform.yMin + scaledDistance), //右下 1
            new Vector2(RectTransform.xMax - scaledDistance, RectTransform.yMax - scaledDistance), //右上 2
            new Vector2(RectTransform.xMin + scaledDistance, RectTransform.yMax - scaledDistance)  //左上 3
        };

        // 角部分的起始角度
        float[] beginningAngles = new float[] {
            180,
            270,
            0,
            90
        };

        //计算顶点 & 填装网格
        for (int i = 0; i < 4; ++i)
        {
            Vector2 outerCorner = outerCorners[i];
            Vector2 innerCorner = innerCorners[i];

            // Each corner is a fan around the outer corner: one point on each adjacent edge level
            // with the arc's ends, then the arc itself.
            Vector2 outerToInnerH = i == 0 || i == 3 ? new Vector2(RectTransform.xMin, innerCorner.y) : new Vector2(RectTransform.xMax, innerCorner.y);
            Vector2 outerToInnerV = i == 0 || i == 1 ? new Vector2(innerCorner.x, RectTransform.yMin) : new Vector2(innerCorner.x, RectTransform.yMax);

            // On corners 1 and 3 the arc starts on the vertical-offset side, so the two edge
            // points swap to keep the first and last fan triangles beside the arc's matching ends.
            if (i == 1 || i == 3)
            {
                Vector2 temp = outerToInnerH;
                outerToInnerH = outerToInnerV;
                outerToInnerV = temp;
            }

            int vertexIndexBase = vh.currentVertCount;

            simpleVert.position = outerCorner;
            simpleVert.uv0 = new Vector2(0, 0);
            vh.AddVert(simpleVert);//0

            simpleVert.position = outerToInnerH;
            vh.AddVert(simpleVert);//1

            simpleVert.position = outerToInnerV;
            vh.AddVert(simpleVert);//2

            // Nine points cover 90° in 11.25° steps, starting at that corner's angle in
            // beginningAngles.
            for (int n = 0; n <= 8; ++n)
            {
                float angle = (beginningAngles[i] + 90f * n / 8f) * Mathf.Deg2Rad;
                simpleVert.position = innerCorner + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * scaledRadius;
                simpleVert.uv0 = new Vector2(1, 0);
                vh.AddVert(simpleVert);//3-11
            }

            // The first triangle closes the gap from the first edge point to the arc start, and
            // the last closes the arc end to the second edge point.
            vh.AddTriangle(vertexIndexBase + 0, vertexIndexBase + 1, vertexIndexBase + 3);
            for (int n = 0; n < 8; ++n)
            {
                vh.AddTriangle(vertexIndexBase + 0, vertexIndexBase + 3 + n, vertexIndexBase + 4 + n);
            }
            vh.AddTriangle(vertexIndexBase + 0, vertexIndexBase + 3 + 8, vertexIndexBase + 2);
        }

        // The straight sides are quads between neighbouring corners. vertsTrac and vertsTrac2 are
        // the two ends on the rect edge, and tran2 shifts them inward by the thickness.
        Vector2[] vertsTrac = new Vector2[] { //相邻顶点连线
            new Vector2(RectTransform.xMin + scaledDistance, RectTransform.yMin),//左下 0->下
            new Vector2(RectTransform.xMax, RectTransform.yMin + scaledDistance),//右下 1->右
            new Vector2(RectTransform.xMax - scaledDistance, RectTransform.yMax),//右上 2->上
            new Vector2(RectTransform.xMin, RectTransform.yMax - scaledDistance) //左上 3->左
        };

        Vector2[] vertsTrac2 = new Vector2[] { //相邻顶点连线
            new Vector2(RectTransform.xMax - scaledDistance, RectTransform.yMin),//左下 0->下
            new Vector2(RectTransform.xMax, RectTransform.yMax - scaledDistance),//右下 1->右
            new Vector2(RectTransform.xMin + scaledDistance, RectTransform.yMax),//右上 2->上
            new Vector2(RectTransform.xMin, RectTransform.yMin + scaledDistance) //左上 3->左
        };

        Vector2[] tran2 = new Vector2[] { //偏移
            new Vector2(0, scaledBorderThickness),
            new Vector2(-scaledBorderThickness, 0),
            new Vector2(0, -scaledBorderThickness),
            new Vector2(scaledBorderThickness, 0)
        };

        for (int i = 0; i < 4; ++i)
        {
            int vertexIndexBase = vh.currentVertCount;

            simpleVert.position = vertsTrac[i];
            simpleVert.uv0 = new Vector2(0, 0);
            vh.AddVert(simpleVert); // 0 4 8 12
            simpleVert.position = vertsTrac2[i];
            vh.AddVert(simpleVert); // 1 5 9 13

            simpleVert.position = vertsTrac2[i] + tran2[i];
            simpleVert.uv0 = new Vector2(1, 0);
            vh.AddVert(simpleVert); // 2 6 10 14
            simpleVert.position = vertsTrac[i] + tran2[i];
            vh.AddVert(simpleVert); // 3 7 11 15

            // Two triangles per side make the quad from its two edge points and their inward
            // copies.
            vh.AddTriangle(vertexIndexBase + 0, vertexIndexBase + 1, vertexIndexBase + 2);
            vh.AddTriangle(vertexIndexBase + 0, vertexIndexBase + 2, vertexIndexBase + 3);
        }
    }
}
