using System.Collections.Generic;
using UnityEngine;

namespace SimplePath
{
    /// <summary>
    /// A point of a way point graph and the points one can walk to straight from it.
    /// </summary>
    public class WayPoint : MonoBehaviour
    {
        public List<WayPoint> neighbors = new List<WayPoint>();
    }
}
