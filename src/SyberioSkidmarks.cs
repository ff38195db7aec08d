/*
 * Records tire skid marks in a fixed ring of maxMarks sections and rebuilds one mesh from them
 * after any change. AddSkidMark stores a point, links it to the caller's previous point and
 * returns an absolute mark number that the caller passes back next time, so each strip is a chain
 * of sections joined by lastIndex. A section whose lastIndex is -1 starts a strip and draws
 * nothing; every other section draws one quad from its predecessor's edges to its own. LateUpdate
 * turns the live links into quads, skipping links whose predecessor slot has been reused.
 */
using UnityEngine;

public class SyberioSkidmarks : MonoBehaviour
{
    public SyberioContactParticleSystem DefaultContactParticleSystem;

    public int maxMarks = 64;
    public float groundOffset = 0.02f;
    public float minDistanceSqr = 0.1f;
    public float minIntensity = 0.3f;
    public float intensityScale = 1f;
    int indexShift = 0;
    int numMarks = 0;

    private class MarkSection
    {
        public int lastIndex;
        public Vector3 pos = Vector3.zero;
        public Vector3 posl = Vector3.zero;
        public Vector3 posr = Vector3.zero;
        public float intensity;
    };

    /// <summary>
    /// Slots are addressed by absolute mark number modulo maxMarks, so new marks overwrite the
    /// oldest ones.
    /// </summary>
    private MarkSection[] skidmarks;
    private Vector3[] vertices;
    private Color[] colors;
    private Vector2[] uvs;
    private int[] triangles;
    private bool updated = false;
    /// <summary>
    /// Starts at -1 so the first rebuild always allocates the buffers, even for zero sections.
    /// </summary>
    private int allocatedSegmentCount = -1;

    void Awake()
    {
        skidmarks = new MarkSection[maxMarks];
        for (int i = 0; i < maxMarks; i++)
            skidmarks[i] = new MarkSection();

        // A MeshFilter must be present; LateUpdate writes into its mesh.
        if (((MeshFilter)GetComponent(typeof(MeshFilter))).mesh == null)
            ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh = new Mesh();
    }

    public int AddSkidMark(Vector3 pos, Vector3 normal, ref float intensity, int lastIndex, float markWidth)
    {
        if (QualitySettings.currentLevel == QualityLevel.Fastest) return -1;

        // intensity is a ref, so the caller sees the scaled value clamped to 1. Example: 0.25 at
        // scale 1 stays below the 0.3 minimum, so no mark is made and -1 returns; passed back as
        // lastIndex, that starts a new strip.
        if (( intensity *= intensityScale ) > 1)
            intensity = 1;
        if (intensity < minIntensity)
            return -1;

        MarkSection curr = null;
        bool isExtension = false;
        var thisIndex = numMarks;
        // A point closer than minDistanceSqr, a squared distance, to the previous one moves that
        // section instead of adding a new one, unless the previous one starts its strip. The moved
        // section keeps its number and its predecessor.
        if (lastIndex != -1)
        {
            curr = skidmarks[lastIndex % maxMarks];
            if (curr.lastIndex != -1 && (curr.pos - pos).sqrMagnitude < minDistanceSqr)
            {
                isExtension = true;
                thisIndex = lastIndex;
                lastIndex = curr.lastIndex;
            }
        }

        if (!isExtension)
        {
            // Example: with maxMarks 64, mark number 70 lands in slot 6.
            curr = skidmarks[numMarks % maxMarks];
            ++numMarks;
        }

        // Raising the point along the normal by groundOffset keeps the mark just above the
        // surface.
        curr.pos = pos + normal * groundOffset;
        curr.intensity = intensity;
        curr.lastIndex = lastIndex;

        if (lastIndex != -1)
        {
            MarkSection last = skidmarks[lastIndex % maxMarks];
            Vector3 dir = curr.pos - last.pos;
            // side is perpendicular to both the step and the normal, so the strip's width runs
            // across the travel direction within the surface plane.
            Vector3 side = Vector3.Cross(dir, normal).normalized;
            curr.posl = curr.pos + side * markWidth * 0.5f;
            curr.posr = curr.pos - side * markWidth * 0.5f;
            if (last.lastIndex == -1)
            {
                // second point of the line, must set initial direction
                last.posl = curr.pos + side * markWidth * 0.5f;
                last.posr = curr.pos - side * markWidth * 0.5f;
            }
        }

        updated = true;

        // Returns the absolute number, not the slot, so LateUpdate can tell whether the
        // predecessor is still in the ring.
        return thisIndex;
    }

