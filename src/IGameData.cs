/// <summary>
/// Game data identity exposed three ways: integer internal ID, string ID and name.
/// </summary>
public interface IGameData
{
	int InternalID
	{
		get;
	}

	string ID
	{
		get;
	}

	string Name
	{
		get;
	}
}
