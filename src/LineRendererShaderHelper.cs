/*
 * Each frame, in edit mode as well as play mode, this passes the total length of a LineRenderer's
 * polyline to its material as _LineLength through a MaterialPropertyBlock and applies orderInLayer
 * as the sorting order. The block is made once from the renderer's current properties and then
 * updated each frame, so the material asset itself is never changed.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(LineRenderer))]
public class LineRendererShaderHelper : MonoBehaviour
{
    public int orderInLayer;

    private LineRenderer lr;
    private MaterialPropertyBlock block;

    private void Update()
    {
        // Cached lazily inside Update so it also works in the editor.
        if (lr == null)
            lr = GetComponent<LineRenderer>();

        if (block == null)
        {
            block = new MaterialPropertyBlock(); 
            lr.GetPropertyBlock(block);
        }


        block.SetFloat("_LineLength", GetLineRendererLength(lr));
        lr.SetPropertyBlock(block);

        lr.sortingOrder = orderInLayer;
    }

    static float GetLineRendererLength(LineRenderer lineRenderer)
    {
        Vector3[] positions = new Vector3[lineRenderer.positionCount];
        lineRenderer.GetPositions(positions);
        float ret = 0f;
        // Adds the lengths of consecutive segments, e.g. points (0,0,0), (3,4,0), (3,4,2) give 5 +
        // 2 = 7; fewer than two points give 0.
        for (int i = 0; i < positions.Length - 1; i++)
        {
            ret += Vector3.Distance(positions[i + 1], positions[i]);
        }

        return ret;
    }
}
