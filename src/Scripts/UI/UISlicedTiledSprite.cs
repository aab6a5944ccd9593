/*
 * Draws a nine-slice sprite whose four corners keep their size, while the border strips and the
 * center are filled with repeated copies of the atlas region instead of being stretched. OnFill
 * works out the slice boundaries in the widget's local unit space, where x runs from 0 to 1 and y
 * from 0 down to -1. It then emits quads through AddQuad, which appends to the caller's lists;
 * these are held in the four fields only while OnFill runs. Along each run, whole tiles are laid
 * first, and the last partial tile is clipped with its texture coordinates cut in proportion.
 */
using UnityEngine;

/// <summary>
/// Sliced sprite whose edges and center are tiled rather than stretched.
/// All vertices generated are written into the passed lists rather than the widget itself.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Sprite (SlicedTiled)")]
public class UISlicedTiledSprite : UISlicedSprite
{

    /// <summary>
    /// Borrowed references to the lists passed to OnFill. They are set at its start and nulled at
    /// its end, so AddQuad only works while OnFill runs.
    /// </summary>
    BetterList<Vector3> m_verts;
    BetterList<Vector2> m_uvs;
    BetterList<Vector2> m_uvs2;
    BetterList<Color32> m_cols;

    /// <summary>
    /// Each call adds exactly four entries to each of the four lists, so vertices, UVs, highlight
    /// values and colours stay index-aligned.
    /// </summary>
    void AddQuad(float x0, float y0, float x1, float y1, float u0, float v0, float u1, float v1)
    {
        m_verts.Add(new Vector3(x1, y0, 0));
        m_verts.Add(new Vector3(x1, y1, 0));
        m_verts.Add(new Vector3(x0, y1, 0));
        m_verts.Add(new Vector3(x0, y0, 0));
        m_uvs.Add(new Vector2(u1, v0));
        m_uvs.Add(new Vector2(u1, v1));
        m_uvs.Add(new Vector2(u0, v1));
        m_uvs.Add(new Vector2(u0, v0));
        m_uvs2.Add(new Vector2(highlight, 0));
        m_uvs2.Add(new Vector2(highlight, 0));
        m_uvs2.Add(new Vector2(highlight, 0));
        m_uvs2.Add(new Vector2(highlight, 0));
        // Every vertex gets the widget colour with its alpha scaled by the panel alpha, and
        // premultiplied when the atlas expects premultiplied alpha.
        Color c = color;
        c.a *= mPanel.alpha;
        Color32 col = atlas.premultipliedAlpha ? NGUITools.ApplyPMA(c) : c;
        m_cols.Add(col);
        m_cols.Add(col);
        m_cols.Add(col);
        m_cols.Add(col);
    }

