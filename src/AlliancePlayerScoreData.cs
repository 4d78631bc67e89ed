/*
 * Reads one alliance member's name and score from a Hashtable. Decode does not fill Rank, which
 * has to be assigned separately.
 */
using System.Collections;

public class AlliancePlayerScoreData
{
	private string _name;
	private long _score;
	
	
	public AlliancePlayerScoreData ()
	{
		
	}
	
	public string Name
	{
		get{ return _name;}
	}
	
	public long Score
	{
		get{return _score;}
	}
	
	public int Rank{get;set;}
	
	/// <summary>
	/// Returns false only when source is not a Hashtable. Missing or null keys leave the earlier
	/// field values in place and still return true. An unparsable score sets _score to 0, because
	/// TryParse writes 0 on failure.
	/// </summary>
	public bool Decode (object source)
	{
		Hashtable hashtable = source as Hashtable;
		
		if (hashtable == null)
			return false;
		
		string value = string.Empty;
		
		if (hashtable.ContainsKey("name")
		    && (hashtable["name"] != null)) {
			_name = hashtable["name"].ToString ();
		}
		
		if (hashtable.ContainsKey("score")
		    && (hashtable["score"] != null)) {
			value = hashtable["score"].ToString ();
			long.TryParse (value, out _score);
		}
		return true;
	}
}
