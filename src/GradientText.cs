/*
 * Colours text vertices with a vertical gradient: the lowest vertex gets bottomColor, the highest
 * gets topColor, and each one in between gets a blend in proportion to its height.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// UGUI Text渐变透明效果
/// </summary>
[AddComponentMenu("UI/Effects/GradientText")]
public class GradientText : BaseMeshEffect
    {
        [SerializeField] private Color32 topColor = Color.white;
        [SerializeField] private Color32 bottomColor = Color.black;

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive() || vh.currentVertCount == 0)
                return;

            List<UIVertex> vertexList = new List<UIVertex>();
            vh.GetUIVertexStream(vertexList);

            // The extremes are taken from the triangle stream, which repeats shared vertices but
            // holds the same positions as the vertices recoloured below.
            var bottomY = vertexList[0].position.y;
            var topY = vertexList[0].position.y;

            for (int i = 1; i < vertexList.Count; i++)
            {
                var y = vertexList[i].position.y;
                if (y > topY)
                {
                    topY = y;
                }
                else if (y < bottomY)
                {
                    bottomY = y;
                }
            }
            var height = topY - bottomY;

            UIVertex vertex = new UIVertex();
            for (int i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref vertex, i);
                // Example: with bottom -10, top 30 and a vertex at 10, the factor is (10 - -10) /
                // 40 = 0.5, an even mix of the two colours.
                vertex.color = Color32.Lerp(bottomColor, topColor, (vertex.position.y - bottomY) / height);
                vh.SetUIVertex(vertex, i);
            }
        }
    }
