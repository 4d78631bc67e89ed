/*
 * Clips a straight path against the diamond whose corners are in vertexs and returns where along
 * the path it enters and leaves, as fractions of the path's length. CalcPathPercent first rejects
 * paths whose bounding box misses the diamond's box. It then tests each of the four edges:
 * CrossCheck finds proper crossings, GetPoint locates them, and isPointOnLine catches a path that
 * runs through a corner. Fractions are measured on x, or on y when the path is vertical.
 */
using UnityEngine;

public class PathTimeCalaculater {

    public const int MIN_X = 576;
    public const int MAX_X = 704;
    public const int MIN_Y = 1214;
    public const int MAX_Y = 1342;
    public const int MID_X = 640;
    public const int MID_Y = 1278;

    private const int LINE_COUNT = 4;

    /// <summary>
    /// Corners go right, top, left, bottom. Edge i runs from startPoints[i] to endPoints[i], so
    /// each corner starts exactly one edge and the last edge closes back to corner 0.
    /// </summary>
    public static Vector2[] vertexs = new [] {
            new Vector2(704, 1278),new Vector2(640, 1214),
            new Vector2(576, 1278),new Vector2(640, 1342)
    };
    private static int[] startPoints = new int[] { 0, 1, 2, 3 };
    private static int[] endPoints = new int[] { 1, 2, 3, 0 };

    //返回0-1的路线的百分比和总距离与原距离的比例
    public static float[] CalcPathPercent(int s1x, int s1y, int e2x, int e2y) {

        // Every slot starts at 1, so a path that misses the diamond, or hits no edge, returns {1,
        // 1, 1}; rt[2] ends as 1 on every path.
        float[] rt = new float[3];
        rt[0] = rt[1] = rt[2] = 1;

        Vector2 p1 = new Vector2(s1x, s1y);
        Vector2 p2 = new Vector2(e2x, e2y);

        if (!AreaCheck(p1, p2))
        {
            return rt;
        }

        Vector2[] points = new Vector2[2];
        int pointCount = 0;

        for (int i = 0; i < LINE_COUNT; i++)
        {
            Vector2 q1 = vertexs[startPoints[i]];
            Vector2 q2 = vertexs[endPoints[i]];

            Vector2 v1 = q1 - p1;
            Vector2 v2 = q1 - p2;

            Vector2 vp1 = p1 - q1;
            Vector2 vp2 = p1 - q2;
            Vector2 vq = p2 - p1;
            Vector2 vp = q2 - q1;

            // A corner lying on the path makes a cross product zero, so both edges meeting there
            // fail CrossCheck; the else branch then counts that corner once, through the edge it
            // starts. Example: path (500,1278)-(780,1278) records corners (704,1278) and
            // (576,1278).
            if (CrossCheck(v1, v2, vp1, vp2, vq, vp))
            {
                points[pointCount++] = GetPoint(p1, p2, vertexs[startPoints[i]], vertexs[endPoints[i]]);
                if (pointCount >= 2)
                {
                    break;
                }
            }
            else
            {
                if (isPointOnLine(q1, p1, p2))
                {
                    points[pointCount++] = q1;
                }
            }
        }

        switch (pointCount)
        {
            case 1:
                //朝上，下走计算
                if (p1.x != p2.x)
                {
                    rt[0] = (points[0].x - p1.x) / (p2.x - p1.x);
                }
                else
                {
                    rt[0] = (points[0].y - p1.y) / (p2.y - p1.y);
                }
                rt[1] = rt[2] = 1;
                break;
            // The hit nearer to p1 goes to rt[0] and the farther one to rt[1]. For the example
            // path divX is 1/280, so rt[0] = 76/280 ≈ 0.271 and rt[1] = 204/280 ≈ 0.729.
            case 2:
                float divX = 1 / (p2.x - p1.x);
                //朝上，下走计算
                if (p1.x != p2.x)
                {
                    if (Mathf.Abs(points[0].x - p1.x) < Mathf.Abs(points[1].x - p1.x))
                    {
                        rt[0] = (points[0].x - p1.x) * divX;
                        rt[1] = (points[1].x - p1.x) * divX;
                    }
                    else
                    {
                        rt[0] = (points[1].x - p1.x) * divX;
                        rt[1] = (points[0].x - p1.x) * divX;
                    }
                }
                else
                {
                    float divY = 1 / (p2.y - p1.y);
                    if (Mathf.Abs(points[0].y - p1.y) < Mathf.Abs(points[1].y - p1.y))
                    {
                        rt[0] = (points[0].y - p1.y) * divY;
                        rt[1] = (points[1].y - p1.y) * divY;
                    }
                    else
                    {
                        rt[0] = (points[1].y - p1.y) * divY;
                        rt[1] = (points[0].y - p1.y) * divY;
                    }
                }
                rt[2] = 1;
                break;
        }
        return rt;
    }