    public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Vector2> uvs2, BetterList<Color32> cols)
    {
        Texture tex = mainTexture;
        // When the inner and outer rects are equal there is no border to slice, so the plain
        // sliced fill is used, as it is when there is no texture.
        if ((mOuterUV == mInnerUV) || !tex)
        {
            base.OnFill(verts, uvs, uvs2, cols);
            return;
        }

        m_verts = verts;
        m_uvs = uvs;
        m_uvs2 = uvs2;
        m_cols = cols;

        Vector2[] corners = new Vector2[4];
        Vector2[] uvs3 = new Vector2[4];

        // The outer rectangle spans (0,0) to (1,-1) until the pivot checks below widen it for
        // borders that exceed the widget size.
        corners[0] = Vector2.zero;
        corners[1] = Vector2.zero;
        corners[2] = new Vector2(1f, -1f);
        corners[3] = new Vector2(1f, -1f);

        float pt = atlas.pixelSize;

        // Border widths in UV units times pixel size; b and t are taken as inner minus outer on y.
        float l = (mInnerUV.xMin - mOuterUV.xMin) * pt;
        float r = (mOuterUV.xMax - mInnerUV.xMax) * pt;
        float b = (mInnerUV.yMax - mOuterUV.yMax) * pt;
        float t = (mOuterUV.yMin - mInnerUV.yMin) * pt;

        Vector3 scale = cachedTransform.localScale;

        // Negative scales are clamped to zero before being used as divisors.
        scale.x = Mathf.Max(0f, scale.x);
        scale.y = Mathf.Max(0f, scale.y);

        Vector2 quadSize = new Vector2(scale.x / tex.width, scale.y / tex.height);

        // Border sizes as fractions of the widget. For example, l = 0.1 UV on a 256-pixel texture
        // with pt = 1 gives 25.6 pixels, and a scale.x of 100 gives uvi0.x = 0.256.
        Vector2 uvi0 = new Vector2(l / quadSize.x, b / quadSize.y);
        Vector2 uvi1 = new Vector2(r / quadSize.x, t / quadSize.y);

        UIWidget.Pivot placement = pivot;

        // With a right pivot, borders wider than the widget overflow to the left, so the right
        // edge stays at 1. For example, a border sum of 1.2 gives corners at -0.2 and 1.
        if (placement == UIWidget.Pivot.Right ||
            placement == UIWidget.Pivot.TopRight ||
            placement == UIWidget.Pivot.BottomRight)
        {
            corners[0].x = Mathf.Min(0f, 1f - (uvi1.x + uvi0.x));
            corners[1].x = corners[0].x + uvi0.x;
            corners[2].x = corners[0].x + Mathf.Max(uvi0.x, 1f - uvi1.x);
            corners[3].x = corners[0].x + Mathf.Max(uvi0.x + uvi1.x, 1f);
        }
        else
        {
            // Otherwise the left edge stays at 0 and overflow goes right. corners[2] never falls
            // before corners[1], so the middle collapses to zero width instead of going negative.
            corners[1].x = uvi0.x;
            corners[2].x = Mathf.Max(uvi0.x, 1f - uvi1.x);
            corners[3].x = Mathf.Max(uvi0.x + uvi1.x, 1f);
        }

        // Same scheme on y, where down is negative. Bottom pivots keep the bottom edge at -1.
        if (placement == UIWidget.Pivot.Bottom ||
            placement == UIWidget.Pivot.BottomLeft ||
            placement == UIWidget.Pivot.BottomRight)
        {
            corners[0].y = Mathf.Max(0f, -1f - (uvi1.y + uvi0.y));
            corners[1].y = corners[0].y + uvi0.y;
            corners[2].y = corners[0].y + Mathf.Min(uvi0.y, -1f - uvi1.y);
            corners[3].y = corners[0].y + Mathf.Min(uvi0.y + uvi1.y, -1f);
        }
        else
        {
            corners[1].y = uvi0.y;
            corners[2].y = Mathf.Min(uvi0.y, -1f - uvi1.y);
            corners[3].y = Mathf.Min(uvi0.y + uvi1.y, -1f);
        }

        // UV corners: outer top-left, inner top-left, inner bottom-right, outer bottom-right.
        uvs3[0] = new Vector2(mOuterUV.xMin, mOuterUV.yMax);
        uvs3[1] = new Vector2(mInnerUV.xMin, mInnerUV.yMax);
        uvs3[2] = new Vector2(mInnerUV.xMax, mInnerUV.yMin);
        uvs3[3] = new Vector2(mOuterUV.xMax, mOuterUV.yMin);

        // The four corner pieces are drawn at fixed size: top-left, top-right, bottom-left,
        // bottom-right.
        AddQuad(corners[0].x, corners[0].y, corners[1].x, corners[1].y, uvs3[0].x, uvs3[0].y, uvs3[1].x, uvs3[1].y);
        AddQuad(corners[2].x, corners[0].y, corners[3].x, corners[1].y, uvs3[2].x, uvs3[0].y, uvs3[3].x, uvs3[1].y);
        AddQuad(corners[0].x, corners[2].y, corners[1].x, corners[3].y, uvs3[0].x, uvs3[2].y, uvs3[1].x, uvs3[3].y);
        AddQuad(corners[2].x, corners[2].y, corners[3].x, corners[3].y, uvs3[2].x, uvs3[2].y, uvs3[3].x, uvs3[3].y);

        // Middle
        float middleW = (corners[2].x - corners[1].x) * scale.x / pt;
        float middleH = (corners[2].y - corners[1].y) * scale.y / pt;

        float texTotalW = (uvs3[2].x - uvs3[1].x) * tex.width;
        float texTotalH = (uvs3[2].y - uvs3[1].y) * tex.height;

        // One tile's size in local units: the inner region's pixel size times pt, over the scale.
        // The y values are negative because texture y steps downward here.
        float tileW = texTotalW / scale.x * pt;
        float tileH = texTotalH / scale.y * pt;

        // The number of whole tiles that fit. For example, a middle of 0.644 with a tile width of
        // 0.3 gives 2.
        int quadsX = (int)Mathf.Floor(middleW / texTotalW);
        int quadsY = (int)Mathf.Floor(middleH / texTotalH);

        float uvdpw = tileW;
        float vstpw = corners[1].x;
        float vendpw = corners[1].x + uvdpw;

        // Whole tiles for the top and bottom border strips, walking right from the end of the left
        // border.
        for (int ix = 0; ix < quadsX; ++ix)
        {
            AddQuad(vstpw, corners[0].y, vendpw, corners[1].y, uvs3[1].x, uvs3[0].y, uvs3[2].x, uvs3[1].y);
            AddQuad(vstpw, corners[2].y, vendpw, corners[3].y, uvs3[1].x, uvs3[2].y, uvs3[2].x, uvs3[3].y);
            vstpw = vendpw;
            vendpw += uvdpw;
        }

        // The overshooting last tile is cut at corners[2].x, and its U is cut in proportion.
        // Continuing the example, 0.856 to 0.9 keeps (0.044/0.3) of the inner U span.
        if (vendpw > corners[2].x)
        {
            float vs = corners[2].x;
            float uss = uvs3[1].x + (uvs3[2].x - uvs3[1].x) * (vs - vstpw) / (vendpw - vstpw);
            AddQuad(vstpw, corners[0].y, vs, corners[1].y, uvs3[1].x, uvs3[0].y, uss, uvs3[1].y);
            AddQuad(vstpw, corners[2].y, vs, corners[3].y, uvs3[1].x, uvs3[2].y, uss, uvs3[3].y);
        }


        // Left and right border strips walk downward, so the overshoot test below uses < instead
        // of >.
        float uvdph = tileH;
        float vstph = corners[1].y;
        float vendph = corners[1].y + uvdph;

        for (int iy = 0; iy < quadsY; ++iy)
        {
            AddQuad(corners[0].x, vstph, corners[1].x, vendph, uvs3[0].x, uvs3[1].y, uvs3[1].x, uvs3[2].y);
            AddQuad(corners[2].x, vstph, corners[3].x, vendph, uvs3[2].x, uvs3[1].y, uvs3[3].x, uvs3[2].y);

            vstph = vendph;
            vendph += uvdph;
        }

        if (vendph < corners[2].y)
        {
            float vs = corners[2].y;
            float uss = uvs3[1].y + (uvs3[2].y - uvs3[1].y) * (vs - vstph) / (vendph - vstph);
            AddQuad(corners[0].x, vstph, corners[1].x, vs, uvs3[0].x, uvs3[1].y, uvs3[1].x, uss);
            AddQuad(corners[2].x, vstph, corners[3].x, vs, uvs3[2].x, uvs3[1].y, uvs3[3].x, uss);
        }

        // The center is filled row by row, with whole tiles plus a clipped last column in each
        // row.
        vstph = corners[1].y;
        vendph = corners[1].y + uvdph;

        for (int iy = 0; iy < quadsY; ++iy)
        {
            vstpw = corners[1].x;
            vendpw = corners[1].x + uvdpw;
            for (int ix = 0; ix < quadsX; ++ix)
            {
                AddQuad(vstpw, vstph, vendpw, vendph, uvs3[1].x, uvs3[1].y, uvs3[2].x, uvs3[2].y);
                vstpw = vendpw;
                vendpw += uvdpw;
            }
            if (vendpw > corners[2].x)
            {
                float vs = corners[2].x;
                float us = uvs3[1].x + (uvs3[2].x - uvs3[1].x) * (vs - vstpw) / (vendpw - vstpw);
                AddQuad(vstpw, vstph, vs, vendph, uvs3[1].x, uvs3[1].y, us, uvs3[2].y);
            }

            vstph = vendph;
            vendph += uvdph;
        }


        // The partial bottom row takes a V cut in proportion, and its final cell is clipped on
        // both axes.
        if (vendph < corners[2].y)
        {
            float vs = corners[2].y;
            float vs2 = uvs3[1].y + (uvs3[2].y - uvs3[1].y) * (vs - vstph) / (vendph - vstph);

            vstpw = corners[1].x;
            vendpw = corners[1].x + uvdpw;
            for (int ix = 0; ix < quadsX; ++ix)
            {
                AddQuad(vstpw, vstph, vendpw, vs, uvs3[1].x, uvs3[1].y, uvs3[2].x, vs2);
                vstpw = vendpw;
                vendpw += uvdpw;
            }
            if (vendpw > corners[2].x)
            {
                float vs1 = corners[2].x;
                float us = uvs3[1].x + (uvs3[2].x - uvs3[1].x) * (vs1 - vstpw) / (vendpw - vstpw);
                AddQuad(vstpw, vstph, vs1, vs, uvs3[1].x, uvs3[1].y, us, vs2);
            }
        }

        // The references are dropped so the caller's lists are not kept after the fill.
        m_verts = null;
        m_uvs = null;
        m_uvs2 = null;
        m_cols = null;
    }
}
