/*
 * Holds one score tier of the exchange popup: its level, score threshold and reward choices from
 * config, plus a state worked out from the current score and the server's record of which reward
 * was taken.
 */
using System.Collections.Generic;

public class DicePointsBox
{
    /// <summary>
    /// The declaration order sets the values the exchange popup sorts on, with active highest.
    /// </summary>
    public enum BoxState
    {
        opened,
        disabled,
        active
    }
    
    private string _id;
    private int _level;
    private int _score;
    /// <summary>
    /// One-based index of the reward already taken in this tier, or 0 if none has been taken.
    /// </summary>
    private int _selectedIndex = 0;
    private List<Reward.RewardsValuePair> _rewards;
    private BoxState _state;
    private DiceScoreBoxInfo _configInfo;

    public DicePointsBox(DiceScoreBoxInfo info)
    {
        _configInfo = info;
        _id = info.id;
        _level = info.level;
        _score = info.score;
        _state = BoxState.disabled;
        _rewards = info.Rewards;
        _selectedIndex = 0;
    }
    
    public int SelectedIndex { get { return _selectedIndex; } set { _selectedIndex = value; } }
    public int Score { get { return _score; } }
    public int Level { get { return _level; } }
    public List<Reward.RewardsValuePair> Rewards { get { return _rewards; } }
    public BoxState State { get { return _state; } }

    public void setState(long score)
    {
        DiceData data = DicePayload.Instance.TempDiceData;
        Dictionary<int, int> statusDict = data.ScoreStatusDict;
        // ScoreStatusDict is keyed by level minus one; if the key is missing, the previous index
        // is kept.
        if (statusDict.ContainsKey(_configInfo.level - 1))
        {
            _selectedIndex = statusDict[_configInfo.level - 1];
        }
        // Below the threshold a box is disabled whatever was taken. With threshold 500, a score of
        // 300 gives disabled; a score of 600 gives opened with index 2 and active with index 0.
        if (_configInfo.score > score)
        {
            _state = BoxState.disabled;
        }
        else if (_selectedIndex > 0)
        {
            _state = BoxState.opened;
        }
        else
        {
            _state = BoxState.active;
        }
    }
}
