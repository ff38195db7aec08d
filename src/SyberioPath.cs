using UnityEngine;

/// <summary>
/// The AI's racing line: a closed loop through the SyberioPathNode children of this object, in
/// child order, the last node leading back to the first.
/// </summary>
public class SyberioPath : MonoBehaviour
{
    private SyberioPathNode[] nodes = null;

    /// <summary>
    /// Collects the nodes on first use.
    /// </summary>
    public SyberioPathNode[] CheckAndGetPathway()
    {
        if (null == nodes)
        {
            nodes = GetComponentsInChildren<SyberioPathNode>();
        }

        return nodes;
    }

    /// <summary>
    /// Finds the point of the loop closest to position. With a node given, only the segment into
    /// that node and the two after it are searched, so a search continues from its last result.
    /// </summary>
    /// <param name="node">In: the hint, or null to search the whole loop. Out: the node the found
    /// segment flows towards.</param>
    /// <param name="point">The closest point; left as it is if the path has no segment.</param>
    /// <param name="direction">The direction of the found segment.</param>
    /// <returns>Thrust from 0 to 1 for a throttle: 1 when the next segment goes straight on, 0 when
    /// it turns through 90 degrees or more.</returns>
    public float FindClosestPointOnPath(Vector3 position, ref SyberioPathNode node, ref Vector3 point, ref Vector3 direction)
    {
        CheckAndGetPathway();
        int count = nodes.Length;
        if (count < 2)
        {
            return 0.0f;
        }

        int first = 0;
        int span = count;
        int hint = System.Array.IndexOf(nodes, node);
        if (hint >= 0)
        {
            first = hint - 1 + count;
            span = 3;
        }

        int best = -1;
        float bestSqrDist = float.MaxValue;
        for (int s = 0; s < span; ++s)
        {
            int i = (first + s) % count;
            Vector3 a = nodes[i].transform.position;
            Vector3 ab = nodes[(i + 1) % count].transform.position - a;
            float t = Mathf.Clamp01(Vector3.Dot(position - a, ab) / ab.sqrMagnitude);
            Vector3 candidate = a + ab * t;
            float sqrDist = (position - candidate).sqrMagnitude;
            if (sqrDist < bestSqrDist)
            {
                bestSqrDist = sqrDist;
                best = i;
                point = candidate;
                direction = ab.normalized;
            }
        }

        node = nodes[(best + 1) % count];
        Vector3 nextDirection = (nodes[(best + 2) % count].transform.position - node.transform.position).normalized;
        return Mathf.Clamp01(Vector3.Dot(direction, nextDirection));
    }

    /// <summary>
    /// Chooses the node to steer for: without a node, the end of the segment closest to position;
    /// then the next node for as long as futurePosition lies past the chosen one along the way
    /// into it. Always leaves a node when the path has two or more.
    /// </summary>
    public void GetTarget(Vector3 position, Vector3 futurePosition, ref SyberioPathNode node)
    {
        CheckAndGetPathway();
        int count = nodes.Length;
        int index = System.Array.IndexOf(nodes, node);
        if (index < 0)
        {
            Vector3 point = position;
            Vector3 direction = Vector3.forward;
            node = null;
            FindClosestPointOnPath(position, ref node, ref point, ref direction);
            index = System.Array.IndexOf(nodes, node);
            if (index < 0)
            {
                return;
            }
        }

        for (int steps = 0; steps < count; ++steps)
        {
            Vector3 nodePosition = nodes[index].transform.position;
            Vector3 into = nodePosition - nodes[(index - 1 + count) % count].transform.position;
            if (Vector3.Dot(futurePosition - nodePosition, into) <= 0.0f)
            {
                break;
            }

            index = (index + 1) % count;
        }

        node = nodes[index];
    }
}
