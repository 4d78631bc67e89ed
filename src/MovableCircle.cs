/*
 * Pooled selection circle whose click reports the owning building, or else the owning plot, and
 * whose sprite tint marks the candidate or selected state.
 */
using UnityEngine;
using System;

public class MovableCircle : MonoBehaviour, IRecycle
{
    public Action<GameObject> onCircleClicked;

    public enum CircleState
    {
        Candidate,
        Selected
    }

    public void Selected()
    {
        if ( onCircleClicked != null ) {
			// A BuildingController parent takes precedence; a plot is tried only when none exists,
			// and nothing fires when neither is found.
			BuildingController building = GetComponentInParent<BuildingController>();
			if (null == building) {
				CityPlotController plot = GetComponentInParent<CityPlotController>();
				if (null != plot) {
					onCircleClicked(plot.gameObject);
				}
			} else {
				onCircleClicked(building.gameObject);
			}
        }
    }

    public void SetState(CircleState cs) 
    {
        SpriteRenderer r = this.GetComponent<SpriteRenderer>();
        switch(cs) 
        {
            case CircleState.Candidate:
                r.color = new Color(181.0f / 255, 254.0f / 255, 106.0f / 255);
                break;
            case CircleState.Selected:
                r.color = new Color(1.0f, 38.0f / 255, 16.0f / 255);
                break;
        }
    }

#region IRecycle implementation

	public void OnInitialize()
	{
	}

	public void OnFinalize ()
	{
        // Dropping the listener on recycle keeps a reused circle from calling a previous owner's
        // handler.
        onCircleClicked = null;
	}

	#endregion
}
