using System.Collections;
using UnityEngine;

/// <summary>
/// XY
/// </summary>
internal class V2 {
    public float x;
    public float y;

    public V2(float _x, float _y) {
        x = _x; y = _y;
    }
}

/// <summary>
/// 包络线类型
/// </summary>
internal class EnvelopeGraph {
    ArrayList mItems = new ArrayList();
    CRSpline mSpline;
    /// <summary>
    /// 构造函数
    /// </summary>
    public EnvelopeGraph() {
    }
    /// <summary>
    /// 添加点
    /// </summary>
    /// <param name="item">点</param>
    public void AddItem(Vector2 item) {
        mItems.Add(new V2(item.x, item.y));
    }
    /// <summary>
    /// 设置插值曲面
    /// </summary>
    /// <param name="spline">插值曲面</param>
    public void SetSpline(CRSpline spline) {
        mSpline = spline;
    }
    /// <summary>
    /// 获取x坐标为time的y对应value
    /// </summary>
    /// <param name="time">横坐标值</param>
    /// <returns>y对应value</returns>
    public float GetValue(float time) {
        // 取某个区间
        for (int i = 0; i < mItems.Count - 1; i ++) {
            V2 left = mItems[i] as V2;
            V2 right = mItems[i + 1] as V2;
            if (time >= left.x && time <= right.x) {
                // 从left/right中插值
                float t = Utils.GraphLerp(left.x, right.x, left.y, right.y, time);
                // 应用到Spline中
                if (mSpline != null) {
                    // The lerped value is used as the spline parameter, and only the x of the
                    // resulting point is returned.
                    t = mSpline.GetInterpolatedSplinePoint(t).x;
                }
                return t;
            }
        }
        return 0;
    }
}