    //矩形的一条对角线和两个点的矩形相交的情况认为是相交
    //就是有部分的共线
    private static bool AreaCheck(Vector2 p1, Vector2 p2) {
        // The comparisons are strict, so a path whose box only touches the diamond's box is
        // rejected, for example one whose larger x is exactly 576.
        return (Mathf.Min(p1.x, p2.x) < MAX_X
                && Mathf.Max(p1.x, p2.x) > MIN_X
                && Mathf.Min(p1.y, p2.y) < MAX_Y
                && Mathf.Max(p1.y, p2.y) > MIN_Y);
    }

    //数学方法判断点是否在线段上
    private static bool isPointOnLine(Vector2 p, Vector2 p1, Vector2 p2) {
        // A zero cross product means p is collinear with the path. The box test and the endpoint
        // checks then require it strictly between the endpoints.
        return VectorCross(p - p1, p - p2) == 0 && p != p1 && p != p2 && InArea(p, Mathf.Min(p1.x, p2.x), Mathf.Max(p1.x, p2.x)
                , Mathf.Min(p1.y, p2.y), Mathf.Max(p1.y, p2.y));
    }

    /// <summary>
    /// Inclusive bounds. Here top is the smaller y and bottom the larger y.
    /// </summary>
    private static bool InArea(Vector2 p, float left, float right, float top, float bottom) {
        return p.x >= left && p.x <= right && p.y >= top && p.y <= bottom;
    }

    //数据结构方法判断两条线段是否相交
    private static bool CrossCheck(Vector2 v1, Vector2 v2, Vector2 v3, Vector2 v4, Vector2 vp, Vector2 vq) {
        // The path's ends must lie strictly on opposite sides of the edge's line, and the edge's
        // ends strictly on opposite sides of the path's line. Touching or collinear cases give a
        // zero product and fail.
        return CheckAngle(v1, v2, vq) < 0 && CheckAngle(v3, v4, vp) < 0;
    }

    //数学方法求交点
    public static Vector2 GetPoint(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2) {
        // Solves both line equations b·x - a·y = c by Cramer's rule, where (a, b) is each
        // segment's direction. opValue is zero only for parallel lines.
        double x1 = p1.x, y1 = p1.y, x2 = p2.x, y2 = p2.y;
        double x3 = q1.x, y3 = q1.y, x4 = q2.x, y4 = q2.y;
        double a1 = x2 - x1, b1 = y2 - y1, a2 = x4 - x3, b2 = y4 - y3;
        double c1 = (y2 - y1) * x1 + (x1 - x2) * y1, c2 = (y4 - y3) * x3 + (x3 - x4) * y3;
        double opValue = GetDeterminantValue(a1, b1, a2, b2);
        double x = GetDeterminantValue(a1, c1, a2, c2);
        double y = GetDeterminantValue(b1, c1, b2, c2);
        return new Vector2((float)(x / opValue), (float)(y / opValue));
    }

    private static double CheckAngle(Vector2 v1, Vector2 v2, Vector2 v0) {
        // Negative when v1 and v2 lie on opposite sides of v0, and zero when either is collinear
        // with it.
        return VectorCross(v1, v0) * VectorCross(v2, v0);
    }

    private static double VectorCross(Vector2 v1, Vector2 v2) {
        return (double)v1.x * (double)v2.y - (double)v1.y * (double)v2.x;
    }

    private static double GetDeterminantValue(double a11, double a12, double a21, double a22) {
        return a11 * a22 - a12 * a21;
    }
}
