/*
 * A Text subclass that does its own best-fit sizing. It tries font sizes from resizeTextMaxSize
 * down to resizeTextMinSize until every character is visible. OnPopulateMesh calls _UseFitSettings
 * first, so cachedTextGenerator holds the final layout. It then copies those vertices, scaled to
 * canvas units and snapped to the pixel grid, into quads.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextEx : Text
{
    void _UseFitSettings()
    {
        var settings = GetGenerationSettings(rectTransform.rect.size);
        // Built-in best fit is turned off so that only the loop below picks the size.
        settings.resizeTextForBestFit = false;
        if (!resizeTextForBestFit)
        {
            cachedTextGenerator.PopulateWithErrors(text, settings, gameObject);
            return;
        }
        int min = resizeTextMinSize;
        var textLen = text.Length;

        // Example: with max 20, min 10, and text that first fits at 16, sizes 20 down to 17 are
        // generated and discarded. If no size fits, the generator keeps the layout made at the
        // minimum size.
        for (int i = resizeTextMaxSize; i >= min; --i)
        {
            settings.fontSize = i;
            cachedTextGenerator.PopulateWithErrors(text, settings, gameObject);//真正的修改文本参数一个地方，效果为错误则填写参数，保证正确后可以返回正确后的参数信息
            // Equality means no character was cut off by the rect at this size.
            if (cachedTextGenerator.characterCountVisible == textLen)
            {
                break;
            }
        }
    }
    readonly UIVertex[] _tmpVerts = new UIVertex[4];
    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        if (null == font) return;
        // Suppresses font texture rebuild callbacks while the mesh is being built.
        m_DisableFontTextureRebuiltCallback = true;
        _UseFitSettings();
        var verts = cachedTextGenerator.verts;
        float unitsPerPixel = 1 / pixelsPerUnit;//layout系统布局中修改目标宽度，得到的宽度除以scale是实际的显示宽度，如果是复杂嵌套实际宽度要取层级最小的scale
        int vertCount = verts.Count;

        if (vertCount <= 0)
        {
            toFill.Clear();
            return;
        }

        var roundingOffset = new Vector2(verts[0].position.x, verts[0].position.y) * unitsPerPixel;
        // This offset moves the first vertex onto a pixel boundary. It is added to every vertex,
        // so the whole text shifts together.
        roundingOffset = PixelAdjustPoint(roundingOffset) - roundingOffset;
        toFill.Clear();
        if (roundingOffset != Vector2.zero)
        {
            for (int i = 0; i < vertCount; ++i)
            {
                // Vertices come four per glyph; i & 3 cycles 0 to 3, and each full quad is emitted
                // when the index reaches 3.
                int tempVertsIndex = i & 3;
                _tmpVerts[tempVertsIndex] = verts[i];
                _tmpVerts[tempVertsIndex].position *= unitsPerPixel;
                _tmpVerts[tempVertsIndex].position.x += roundingOffset.x;
                _tmpVerts[tempVertsIndex].position.y += roundingOffset.y;
                if (tempVertsIndex == 3)
                    toFill.AddUIVertexQuad(_tmpVerts);
            }
        }
        else
        {
            for (int i = 0; i < vertCount; ++i)
            {
                int tempVertsIndex = i & 3;
                _tmpVerts[tempVertsIndex] = verts[i];
                _tmpVerts[tempVertsIndex].position *= unitsPerPixel;
                if (tempVertsIndex == 3)
                    toFill.AddUIVertexQuad(_tmpVerts);
            }
        }
        m_DisableFontTextureRebuiltCallback = false;
    }
}
