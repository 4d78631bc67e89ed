/*
 * Holds the march data for a troop view and mirrors its march and owner ids into serialized
 * fields; Dispose clears the data.
 */
using DB;
using UnityEngine;

public class TroopsInfo : MonoBehaviour
{
    public MarchViewControler troopsView;

    private MarchData _marchData;

    [SerializeField]
    public long marchIdShowed = -1;

    [SerializeField]
    public long ownerIdShowed = -1;

    public MarchData marchData
    {
        set
        {
            _marchData = value;
            if (_marchData != null)
            {
                marchIdShowed = _marchData.marchId;
                ownerIdShowed = _marchData.ownerUid;
            }
            else
            {
                // With no data the fields show 0, while a component whose data was never set keeps
                // the initial -1.
                marchIdShowed = 0;
                ownerIdShowed = 0;
            }
        }

        get { return _marchData; }
    }

    public void Dispose()
    {
        marchData = null;
    }
}
