/*
 * Holds one special-sale slot decoded from the artifact_sale table: world, shop config id,
 * artifact, slot, end time, amount left and price. Decode updates the fields in place and ignores
 * a null table.
 */
using System.Collections;


public class ArtifactSpecialSaleData
{
    private int _worldId;
    private int _configId;
    private int _artifactId;
    private int _slot;
    private int _endTime;
    private int _leftAmount;
    /// <summary>
    /// The only 64-bit field, matching the long prices that the buy confirm popup takes.
    /// </summary>
    private long _price;

    public int WorldId { get { return _worldId; } }
    public int ConfigId { get { return _configId; } }
    public int ArtifactId { get { return _artifactId; } }
    public int Slot { get { return _slot; } }
    public int EndTime { get { return _endTime; } }
    public int LeftAmount { get { return _leftAmount; } }
    public long Price { get { return _price; } }

    public struct Params
    {
        public const string WORLD_ID = "world_id";
        public const string CONFIG_ID = "config_id";
        public const string ARTIFACT_ID = "artifact_id";
        public const string SLOT = "slot";
        public const string END_TIME = "end_time";
        /// <summary>
        /// The remaining amount arrives under the key "amount", not "left_amount".
        /// </summary>
        public const string LEFT_AMOUNT = "amount";
        public const string PRICE = "price";
    }

    public void Decode(Hashtable data)
    {
        if (data == null)
            return;

        DB.DatabaseTools.UpdateData(data, Params.WORLD_ID, ref _worldId);
        DB.DatabaseTools.UpdateData(data, Params.CONFIG_ID, ref _configId);
        DB.DatabaseTools.UpdateData(data, Params.ARTIFACT_ID, ref _artifactId);
        DB.DatabaseTools.UpdateData(data, Params.SLOT, ref _slot);
        DB.DatabaseTools.UpdateData(data, Params.END_TIME, ref _endTime);
        DB.DatabaseTools.UpdateData(data, Params.LEFT_AMOUNT, ref _leftAmount);
        DB.DatabaseTools.UpdateData(data, Params.PRICE, ref _price);
    }
}
