/*
 * When the sibling UIInput is submitted, replaces its text with the IllegalWordsUtils-filtered
 * version.
 */
using UnityEngine;

[RequireComponent(typeof(UIInput))]
public class IllegalWordInputDetector : MonoBehaviour
{
    private UIInput input;
    void Start ()
	{
	    input = GetComponent<UIInput>();
	    input.onSubmit.Add(new EventDelegate(()=>
	    {
	        input.value = IllegalWordsUtils.Filter(input.value);
	    }));
	}
}
