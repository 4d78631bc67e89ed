using UnityEngine;

namespace SimplePath
{
    /// <summary>
    /// The paths troops walk along in the city: the way points under this object and their links.
    /// </summary>
    public class WayPointGraph : MonoBehaviour
    {
        public WayPoint[] Points
        {
            get { return GetComponentsInChildren<WayPoint>(); }
        }
    }
}
