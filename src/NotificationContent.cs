/*
 * Seven notification toggles, one per category: alliance, battle, construct, train, research,
 * reinforce and trade. Each click handler flips the active state of its own sprite's game object,
 * so the sprite's visibility is the only on/off record kept here. The handlers share no state and
 * can run in any order. Nothing is saved or sent by this code.
 */
using UnityEngine;

public class NotificationContent : MonoBehaviour {

    /// <summary>
    /// Each sprite must be assigned in the scene. If one is left empty, its handler throws when it
    /// reads gameObject.
    /// </summary>
    public UISprite allianceOnOff;
    public UISprite battleOnOff;
    public UISprite constructOnOff;
    public UISprite trainOnOff;
    public UISprite researchOnOff;
    public UISprite reinforceOnOff;
    public UISprite tradeOnOff;

	/// <summary>
	/// The handler only inverts activeSelf, so two clicks return the sprite to where it started.
	/// </summary>
	public void OnAllianceSliderClicked()
	{
        if(allianceOnOff.gameObject.activeSelf)
        {
            allianceOnOff.gameObject.SetActive(false);
        }
        else
        {
            allianceOnOff.gameObject.SetActive(true);
        }
    }

    public void OnBattleSliderClicked()
    {
        if (battleOnOff.gameObject.activeSelf)
        {
            battleOnOff.gameObject.SetActive(false);
        }
        else
        {
            battleOnOff.gameObject.SetActive(true);
        }

    }

    public void OnConstructSliderClicked()
    {
        if (constructOnOff.gameObject.activeSelf)
        {
            constructOnOff.gameObject.SetActive(false);
        }
        else
        {
            constructOnOff.gameObject.SetActive(true);
        }
    }
    public void OnTrainSliderClicked()
    {
        if (trainOnOff.gameObject.activeSelf)
        {
            trainOnOff.gameObject.SetActive(false);
        }
        else
        {
            trainOnOff.gameObject.SetActive(true);
        }
    }
    public void OnResearchSliderClicked()
    {
        if (researchOnOff.gameObject.activeSelf)
        {
            researchOnOff.gameObject.SetActive(false);
        }
        else
        {
            researchOnOff.gameObject.SetActive(true);
        }
    }

    public void OnReinforceSliderClicked()
    {
        if (reinforceOnOff.gameObject.activeSelf)
        {
            reinforceOnOff.gameObject.SetActive(false);
        }
        else
        {
            reinforceOnOff.gameObject.SetActive(true);
        }
    }

	public void OnTradeSliderClicked()
	{
		if (tradeOnOff.gameObject.activeSelf)
		{
			tradeOnOff.gameObject.SetActive(false);
		}
		else
		{
			tradeOnOff.gameObject.SetActive(true);
		}
	}
}
