using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The results of a hero summon or of opening a hero card: the reply's "rewards", a list of
/// HeroRecruitPayloadData rows.
/// </summary>
public class HeroRecruitPayload
{
    private readonly List<HeroRecruitPayloadData> _datas = new List<HeroRecruitPayloadData>();

    public void Initialize(object orgData)
    {
        _datas.Clear();
        Hashtable data = orgData as Hashtable;
        ArrayList rows = data != null ? data["rewards"] as ArrayList : orgData as ArrayList;
        if (rows == null)
            return;
        for (int i = 0; i < rows.Count; i++)
        {
            HeroRecruitPayloadData row = new HeroRecruitPayloadData();
            if (row.Decode(rows[i]))
                _datas.Add(row);
        }
    }

    public List<HeroRecruitPayloadData> GetPayloadData()
    {
        return _datas;
    }
}
