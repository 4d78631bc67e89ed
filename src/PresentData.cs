public class PresentData{

    public enum DataType
    {
        None = 0,
        Quest = 1,
        Achievement = 2,
    }

    public PresentData(){
    }

    /// <summary>
    /// image 所在的目录
    /// </summary>
    /// <value>The image parent path.</value>
    public string ImageParentPath { get; set; }

    public int ConfigID { get; set; }

	/// <summary>
    /// 数据类型(Quest or Achievement)
    /// </summary>
    /// <value>The type.</value>
    public DataType Type { get; set; }

    public string RewardIcon { get; set; }

    public long DataID{ get; set; }

    public int Count { get; set; }

    public string Image { get; set; }

    public string Formula { get; set; }

    public string TexturePath { get; set; }
}