    void LateUpdate()
    {
        // The mesh is rebuilt only in frames where AddSkidMark stored a point.
        if (!updated) return;
        updated = false;

        int endIndex = (numMarks < maxMarks) ? numMarks : maxMarks;

        // Count how many MarkSections are still active
        int markSectionCount = 0;
        // A link is drawn only if its predecessor number is at least numMarks - maxMarks. Example:
        // with 64 slots and 70 marks, a section linked to mark 5 is skipped because slot 5 now
        // holds mark 69.
        int firstMarkToShow = numMarks - maxMarks;
        for (int i = 0; i < endIndex; i++)
            if (skidmarks[i].lastIndex != -1 && skidmarks[i].lastIndex >= firstMarkToShow)
                ++markSectionCount;

        // Buffers are reallocated only when the section count changes, since every mesh array must
        // match that count exactly.
        if (markSectionCount != allocatedSegmentCount)
        {
            allocatedSegmentCount = markSectionCount;
            vertices = new Vector3[allocatedSegmentCount * 4];
            colors = new Color[allocatedSegmentCount * 4];
            uvs = new Vector2[allocatedSegmentCount * 4];
            triangles = new int[allocatedSegmentCount * 6];
        }

        // Regenerate the mesh.
        markSectionCount = 0;
        for (int i = 0; i < endIndex; i++)
        {
            if (skidmarks[i].lastIndex != -1 && skidmarks[i].lastIndex >= firstMarkToShow)
            {
                var curr = skidmarks[i];
                var last = skidmarks[curr.lastIndex % maxMarks];

                // Each quad runs from the predecessor's left and right edges to this section's
                // edges. It is colored black, with alpha set to each end's intensity, and its UVs
                // span 0 to 1 across and along it.
                vertices[markSectionCount * 4] = last.posl;
                vertices[markSectionCount * 4 + 1] = last.posr;
                vertices[markSectionCount * 4 + 2] = curr.posl;
                vertices[markSectionCount * 4 + 3] = curr.posr;

                colors[markSectionCount * 4] = new Color(0,0,0, last.intensity);
                colors[markSectionCount * 4 + 1] = new Color(0, 0, 0, last.intensity);
                colors[markSectionCount * 4 + 2] = new Color(0, 0, 0, curr.intensity);
                colors[markSectionCount * 4 + 3] = new Color(0,0,0, curr.intensity);

                uvs[markSectionCount * 4] = new Vector2(0, 0);
                uvs[markSectionCount * 4 + 1] = new Vector2(1, 0);
                uvs[markSectionCount * 4 + 2] = new Vector2(0, 1);
                uvs[markSectionCount * 4 + 3] = new Vector2(1, 1);

                // The quad's two triangles are (0,2,1) and (2,3,1); this order sets which side
                // faces forward.
                triangles[markSectionCount * 6 + 0] = markSectionCount * 4 + 0;
                triangles[markSectionCount * 6 + 2] = markSectionCount * 4 + 1;
                triangles[markSectionCount * 6 + 1] = markSectionCount * 4 + 2;

                triangles[markSectionCount * 6 + 3] = markSectionCount * 4 + 2;
                triangles[markSectionCount * 6 + 5] = markSectionCount * 4 + 1;
                triangles[markSectionCount * 6 + 4] = markSectionCount * 4 + 3;

                markSectionCount++;
            }
        }
        Mesh mesh = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh;
        // Clearing first lets a smaller vertex array be assigned while the old triangles still
        // refer to higher indices.
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.colors = colors; 
        mesh.triangles = triangles;
    }
}
