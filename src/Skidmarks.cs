using UnityEngine;

/// <summary>
/// Skid marks of one wheel: a ring buffer of mark sections, each joined to the section before it
/// (lastIndex) unless lastIndex is -1. The marks are drawn with the renderer's material.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class Skidmarks : MonoBehaviour
{
    public int MaxMarks = 1024;
    public float MarkWidth = 0.275f;
    public float GroundOffset = 0.02f;
    public float MinDistance = 0.1f;

    public class MarkSection
    {
        public Vector3 Position;
        public Vector3 Normal;
        public float Intensity;
        public int LastIndex;
    }

    public MarkSection[] Sections;
    private int _markIndex;

    private void Awake()
    {
        Sections = new MarkSection[MaxMarks];
    }

    /// <summary>
    /// Adds a section at pos and returns its index for the next call; a section closer than
    /// MinDistance to the one it joins is skipped and the old index returned.
    /// </summary>
    public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex)
    {
        if (intensity > 1f)
            intensity = 1f;
        else if (intensity < 0f)
            return -1;

        if (lastIndex >= 0 && Sections[lastIndex] != null && (pos - Sections[lastIndex].Position).sqrMagnitude < MinDistance * MinDistance)
            return lastIndex;

        int index = _markIndex;
        Sections[index] = new MarkSection
        {
            Position = pos + normal * GroundOffset,
            Normal = normal,
            Intensity = intensity,
            LastIndex = lastIndex
        };
        _markIndex = (_markIndex + 1) % MaxMarks;
        return index;
    }

    public void SetSkidMarkColor(Material material)
    {
        GetComponent<MeshRenderer>().material = material;
    }
}
