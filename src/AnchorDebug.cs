/*
 * Draws a dark red gizmo sphere here, sized by local x-scale.
 */
using UnityEngine;

public class AnchorDebug : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.darkRed;
        Gizmos.DrawSphere(transform.position, 0.07f * transform.localScale.x);
    }
}
