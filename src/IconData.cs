/*
 * Holds what one Icon displays: label texts, an optional array of visibility flags, an image path,
 * an optional custom icon URL, and an arbitrary Data value. Icon parses that value as an item ID.
 */
using UI;

#region Const
public class IconData : IComponentData
{
	public string[] contents;
	public bool[] visibles;
	public string image;
	public string seticon;
	public IconData()
	{}

	public IconData(string path, bool[] visibles, params string[] contents)
	{
		this.contents = contents;
		image = path;
		// Leaving seticon null makes Icon.Init load the image path directly instead of going
		// through the custom icon loader.
		seticon = null;
		this.visibles = visibles;
	}
	
	public IconData(string path, params string[] contents)
	{
		this.contents = contents;
		image = path;
		seticon = null;
		this.visibles = null;
	}
	
	public IconData(string path, string seticon, bool[] visibles, params string[] contents)
	{
		this.contents = contents;
		image = path;
		this.seticon = seticon;
		this.visibles = visibles;
	}
	
	public IconData(string path, string seticon, params string[] contents)
	{
		this.contents = contents;
		image = path;
		this.seticon = seticon;
		this.visibles = null;
	}

	/// <summary>
	/// Icon parses the ToString() of this value as an int item ID, while IconListComponent unboxes
	/// it directly as an int.
	/// </summary>
	public object Data
	{
		get;set;
	}
}
#endregion
