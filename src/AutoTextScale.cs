/*
 * Keeps text within a reference width by scaling the transform instead of the mesh. Each time the
 * mesh is rebuilt, a rect at least as wide as the width stored at Awake is scaled down by the
 * ratio of the two widths; a narrower rect is reset to the uniform Scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoTextScale : BaseMeshEffect
{
    public float Scale;

    public float width;
    public bool Horizontal;
    public bool Vertical;

    protected override void Awake()
    {
        if (width == 0)
        {
            width = GetComponent<RectTransform>().rect.width;
            Scale = transform.localScale.x;
        }
    }

    public override void ModifyMesh(VertexHelper helper)
    {
        if (Horizontal)
        {
            float maxWidth = GetComponent<RectTransform>().rect.width;
            if (maxWidth >= width)
            {
                // Example: stored width 200, rect now 400 and Scale 1 give s 0.5, so the x scale
                // becomes 0.5 (and y too if Vertical).
                float s = width / maxWidth;
                float x = s * Scale;
                float y = Scale;
                if (Vertical)
                {
                    y = s * Scale;
                }

                transform.localScale = new Vector3(x, y, 1);
            }
            else
            {
                transform.localScale = Vector3.one * Scale;
            }
        }
    }
}
