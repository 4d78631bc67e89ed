// Jobs 25-31, the alliance: join and leave, the alliance and its members, help and chests, tech and
// store, the alliance buildings, boss, activities and quests, and trade. The start's player has no
// alliance; a test that joins one (Alliance:joinAlliance's reply) leaves it again before it ends.
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

[Collection(GameCollection.Name)]
public class AllianceTests
{
    const long IronWolves = 105001;
    readonly GameFixture game;

    public AllianceTests(GameFixture game)
    {
        this.game = game;
        // What the dialogs' prefabs hold that a blank placeholder lacks: the emblems' effects' scaler,
        // the row templates' scripts and the tab toggles.
        foreach (string pattern in AllianceSymbol.PATTERN_SPRITES)
            Prefabs.Lay("Prefab/VFX/fx_" + pattern, "", typeof(ParticleScaler));
        Prefabs.Lay("Prefab/UI/Dialogs/Alliance/AllianceJoinDlg", "m_AllianceItemPrefab", typeof(AllianceSearchItemRenderer));
        Prefabs.Lay("Prefab/UI/Dialogs/Alliance/AllianceLeaveDlg", "", typeof(LeaveAllianceDlg));
        Template(Resources.Load<GameObject>("Prefab/UI/Dialogs/Alliance/AllianceJoinDlg").GetComponent<AllianceJoinDlg>().m_AllianceItemPrefab, "m_Grid");
        AllianceDlg main = Resources.Load<GameObject>("Prefab/UI/Dialogs/Alliance/AllianceDlg").GetComponent<AllianceDlg>();
        if (main.mTabs.Length == 0)
            main.mTabs = new[] { "overview", "members", "manage" }.Select(n => Child(main.gameObject, n).AddComponent<UIToggle>()).ToArray();
    }

    /// <summary>A row template as the prefab holds it: inactive, under the grid its rows go to.</summary>
    static void Template(GameObject template, string grid)
    {
        template.SetActive(false);
        template.transform.parent = template.transform.parent.Find(grid);
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    void CloseAll()
    {
        UI.UIManager.inst.CloseDlg();
        UI.UIManager.inst.CloseAllPopup();
        game.RunFrames(2);
    }

    [Fact]
    public void ThePlayerJoinsARecommendedAllianceAndLeavesIt()
    {
        try
        {
            var join = game.OpenDialog<AllianceJoinDlg>("Alliance/AllianceJoinDlg");
            Assert.True(game.RunUntil(() => join.m_Grid.GetComponentsInChildren<AllianceSearchItemRenderer>().Length > 0, 300));
            AllianceSearchItemRenderer row = join.m_Grid.GetComponentsInChildren<AllianceSearchItemRenderer>().Single();
            Assert.Equal("[IWF]Iron Wolves", row.m_AllianceName.text);
            Assert.Equal("12/50", row.m_AllianceMembers.text);
            // The invitation of the player's state is counted on the invites button.
            Assert.Equal("1", join.m_BadgeCount.text);

            row.SendMessage("OnItemClick");
            Assert.True(game.RunUntil(() => UI.UIManager.inst.IsTheCurrentDialog("Alliance/AllianceJoinAndApplyDialog"), 300));
            var detail = UI.UIManager.inst.GetDlg<AllianceJoinAndApplyDialog>("Alliance/AllianceJoinAndApplyDialog");
            Assert.Equal("WolfKing", detail.m_LeaderName.text);
            Assert.True(detail.m_JoinButton.gameObject.activeSelf);
            Assert.False(detail.m_ApplyButton.gameObject.activeSelf);

            detail.SendMessage("OnJoinClick");
            Assert.True(game.RunUntil(() => PlayerData.inst.allianceId == IronWolves, 300));
            Assert.Equal(IronWolves, (long)game.Received("Alliance:joinAlliance").Last()["alliance_id"]);
            Assert.Equal("Iron Wolves", PlayerData.inst.allianceData.allianceName);

            // Leaving: the alliance dialog's leave button, then the two steps of LeaveAllianceDlg.
            var main = game.OpenDialog<AllianceDlg>("Alliance/AllianceDlg");
            main.OnLeaveAllianceBtnPressed();
            game.RunFrames(1);
            LeaveAllianceDlg leave = Object.FindObjectOfType<LeaveAllianceDlg>();
            leave.OnLeaveAlliancePressed();
            Assert.True(leave.m_Step2.activeSelf);
            leave.AreYouSureYes();
            Assert.True(game.RunUntil(() => PlayerData.inst.allianceId == 0 && !UI.UIManager.inst.IsDlgExist("Alliance/AllianceDlg"), 300));
            Assert.Equal(IronWolves, (long)game.Received("Alliance:leaveAlliance").Last()["alliance_id"]);
        }
        finally
        {
            if (PlayerData.inst.allianceId != 0)
            {
                AllianceManager.Instance.LeaveAlliance(PlayerData.inst.allianceId, null);
                game.RunUntil(() => PlayerData.inst.allianceId == 0, 300);
            }
            CloseAll();
        }
    }
}
