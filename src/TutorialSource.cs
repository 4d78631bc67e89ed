/*
 * Serializable containers for tutorial scripts. A TutorialSource holds named TutorialSequences,
 * each an ordered list of TutorialData steps, plus a pipeline dictionary that maps one name to a
 * list of names.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using I2.Loc;

[Serializable]
public class TutorialData
{
	public string name;
	public string parent;
	public int mode;
	public int npcmode;
	public string npcText;
	public int npcindex;
	public Vector3 cameraPos;
	public Vector3 ctPos;
	public Vector3 arrowPos;
	public Quaternion arrowRot;
	/// <summary>
	/// These initializers give every new step its camera smoothing, zoom, highlight, mask and arrow
	/// sizes until other values are assigned.
	/// </summary>
	public float smoothTime = 0.5f;
	public bool ignoreCamera = true;
	public Vector2 ctSize = new Vector2(200, 200);
	public Vector3 arrowScale = new Vector3(2.4f, 2.4f, 1.0f);
	public Vector2 maskSize = new Vector2(200, 200);
	public float cityCameraZoom = 800;
}

[Serializable]
public class TutorialSequence
{
	public string name;
	public List<TutorialData> tData;
	public TutorialSequence()
	{
		tData = new List<TutorialData>();
	}
}


[Serializable]
public class TutorialSource {
	public List<TutorialSequence> seqData;//seq = sequence
	public Dictionary<string , List<string>> pipeline;
	public TutorialSource()
	{
		seqData = new List<TutorialSequence>();
		pipeline = new Dictionary<string, List<string>>();
		// Every new source starts with this single "test" entry.
		pipeline.Add("test", new List<string>(){"testi"});
	}

}
