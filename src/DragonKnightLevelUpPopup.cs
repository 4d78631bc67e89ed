/*
 * Shows the knight level-up popup: a level label from the passed parameter, three built textures,
 * a character preview and a sound. The preview is taken out of the popup's hierarchy on open and
 * destroyed on close.
 */
using UI;
using UnityEngine;

public class DragonKnightLevelUpPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public DB.DragonKnightData dragonKnightData;
    }

    public UILabel m_Level;
    public UITexture m_Banner;

    public DragonKnightPreview m_Preview;
    public UITexture m_Skill;
    public UITexture m_Talent;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
		// orgParam must be this popup's Parameter with knight data set. The label is the localized
		// level text, a space, then the level, so level 12 ends in " 12".
		Parameter param = orgParam as Parameter;
        m_Level.text = Utils.XLAT("barracks_02_uppercase_level") + " " + param.dragonKnightData.Level;

        // The preview is detached to the scene root at the origin and unit scale. Because it no
        // longer hangs under the popup, OnClose must destroy it itself.
        m_Preview.transform.parent = null;
        m_Preview.transform.localPosition = Vector3.zero;
        m_Preview.transform.localScale = Vector3.one;

        BuilderFactory.Instance.HandyBuild(m_Banner,   "Texture/lord_level_up_banner", null, false, true, string.Empty);
        BuilderFactory.Instance.HandyBuild(m_Skill, "Texture/DragonKnight/DungeonTexture/dragon_knight_level_up_skills", null, true, true, string.Empty);
        BuilderFactory.Instance.HandyBuild(m_Talent, "Texture/DragonKnight/DungeonTexture/dragon_knight_level_up_talents", null, true, true, string.Empty);
        // Gender comes from PlayerData, not from the parameter.
        m_Preview.InitializeCharacter(PlayerData.inst.dragonKnightData.Gender);

        AudioManager.Instance.StopAndPlaySound("sfx_ui_dragon_levelup");
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        Destroy(m_Preview.gameObject);
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }
}
