// Jobs 35-36: the dragon and the dragon knight, from their dialogs as the player opens them, against the
// player's data in stubs/GameServer/data/state/hero.json.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

[Collection(GameCollection.Name)]
public class DragonTests
{
    readonly GameFixture game;

    public DragonTests(GameFixture game)
    {
        this.game = game;
    }

    [Fact]
    public void TheDragonsPropertiesShowItsPowerAndTendencyAndASkillGroupTakesAStar()
    {
        try
        {
            var dlg = game.OpenDialog<DragonPropertyDlg>("Dragon/DragonPropertyDlg");
            Assert.Equal("2500", dlg.powerItem.power.text);
            // 150 xp between the level-2 (100) and level-3 (300) totals of dragon.json.
            Assert.Equal(0.25f, dlg.powerItem.expBar.value, 3);
            // Tendency 1 (pure): the first light background and the light_1 tendency skill lit.
            Assert.True(dlg.light_01_bg.activeSelf);
            Assert.False(dlg.nomarlBg.activeSelf);
            DragonTendencySkillItemRenderer[] skills = dlg.tendencySkillBar.GetComponentsInChildren<DragonTendencySkillItemRenderer>()
                .Where(r => r.tendencyBoost != null).ToArray();
            Assert.Equal(5, skills.Length);
            Assert.Equal("light_1", skills.Single(r => r.m_Active.activeSelf).tendencyBoost.ID);
            game.CloseAll();

            // Skill enhancement: the dark group learned at dragon level 1 is picked first, its next
            // star costs 2 of the 3 scrolls held; the other group wants dragon level 5 and stays locked.
            var enhance = game.OpenDialog<DragonSkillEnhanceDlg>("Dragon/DragonSkillEnhanceDlg");
            game.RunFrames(1);
            DragonSkillEnhanceItem[] groups = enhance.transform.Find("_table").GetComponentsInChildren<DragonSkillEnhanceItem>();
            Assert.Equal(new[] { 106511, 106512 }, groups.Select(g => g.SkillId));
            Assert.Equal(new[] { true, false }, groups.Select(g => g.transform.Find("_rootUnlocked").gameObject.activeSelf));
            Assert.Equal("0%", Label(enhance, "_labelCurrentBonus"));
            Assert.Equal("5%", Label(enhance, "_labelNextBounus"));
            Assert.Equal("[ffffffff]3/2", Label(enhance, "_labelCostItemCount"));

            Send(enhance.gameObject, "OnButtonEnhanceSkillClicked");
            Assert.True(game.RunUntil(() => game.Received("Dragon:upgradeSkillStar").Length > 0, 60));
            Assert.Equal("106511", game.Received("Dragon:upgradeSkillStar").Last()["skill_id"].ToString());
            // The reply gives the group its first star: 5% now, 10% next for 4 scrolls, too few held.
            Assert.True(game.RunUntil(() => Label(enhance, "_labelCurrentBonus") == "5%", 60));
            Assert.Equal("[ff0000ff]3[ffffffff]/4", Label(enhance, "_labelCostItemCount"));
            Assert.False(enhance.transform.Find("_buttonEnhance").GetComponent<UIButton>().isEnabled);
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheDragonKnightsProfileSkillStagesAndDungeonEntryShowTheKnight()
    {
        try
        {
            var profile = game.OpenDialog<DragonKnightProfileDlg>(DragonKnightProfileDlg.DIALOG_TYPE);
            Assert.True(profile.summoned.activeSelf);
            Assert.False(profile.unSummon.activeSelf);
            Assert.Equal("2", profile.dragonKnightLevel.text);
            // 150 xp between the level-2 (100) and level-3 (300) totals of dragon_knight_level.json.
            Assert.Equal("50/200", Label(profile, "xpValue"));
            Send(profile.gameObject, "OnSkillBtnClick");
            var skills = UnityEngine.Object.FindObjectOfType<DragonKnightSkillDlg>();
            // Stage 1 (to level 1) is mastered, stage 2 open at level 2, stage 3 (from level 6) locked,
            // and no stage after a locked one is shown.
            DragonKnightSkillStageRenderer[] stages = skills.grid.GetComponentsInChildren<DragonKnightSkillStageRenderer>();
            Assert.Equal(3, stages.Length);
            Assert.Equal(new[] { true, false, false }, stages.Select(r => r.masteredNode.activeSelf));
            Assert.Equal(new[] { false, false, true }, stages.Select(r => r.lockedNode.activeSelf));
            Assert.Single(stages[1].grid.GetComponentsInChildren<DragonKnightSkillItemRenderer>());
            game.CloseAll();

            // The dungeon's entry (what the knight's cave does on a tap): the knight's full stamina,
            // the player's rank and the explorers' ranking.
            DragonKnightUtils.ShowDungeonScene();
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<DragonKnightDungeonEntryPopup>() != null, 60));
            var entry = UnityEngine.Object.FindObjectOfType<DragonKnightDungeonEntryPopup>();
            Assert.Equal("110/110", entry.dungeonSpirit.text);
            Assert.EndsWith("3", entry.dungeonYourRank.text);
            DungeonRankItemRenderer[] ranks = entry.grid.GetComponentsInChildren<DungeonRankItemRenderer>();
            Assert.Equal(new[] { "(RT)Gawain", "Morgan" }, ranks.Select(r => r.playerName.text));
            Assert.True(entry.dungeonEnterButton.gameObject.activeSelf);
        }
        finally
        {
            game.CloseAll();
        }
    }

    /// <summary>What a button wired in the prefab does: calls the handler on the object, then runs a frame.</summary>
    void Send(GameObject go, string method)
    {
        Assert.Null(EngineLoop.Execute("send " + EngineLoop.PathOf(go) + " " + method, TextWriter.Null));
        game.RunFrames(1);
    }

    static string Label(Component owner, string name)
    {
        return owner.GetComponentsInChildren<UILabel>(true).Single(l => l.name == name).text;
    }
}
