using System.Collections.Generic;
using UnityEngine;

namespace SimplePath
{
    /// <summary>
    /// Finds the way from one place to another along a way point graph.
    /// </summary>
    public static class GraphManager
    {
        /// <summary>
        /// The points to walk through from start to end: start, the shortest chain of linked way
        /// points from the one nearest start to the one nearest end, then end. Without a way
        /// through the graph the walk goes straight.
        /// </summary>
        public static List<Vector3> Search(WayPointGraph graph, Vector3 start, Vector3 end)
        {
            List<Vector3> path = new List<Vector3>();
            path.Add(start);
            WayPoint[] points = graph != null ? graph.Points : new WayPoint[0];
            WayPoint from = Nearest(points, start);
            WayPoint to = Nearest(points, end);
            if (from != null && to != null)
            {
                List<WayPoint> chain = ShortestChain(from, to);
                if (chain != null)
                {
                    for (int i = 0; i < chain.Count; i++)
                        path.Add(chain[i].transform.position);
                }
            }
            path.Add(end);
            return path;
        }

        private static WayPoint Nearest(WayPoint[] points, Vector3 position)
        {
            WayPoint nearest = null;
            float best = float.MaxValue;
            for (int i = 0; i < points.Length; i++)
            {
                float distance = (points[i].transform.position - position).sqrMagnitude;
                if (distance < best)
                {
                    best = distance;
                    nearest = points[i];
                }
            }
            return nearest;
        }

        /// <summary>
        /// Dijkstra over the links, by distance; null when to cannot be reached from from.
        /// </summary>
        private static List<WayPoint> ShortestChain(WayPoint from, WayPoint to)
        {
            Dictionary<WayPoint, float> cost = new Dictionary<WayPoint, float>();
            Dictionary<WayPoint, WayPoint> previous = new Dictionary<WayPoint, WayPoint>();
            List<WayPoint> open = new List<WayPoint>();
            cost[from] = 0;
            open.Add(from);
            while (open.Count > 0)
            {
                WayPoint current = open[0];
                for (int i = 1; i < open.Count; i++)
                {
                    if (cost[open[i]] < cost[current])
                        current = open[i];
                }
                open.Remove(current);
                if (current == to)
                    break;
                for (int i = 0; i < current.neighbors.Count; i++)
                {
                    WayPoint next = current.neighbors[i];
                    if (next == null)
                        continue;
                    float nextCost = cost[current] + Vector3.Distance(current.transform.position, next.transform.position);
                    float known;
                    if (!cost.TryGetValue(next, out known) || nextCost < known)
                    {
                        cost[next] = nextCost;
                        previous[next] = current;
                        if (!open.Contains(next))
                            open.Add(next);
                    }
                }
            }
            if (!cost.ContainsKey(to))
                return null;
            List<WayPoint> chain = new List<WayPoint>();
            for (WayPoint p = to; p != null; p = previous.ContainsKey(p) ? previous[p] : null)
                chain.Insert(0, p);
            return chain;
        }
    }
}
