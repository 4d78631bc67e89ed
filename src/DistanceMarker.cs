/*
 * Points an arrow from a UI frame toward the player's city and shows the distance. SetPosition
 * takes the given position relative to the city's pixel position. It hides both arrows when that
 * offset lies inside the frame, or when the game mode doesn't match whether the city sits in a pit
 * world. Otherwise it places one arrow on the frame edge, turns it along the offset and passes it
 * the scaled length.
 */
using UnityEngine;


public class DistanceMarker : MonoBehaviour
{
	public UIWidget m_Frame;
	public DistanceMarkerArrow[] m_Arrow;
	public float m_Factor = 1;
	private Vector3 m_LocalPosition;


	public void SetPosition(DynamicMapData mapData,  Vector3 position)
	{
		Coordinate loc = PlayerData.inst.playerCityData.cityLocation;
		Vector3 worldPosition = mapData.ConvertTileKXYToPixelPosition(loc);

		position.z = 0.0f;
		worldPosition.z = 0.0f;

		// z is zeroed on both points first, so the offset and its length stay in the plane;
		// m_Factor scales both the inside-frame test and the reported distance.
		m_LocalPosition = m_Factor * (worldPosition - position);

		Bounds bounds = m_Frame.CalculateBounds();

		bool disableDistanceMarker = false;
		if(GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode)
		{
			if(MapUtils.IsPitWorld(PlayerData.inst.CityData.Location.K))
			{
				disableDistanceMarker = true;
			}
		}

		if(GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PitMode)
		{
			if(!MapUtils.IsPitWorld(PlayerData.inst.CityData.Location.K))
			{
				disableDistanceMarker = true;
			}
		}

		if (disableDistanceMarker || bounds.Contains (m_LocalPosition))
		{
			m_Arrow[0].gameObject.SetActive(false);
			m_Arrow[1].gameObject.SetActive(false);
		}
		else
		{
			int index = SelectArrowIndex(m_LocalPosition);
			m_Arrow[index].gameObject.SetActive(true);
			m_Arrow[1-index].gameObject.SetActive(false);

			Ray ray = new Ray (bounds.center, - m_LocalPosition);
			float distance = 0.0f;
			if (bounds.IntersectRay (ray, out distance))
			{
				Vector3 point = ray.GetPoint(distance);
				m_Arrow[index].transform.localPosition = point;
			}

			m_Arrow[index].transform.localRotation = Quaternion.LookRotation (m_LocalPosition, Vector3.back);

			m_Arrow[index].SetDistance(m_LocalPosition.magnitude);
		}
	}

	private static int SelectArrowIndex(Vector3 direction)
	{
		// Negative x selects arrow 1 and anything else arrow 0, so m_Arrow needs at least two
		// entries.
		return direction.x < 0 ? 1 : 0;
	}
}
