/*
 * A beam between two minions: SetMinions registers it with both, then draws a line and sets a
 * matching edge collider between points 0.5 above each. DestroyShield unregisters it from both
 * before destroying it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossTwoShield2 : MonoBehaviour
{
    private BossTwoMinion2 startMinion;
    private BossTwoMinion2 endMinion;

    public void SetMinions(BossTwoMinion2 start, BossTwoMinion2 end)
    {
        startMinion = start;
        startMinion.ConnectedShields.Add(this);
        endMinion = end;
        endMinion.ConnectedShields.Add(this);

        LineRenderer _LineRenderer = GetComponent<LineRenderer>();
        EdgeCollider2D _edgeColider2D = GetComponent<EdgeCollider2D>();
        _LineRenderer.SetPosition(0, start.transform.position + (Vector3.up * 0.5f));
        _LineRenderer.SetPosition(1, end.transform.position + (Vector3.up * 0.5f));
        Vector2[] points = new Vector2[2];
        points[0] = start.transform.position + (Vector3.up * 0.5f);
        points[1] = end.transform.position + (Vector3.up * 0.5f);
        _edgeColider2D.points = points;
    }

    public void DestroyShield()
    {
        // Removing it from both lists lets the minion's destroy loop shrink its list to empty.
        startMinion.ConnectedShields.Remove(this);
        endMinion.ConnectedShields.Remove(this);
        Destroy(gameObject);
    }
}
