/*
 * Stores a sorting layer name and order for a target Renderer and copies them onto it in Update,
 * in edit mode too. Each setter raises a dirty flag only when its value actually changes, so the
 * renderer is written once per change rather than every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SortingOrderModifier : MonoBehaviour
{
	[HideInInspector, SerializeField]
	private Renderer m_Target;

	[HideInInspector, SerializeField]
	private int m_SortingOrder;

	[HideInInspector, SerializeField]
	private string m_SortingLayer = "Default";

	/// <summary>
	/// Starts true so the first Update that finds a target applies the stored values.
	/// </summary>
	private bool m_Changed = true;

	public Renderer target
	{
		get
		{
			return m_Target;
		}
		set
		{
			if (m_Target != value)
			{
				m_Target = value;
				m_Changed = true;
			}
		}
	}

	public string sortingLayer
	{
		get
		{
			return m_SortingLayer;
		}
		set
		{
			if (m_SortingLayer != value)
			{
				m_SortingLayer = value;
				m_Changed = true;
			}
		}
	}

	public int sortingOrder
	{
		get
		{
			return m_SortingOrder;
		}
		set
		{
			if (m_SortingOrder != value)
			{
				m_SortingOrder = value;
				m_Changed = true;
			}
		}
	}

	private void Update()
	{
		if (m_Target != null && m_Changed)
		{
			m_Target.sortingLayerName = m_SortingLayer;
			m_Target.sortingOrder = m_SortingOrder;
			m_Changed = false;
		}
	}
}
