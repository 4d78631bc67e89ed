using System.Collections;
using UnityEngine;

/// <summary>
/// CR路径点
/// </summary>
public class V3 {
    public Vector3 d;

    public V3(Vector3 v) { d = v; }
}

/// <summary>
/// CR路径
/// </summary>
public class CRSpline {
    public ArrayList vp = new ArrayList();

    float delta_t;

    /// <summary>
    /// 构造函数
    /// </summary>
    public CRSpline() {
        delta_t = 0.0f;
    }

    /// <summary>
    /// Catmull-Rom basis for local t in [0,1]: the four weights always sum to 1, and at t=0 the
    /// result is p2, at t=1 it is p3.
    /// </summary>
    Vector3 Eq(float t, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4) {
        float t2 = t * t;
        float t3 = t2 * t;
        float a1 = 0.5f * (-t3 + 2.0f * t2 - t);
        float a2 = 0.5f * (3.0f * t3 - 5.0f * t2 + 2.0f);
        float a3 = 0.5f * (-3.0f * t3 + 4.0f * t2 + t);
        float a4 = 0.5f * (t3 - t2);
        return p1 * a1 + p2 * a2 + p3 * a3 + p4 * a4;
    }
    /// <summary>
    /// 加一个控制点
    /// </summary>
    /// <param name="v">控制点位置</param>
    public void AddSplinePoint(Vector3 v) {
        vp.Add(new V3(v));               // add a new point to the spline
        // Segments are equal slices of [0,1], one per point. With 4 points delta_t is 0.25. At
        // least one point must be added before interpolating.
        delta_t = 1.0f / vp.Count;  // recompute the spline interval
    }
    /// <summary>
    /// 获取t时点在CR曲线中的位置
    /// </summary>
    /// <param name="t">当前时间</param>
    /// <returns>位置</returns>
    public Vector3 GetInterpolatedSplinePoint(float t) {
        // Example with 4 points and t=0.6: p=2, so the indices are 1,2,3,3 (the last is clamped)
        // and lt=(0.6-0.5)/0.25=0.4.
        int p = (int)(t / delta_t);
        int p0 = p - 1;
        // Each index is clamped to [0, Count-1], so the end segments repeat the first or last
        // point instead of reading past the list.
        if (p0 < 0) p0 = 0; else if (p0 >= vp.Count - 1) p0 = vp.Count - 1;
        int p1 = p + 0;
        if (p1 < 0) p1 = 0; else if (p1 >= vp.Count - 1) p1 = vp.Count - 1;
        int p2 = p + 1;
        if (p2 < 0) p2 = 0; else if (p2 >= vp.Count - 1) p2 = vp.Count - 1;
        int p3 = p + 2;
        if (p3 < 0) p3 = 0; else if (p3 >= vp.Count - 1) p3 = vp.Count - 1;

        // Position inside the current segment, rescaled to 0..1 for Eq.
        float lt = (t - delta_t * (float)p) / delta_t;
        return Eq(lt, (vp[p0] as V3).d, (vp[p1] as V3).d, (vp[p2] as V3).d, (vp[p3] as V3).d);
    }
    /// <summary>
    /// 获取控制点数量
    /// </summary>
    /// <returns>控制点数量</returns>
    public int GetNumPoints() {
        return vp.Count;
    }
    /// <summary>
    /// 获取第n控制点位置
    /// </summary>
    /// <param name="n">n</param>
    /// <returns>控制点位置</returns>
    public Vector3 GetNthPoint(int n) {
        return (vp[n] as V3).d;
    }
}
