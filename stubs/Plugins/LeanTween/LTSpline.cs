// Stand-in for the LeanTween plug-in's spline path (plain C#, no Unity): a Catmull-Rom curve whose
// first and last points are only control points, so the path runs from points[1] to points[n-2].
// With fewer than four points the ends are doubled, so the path runs through every point.
// Travel along it is at constant speed (arc length measured by sampling).
using System.Collections.Generic;
using UnityEngine;

internal sealed class LTSpline
{
    const int SamplesPerSegment = 24;
    readonly Vector3[] m_pts;
    readonly List<float> m_lengths = new List<float>();   // cumulative length at each sample
    readonly List<Vector3> m_samples = new List<Vector3>();

    public LTSpline(Vector3[] points)
    {
        if (points == null || points.Length == 0) points = new[] { Vector3.zero };
        if (points.Length < 4)
        {
            var padded = new List<Vector3> { points[0] };
            padded.AddRange(points);
            padded.Add(points[points.Length - 1]);
            if (padded.Count < 4) padded.Add(points[points.Length - 1]);
            points = padded.ToArray();
        }
        m_pts = points;
        int segments = m_pts.Length - 3;
        float total = 0f;
        Vector3 prev = Segment(0, 0f);
        m_samples.Add(prev);
        m_lengths.Add(0f);
        for (int s = 0; s < segments; s++)
            for (int i = 1; i <= SamplesPerSegment; i++)
            {
                Vector3 p = Segment(s, i / (float)SamplesPerSegment);
                total += Vector3.Distance(prev, p);
                m_samples.Add(p);
                m_lengths.Add(total);
                prev = p;
            }
    }

    public float Length { get { return m_lengths[m_lengths.Count - 1]; } }

    Vector3 Segment(int s, float t)
    {
        Vector3 p0 = m_pts[s], p1 = m_pts[s + 1], p2 = m_pts[s + 2], p3 = m_pts[s + 3];
        float t2 = t * t, t3 = t2 * t;
        return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
    }

    /// <summary>The point at the given share (0..1, clamped) of the path's length.</summary>
    public Vector3 Point(float ratio)
    {
        if (ratio <= 0f) return m_samples[0];
        if (ratio >= 1f || Length <= 0f) return m_samples[m_samples.Count - 1];
        float d = ratio * Length;
        int lo = 0, hi = m_lengths.Count - 1;
        while (hi - lo > 1)
        {
            int mid = (lo + hi) / 2;
            if (m_lengths[mid] < d) lo = mid; else hi = mid;
        }
        float span = m_lengths[hi] - m_lengths[lo];
        float f = span <= 0f ? 0f : (d - m_lengths[lo]) / span;
        return Vector3.LerpUnclamped(m_samples[lo], m_samples[hi], f);
    }
}
