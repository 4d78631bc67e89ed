/*
 * A popup whose tab bar picks one of six kingdom topics and shows that topic's banner texture and
 * localized description in one Icon. OnOpen subscribes SelectedChanged to the bar and only then
 * sets the starting tab, and OnClose removes the subscription.
 */
using UnityEngine;
using UI;
using I2.Loc;
public class InfoKingdom : Popup
{
	const string iconfolder = "Texture/GUI_Textures/";
	public UIButtonBar bar;
	public Icon info;
    public class Parameter : Popup.PopupParameter
    {
        public int initIndex;
    }
    public override void OnOpen (UIControler.UIParameter orgParam)
	{
		base.OnOpen (orgParam);		
		bar.OnSelectedHandler +=SelectedChanged;
        // orgParam must be an InfoKingdom.Parameter, or the cast gives null and reading initIndex
        // throws. Setting the index after subscribing lets the first selection fill the icon.
        bar.SelectedIndex = (orgParam as Parameter).initIndex;
    }	
	private void SelectedChanged(int index)
	{
		string texturePath = null;
		string text = null;
		// An index outside 0 to 5 matches no case, so both the path and the key stay null.
		switch(index)
		{
		case 0:
                texturePath = iconfolder + "baner_1";
			text = "kingdom_info_gather_description";
			break;
		case 1:
                texturePath = iconfolder + "baner_2";
			text = "kingdom_info_monster_description";
			break;
		case 2:
                texturePath = iconfolder + "tutorial_enemy_attack";
			text = "kingdom_info_pvp_description";
			break;
		case 3:
                texturePath = iconfolder + "tutorial_alliance";
			text = "kingdom_info_alliance_description";
			break;
		case 4:
                texturePath = iconfolder + "tutorial_rally";
			text = "kingdom_info_rally_description";
			break;
		case 5:
                texturePath = iconfolder + "tutorial_rally_monster";
			text = "kingdom_info_gve_description";
			break;
		}
		info.SetData(texturePath,new string[]{ScriptLocalization.Get(text,true)});
	}
	public override void OnClose (UIControler.UIParameter orgParam)
	{
		base.OnClose (orgParam);
		// Without this, each reopening would add one more handler to the same bar.
		bar.OnSelectedHandler -=SelectedChanged;

	}
	public void OnCloseBtnPressed()
	{
		UIManager.inst.ClosePopup (ID);
	}
}
