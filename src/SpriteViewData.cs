/*
 * Carries the mainAsset name a SpriteView loads for its model.
 */
using UnityEngine;

public class SpriteViewData
{
	public string mainAsset;

    public SpriteViewData(){}
}
