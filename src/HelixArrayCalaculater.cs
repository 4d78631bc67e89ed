/*
 * Converts between grid coordinates and positions on a square spiral that starts at index 1 in the
 * centre and grows one ring at a time. Ring n (n >= 1) has side 2n+1, holds 8n cells and ends at
 * index (2n+1)² on the corner (n, n). Its first cell is (n, n-1), and the walk goes along x = n
 * with y decreasing, then along y = -n, up x = -n and back along y = n. GetIndex maps a coordinate
 * to its index through the ring's corner indices, and GetCoordinate reverses this with
 * GetLoopIndex, GetLoopSum and GetLoopCount; for ring 1: (1,0)=2, (1,-1)=3, (0,-1)=4, (-1,-1)=5,
 * (-1,0)=6, (-1,1)=7, (0,1)=8, (1,1)=9.
 */
using System;
using UnityEngine;

/// <summary>
/// 螺旋数组计算
/// </summary>
public static class HelixArrayCalaculater {
    /// <summary>
    /// 坐标转索引
    /// </summary>
    /// <param name="x">列</param>
    /// <param name="y">行</param>
    /// <returns>索引</returns>
    public static int GetIndex(int x, int y) {
        int nX = Math.Abs(x);
        int nY = Math.Abs(y);
        // The ring number is the larger of |x| and |y|; for example (2,-1) lies on ring 2, with
        // side 5 and end index 25.
        var nLoopIndex = Math.Max(nX, nY);
        int nEdgeCount = GetEdgeCount(nLoopIndex);
        int nEndIndex = nEdgeCount * nEdgeCount;
        // Each corner index is one side length (edgeCount - 1 cells) before the next; for ring 2
        // this gives 21, 17 and 13, which are returned below for the corners (-2,2), (-2,-2) and
        // (2,-2).
        int nLeftTopTurnIndex = nEndIndex - (nEdgeCount - 1);
        int nLeftBottomTurnIndex = nLeftTopTurnIndex - (nEdgeCount - 1);
        int nRightTopTurnIndex = nLeftBottomTurnIndex - (nEdgeCount - 1);

        var rightTopCoordinate = new WorldCoordinate(nLoopIndex, nLoopIndex);
        var leftTopCoordinate = new WorldCoordinate(-nLoopIndex, nLoopIndex);
        var leftBottomCoordinate = new WorldCoordinate(-nLoopIndex, -nLoopIndex);
        var rightBottomCoordinate = new WorldCoordinate(nLoopIndex, -nLoopIndex);
        // Diagonal cells are corners; (0,0) is the only diagonal cell with x == 0, and it maps to
        // 1.
        if (nX == nY) {
            if (x == 0) {
                return 1;
            }

            if (x > 0 && y > 0) {
                return nEndIndex;
            }
            if (x > 0 && y < 0) {
                return nRightTopTurnIndex;
            }
            if (x < 0 && y < 0) {
                return nLeftBottomTurnIndex;
            }
            if (x < 0 && y > 0) {
                return nLeftTopTurnIndex;
            }
        } else {
            if (nX > nY) {
                if (x > 0) {
                    // On the edge x = n the index counts back from the (n,-n) corner as y rises;
                    // for example (2,-1) gives 13 - 1 = 12.
                    return nRightTopTurnIndex - (y - rightBottomCoordinate.Y);
                }
                return nLeftTopTurnIndex - (leftTopCoordinate.Y - y);
            }
            if (y > 0) {
                return nEndIndex - (rightTopCoordinate.X - x);
            }
            return nLeftBottomTurnIndex - (x - leftBottomCoordinate.X);
        }
        // No (x, y) pair reaches this line: the four sign cases cover every nonzero diagonal, and
        // the edge branches always return.
        throw new IndexOutOfRangeException("should not go here.");
    }
    /// <summary>
    /// 索引转坐标
    /// </summary>
    /// <param name="index">索引</param>
    /// <returns>坐标</returns>
    public static WorldCoordinate GetCoordinate(int index) {
        WorldCoordinate coordinate;
        coordinate = new WorldCoordinate();
        int nLoopIndex = HelixArrayCalaculater.GetLoopIndex(index);
        if (nLoopIndex == 0) {
            return coordinate;
        }
        coordinate = GetResult(index, nLoopIndex);
        return coordinate;
    }

    /// <summary>
    /// 获取圈号
    /// </summary>
    /// <param name="index">索引</param>
    /// <returns>圈号</returns>
    public static int GetLoopIndex(int index) {
        // Inverts the ring end (2n+1)²: index 9 gives ceil(1) = 1, index 10 gives ceil(1.08) = 2,
        // and index 1 gives 0, which GetCoordinate treats as the centre.
        var temp = (Mathf.Sqrt(index) - 1) / 2;
        return Mathf.CeilToInt(temp);
    }
    /// <summary>
    /// 获取上一圈末尾的Index
    /// </summary>
    /// <param name="loopIndex">圈号</param>
    /// <returns>上一圈末尾的Index</returns>
    public static int GetLoopSum(int loopIndex) {
        // This is the index of the last cell on ring loopIndex; GetResult passes loopIndex - 1 to
        // get the number of cells before the current ring.
        return (2 * loopIndex + 1) * (2 * loopIndex + 1);
    }
    /// <summary>
    /// 获取当圈边长
    /// </summary>
    /// <param name="loopIndex">圈号</param>
    /// <returns>当圈边长</returns>
    public static int GetEdgeCount(int loopIndex) {
        return 2 * loopIndex + 1;
    }
    /// <summary>
    /// 获取当圈总数（不含上一圈）
    /// </summary>
    /// <param name="loopIndex">圈号</param>
    /// <returns>当圈总数（不含上一圈）</returns>
    public static int GetLoopCount(int loopIndex) {
        if (loopIndex == 0) {
            return 1;
        }
        // (2n+1)² - (2n-1)² = 8n cells on ring n.
        return loopIndex * 8;
    }
    private static WorldCoordinate GetResult(int index, int loopIndex) {
        WorldCoordinate result;
        result = new WorldCoordinate();
        int nLoopSum = GetLoopSum(loopIndex - 1);
        int nOffset = index - nLoopSum;
        int nLoopCount = GetLoopCount(loopIndex);
        if (nLoopCount <= 0) {
            return new WorldCoordinate();
        }

        // Integer division by 2n picks the edge. An offset of exactly 8n, the ring's last cell,
        // gives 4, which shares case 0 and produces the closing corner (n, n).
        int nLoopTurnCount = nOffset * 4 / nLoopCount;
        int nEdgeCount = (int)(nLoopCount * 0.25f);
        // Position along that edge; for example index 12 on ring 2 has offset 12 - 9 = 3, edge 0
        // and position 3, which gives (2, 2-3) = (2,-1).
        int nOffset2 = nOffset % nEdgeCount;

        switch (nLoopTurnCount) {
            case 0:
            case 4:
                result.X = loopIndex;
                result.Y = loopIndex - nOffset2;
                break;
            case 1:
                result.X = loopIndex - nOffset2;
                result.Y = -loopIndex;
                break;
            case 2:
                result.X = -loopIndex;

                result.Y = -loopIndex + nOffset2;
                break;
            case 3:
                result.X = -loopIndex + nOffset2;
                result.Y = loopIndex;
                break;
        }
        return result;
    }
}
