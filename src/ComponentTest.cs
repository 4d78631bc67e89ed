/*
 * On Start, feeds an XYComponent a hashtable with x 5 and y 10 through the JSON-based FeedData
 * path.
 */
using I2.Loc;
using System.Collections;
using UnityEngine;

public class ComponentTest : MonoBehaviour {

	public XYComponent component;

	// Use this for initialization
	void Start () {
		Hashtable ht = new Hashtable();
		ht.Add("x", 5);
		ht.Add("y", 10);
		component.FeedData<XYComponentData>(ht);
	}
}
