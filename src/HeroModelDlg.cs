/*
 * Spawns the hero model under the spin transform, moves it and all its children to the UI3D layer,
 * and keeps its HeroEquipments component.
 */
using UnityEngine;

public class HeroModelDlg : MonoBehaviour
{
	public GameObject heroOrg;
	public Transform heroSpin;
	private HeroEquipments _heroEquipments = null;

	private bool _refreshed = false;
	public bool Refreshed { set
		{
			_refreshed = value;
			// Setting Refreshed to false triggers Refresh; setting it to true only stores the
			// flag.
			if(!_refreshed)
			{
				Refresh();
			}
		}
	}

	public void Init()
	{
		if(heroOrg != null)
		{
			GameObject go = GameObject.Instantiate(heroOrg) as GameObject;
			if(go != null)
			{
				go.transform.parent = heroSpin;
				go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;

				go.layer = LayerMask.NameToLayer("UI3D");
				NGUITools.SetChildLayer(go.transform, go.layer);

				_heroEquipments = go.GetComponent<HeroEquipments>();
			}
		}
	}

	void OnEnable()
	{
		Refresh();
	}

	void Refresh()
	{
	}
}
