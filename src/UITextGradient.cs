/*
 * Tints each vertex of a UI graphic with a two-color gradient whose direction follows m_angle,
 * multiplying the vertex's existing color.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Text Gradient")]
public class UITextGradient : BaseMeshEffect
{
    public Color m_color1 = Color.white;
    public Color m_color2 = Color.white;
    [Range(-180, 180)]
    public float m_angle = 0;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!enabled)
            return;

        var rect = graphic.rectTransform.rect;
        var dir = UIGradientUtils.RotationDir(m_angle);

        var localPositionMatrix = UIGradientUtils.LocalPositionMatrix(new Rect(0, 0, 1, 1), dir);

        UIVertex vertex = default(UIVertex);
        for (int i = 0; i < vh.currentVertCount; i++)
        {
            vh.PopulateUIVertex(ref vertex, i);
            // The reference position repeats every four vertices, so each quad gets the whole
            // gradient; a localPos.y of 0 gives m_color2 and 1 gives m_color1.
            var pos = UIGradientUtils.VerticePositions[i % 4];
            var localPos = localPositionMatrix * pos;

            vertex.color *= Color.Lerp(m_color2, m_color1, localPos.y);

            vh.SetUIVertex(vertex, i);
        }
    }
}
