using UnityEngine;
using DB;

namespace DunplayManagement
{
    /// <summary>
    /// A combatant of the enemy side: a dungeon monster or the opposing knight of a duel. It shows
    /// on a RoundPlayerHud over its model (with the lord's portrait for a knight) whose arrow marks
    /// it while it is the player's target.
    /// </summary>
    public class RoundPlayerEvil : RoundPlayer
    {
        public const string HUD_PATH = DragonKnightUtils.SYSTEM_PATH + "RoundPlayerHud";

        private RoundPlayerHud _roundHud;

        public RoundPlayerEvil(long playerId) : base(playerId)
        {
        }

        public override Camp PlayerCamp
        {
            get { return Camp.Evil; }
        }

        protected override IRoundPlayerHud CreateHud(GameObject model)
        {
            GameObject prefab = AssetManager.Instance.HandyLoad(HUD_PATH, null) as GameObject;
            if (prefab == null)
                return null;
            GameObject go = Object.Instantiate(prefab) as GameObject;
            go.transform.parent = model.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            _roundHud = go.GetComponent<RoundPlayerHud>();
            if (_roundHud == null)
                return null;

            _roundHud.SetLordInfo(_data != null ? DBManager.inst.DB_User.Get(_data.UserId) : null);
            BattleManager.Instance.OnTargetChanged += OnTargetChanged;
            return _roundHud;
        }

        private void OnTargetChanged(long targetId)
        {
            if (_roundHud != null)
                _roundHud.SetArrow(targetId == PlayerId && IsAlive);
        }

        protected override void OnDead()
        {
            if (_roundHud != null)
                _roundHud.SetArrow(false);
        }

        public override void Shutdown()
        {
            BattleManager.Instance.OnTargetChanged -= OnTargetChanged;
            _roundHud = null;
            base.Shutdown();
        }
    }
}
