/*
 * A contact row. Setting Player also sets the label text, and setting Alliance shows or hides the
 * shield when one is assigned. A click passes the stored player name to onClick if a listener is
 * set.
 */
using UnityEngine;
using System;

public class MailContactItem  : MonoBehaviour
{
	public UILabel _name;
    public UISprite allianceShield;
	private string _player;
    private bool _alliance;
	public Action<string> onClick;
	public string Player
	{
		get
		{
			return _player;
		}
		set
		{
			_player = value;
			_name.text = _player;
		}
	}
    public bool Alliance
    {
        get
        {
            return _alliance;
        }
        set
        {
            _alliance = value;

            if (allianceShield != null)
                allianceShield.gameObject.SetActive(value);
        }
    }
	public void OnClickItem()
	{
		if (onClick != null)
		{
			onClick (Player);
		}
	}
}
