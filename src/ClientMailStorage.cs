/*
 * Persists mails in a local SQLite file. Initialize must be called first: it opens the file,
 * builds a mail table name from the configured version and the player uid, and creates the mail,
 * users and lastMailTime tables. Storing picks the entry class from the mail type, applies the
 * data, and writes a hand-built INSERT or UPDATE in which single quotes are doubled and the
 * subject is serialized. Senders other than the player are also recorded in users. Reads build a
 * SELECT from the MailQueryArg filters, newest id first, and rebuild each entry from its stored
 * JSON plus the read and fav columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// SQL lite database that saves all of the mails 
/// </summary>
public class ClientMailStorage : IMailStorage
{
	// The tables and keys used to construct our mail database
	// Database file name
	private const string mailDb = "mail.db";

	// The mail table name
	private string mailTableName = "mail";

	// Table that saves the sender usernames
	private const string interactedUsersTableName = "users";

	// Table that saves the time when we last get a batch of mails from
	// the server
	private const string lastMailTimeTable = "lastMailTime";	

	// Keys for the mails
	private const string idKey = "id";
	private const string timeKey = "time";
	private const string typeKey = "type";
	private const string jsonKey = "json";
	private const string readKey = "read";
	private const string favKey = "fav";
	private const string fromUIDKey = "fromUID";
	private const string toUIDKey = "toUID";
	private const string subjectKey = "subject";
	private const string mailStatusKey = "status";

	// Key used to define the version.  If we change our database structure, then
	// bump this value
	private const string MAIL_VERSION_CONFIG_KEY = "mail_version";

	// Key used to define the script used to create our database tables
	private const string MAIL_INIT_SQL_CONFIG_KEY = "mail_init_sql";

	// SQL for creating the mail table.
	// If the MAIL_INIT_SQL_CONFIG_KEY is found in game configurations, then use that
	// value.  Otherwise, use this initSQL
	private string initSQL;

	// Our runtime database object
	private SqliteDatabase db;

	/// <summary>
	/// The object cannot be used until Initialize has set db and the table name.
	/// </summary>
	public ClientMailStorage()
	{
	}

	public AbstractMailEntry StoreMail(Hashtable mail)
	{
		// The "type" value must be a string of digits; a non-string value passes null to
		// int.Parse, which throws.
		AbstractMailEntry newMailEntry = GetMailForType(int.Parse(mail[typeKey] as string));
		newMailEntry.ApplyData (mail);

		// This path always inserts; UpdateMailEntry is the update path.
		ExecuteStoreMailQuery (newMailEntry, true);

        // store the interacted usernames
        if (!string.IsNullOrEmpty(newMailEntry.sender) && newMailEntry.sender != PlayerData.inst.userData.userName)
        {
            AddInteractedUsername(newMailEntry.sender);
        }
        
		return newMailEntry;
	}

    public void StoreMail(AbstractMailEntry mailEntry)
    {
        ExecuteStoreMailQuery(mailEntry, true);
    }

	public void Initialize()
	{
		db = new SqliteDatabase(mailDb);
		// ConfigVersion must run before InitializeDatabase, because it sets the table name and the
		// initSQL that the create step runs.
		ConfigVersion();
		InitializeDatabase();
	}

	public List<AbstractMailEntry> GetMailList(MailQueryArg arguments)
	{
		List<AbstractMailEntry> mailList = new List<AbstractMailEntry> ();

		string query = GenerateQuery (arguments);

		List<DataRow> rows = db.ExecuteQuery (query).Rows;

		foreach (DataRow row in rows)
		{
			// GetMailFromDataRow returns null when a required column is missing, so the list can
			// contain nulls.
			mailList.Add (GetMailFromDataRow (row));
		}

		return mailList;
	}

	public AbstractMailEntry RetrieveMail(long mailId)
	{
		// Only the first matching row is used.
		var selectResult = db.ExecuteQuery ("SELECT * FROM " + mailTableName + " WHERE id="+mailId);
		var row = selectResult.Rows.Count > 0 ? selectResult.Rows[0] : null;
		if (row == null)
		{
			return null;
		}

		AbstractMailEntry mail = GetMailFromDataRow (row);
		return mail;
	}

	public void DeleteMail(long mailId)
	{
		db.ExecuteNonQuery ("DELETE FROM " + mailTableName + " WHERE id="+mailId);
	}

	public HashSet<string> InteractedUsernames()
	{
		HashSet<string> usernames = new HashSet<string>();

		var tableResult = db.ExecuteQuery ("SELECT name FROM users");
		if (tableResult == null)
		{
			return usernames;
		}

	    foreach (var item in tableResult.Rows)
	    {
	        object value = string.Empty;
            if (item.TryGetValue("name", out value))
	        {
	            usernames.Add(value as string);
	        }
	    }

		return usernames;
	}

	public void AddInteractedUsername(string name)
	{
        StringBuilder builder = new StringBuilder();
        // The name is quote-doubled, serialized, then quote-doubled again, and this final form is
        // both looked up and inserted.
        Utils.SerializeString(SanitizeString(name), builder);
        string unicodefiledName = SanitizeString(builder.ToString());

	    if (!InteractedUsernames().Contains(unicodefiledName))
	    {
            db.ExecuteNonQuery("INSERT INTO users (name) VALUES ('" + unicodefiledName + "')");
			
	    }
	}

	public int GetLastMailTime()
	{
		var queryResult = db.ExecuteQuery("SELECT time FROM lastMailTime LIMIT 1");
		// Reads the first row, which relies on CreateLastMailTimeTable having inserted one.
		var row = queryResult.Rows[0];
		object value = 0;
		if (row.TryGetValue(timeKey, out value))
		{
			// The stored value must be an int for this unboxing cast.
			return (int)value;
		}
		return 0;
	}

	public int GetUnreadCount()
	{
		// Counts rows whose read column is 0, across the whole mail table.
		var queryResult = db.ExecuteQuery("SELECT * FROM " + mailTableName + " WHERE " + readKey + "=0");
		return queryResult.Rows.Count;
	}

	public void UpdateLastMailTime(long p)
	{
		int lastMailTime = GetLastMailTime();
		// For example, with 100 stored and p=250, this runs "UPDATE lastMailTime SET time=250
		// WHERE time=100", which changes every row that holds 100.
		db.ExecuteNonQuery("UPDATE lastMailTime SET time=" + p + " WHERE time="+lastMailTime);
	}

	public void UpdateMailEntry(AbstractMailEntry mail)
	{
		// Rewrites the read, fav, status, uid, subject and json columns of the row with the same
		// id; time and type stay as they were inserted.
		ExecuteStoreMailQuery(mail, false);
	}

	private List<long> GetListForDataTable(DataTable queryResult)
	{
		List<long> mailToDelete = new List<long>();

		foreach (DataRow row in queryResult.Rows)
		{
			object mailid;
			if (row.TryGetValue(idKey, out mailid))
			{
				// The boxed id must be an int; it is unboxed and then widened to long.
				mailToDelete.Add((long)(int)mailid);
			}
		}
		return mailToDelete;
	}

	private string GenerateQuery(MailQueryArg arguments)
	{
		string result = "SELECT * FROM " + mailTableName;

		// Highest id comes first, so results run from newest to oldest.
		string trailingArgs = " ORDER BY " + idKey + " DESC";

		bool addedArg = false;
		// addedArg chooses between WHERE for the first filter and AND for later ones.
		foreach (var item in arguments.activeArguments)
		{
			switch (item)
			{
			case MailQueryArg.MailQueryArgs.Subject:

				StringBuilder builder = new StringBuilder();
                Utils.SerializeString(SanitizeString(arguments.subject), builder);
                string filteredSubject = builder.ToString();

				result += addedArg ? " AND " : " WHERE ";
				// The filter compares against the same sanitized and serialized form that
				// ExecuteStoreMailQuery writes for the subject.
				result += subjectKey + "='" + filteredSubject + "'";
				break;
			case MailQueryArg.MailQueryArgs.FromUID:
				result += addedArg ? " AND " : " WHERE ";
				result += fromUIDKey + "='" + arguments.fromUID.ToString() + "'";
				break;
			case MailQueryArg.MailQueryArgs.ToUID:
				result += addedArg ? " AND " : " WHERE ";
				result += toUIDKey + "='" + arguments.toUID.ToString() + "'";	
				break;
			case MailQueryArg.MailQueryArgs.FavStatus:
				result += addedArg ? " AND " : " WHERE ";
				int favStatus = arguments.favStatus ? 1 : 0;
				result += favKey + "=" + favStatus;
				break;
			case MailQueryArg.MailQueryArgs.ReadStatus:
				result += addedArg ? " AND " : " WHERE ";
				int readStatus = arguments.readStatus ? 1 : 0;
				result += readKey + "=" + readStatus;
				break;
			case MailQueryArg.MailQueryArgs.MailState:
				result += addedArg ? " AND " : " WHERE ";
				int mailState = arguments.mailState;
				result += mailStatusKey + "=" + mailState;
				break;
			case MailQueryArg.MailQueryArgs.RetrievalLimit:
				// LIMIT is added to the trailing part, so it comes after ORDER BY.
				trailingArgs += " LIMIT " + arguments.retrievalLimit;
				continue;
			case MailQueryArg.MailQueryArgs.StartMailId:
				result += addedArg ? " AND " : " WHERE ";
				// Used for paging. For example, startId 500 with a limit of 20 gives "... WHERE id
				// < 500 ORDER BY id DESC LIMIT 20".
				result += idKey + " < " + arguments.startId;
				break;
			case MailQueryArg.MailQueryArgs.StartCtime:
				result += addedArg ? " AND " : " WHERE ";
				result += timeKey + " > " + arguments.startCtime;
				break;
			case MailQueryArg.MailQueryArgs.TypeList:
				result += addedArg ? " AND " : " WHERE ";	
				result += "(";
				bool addedItem = false;
				// For example, types 1 and 3 give "(type=1 OR type=3)"; an empty list gives "()".
				foreach (var mailType in arguments.validTypes)
				{					
					if (addedItem)
					{
						result += " OR ";
					}
					addedItem = true;
					result += typeKey + "=" + (int)mailType;
				}
				result += ")";
				break;
			}
			// Not reached for RetrievalLimit, which writes no WHERE term; later filters then start
			// with WHERE.
			addedArg = true;
		}
		return result + trailingArgs;
	}

	private AbstractMailEntry GetMailFromDataRow(DataRow row)
	{
		object rawType = 0;
		object rawJson = string.Empty;
		object rawRead = 0;
		object rawFav = 0;
		object rawStatusValue = 0;

		// All five columns must be present, or the method returns null.
		if (row.TryGetValue(typeKey, out rawType) &&
		    row.TryGetValue(jsonKey, out rawJson) &&
		    row.TryGetValue(readKey, out rawRead) &&
		    row.TryGetValue(favKey, out rawFav) &&
		    row.TryGetValue(mailStatusKey, out rawStatusValue))
		{
			AbstractMailEntry mail = GetMailForType ((int)rawType);
			// The entry body comes only from the JSON column; isRead and isFavorite are then taken
			// from their own columns.
			mail.ApplyData(Utils.Json2Object (rawJson as string, true) as Hashtable);
			mail.isRead = ((int)rawRead == 1);
			mail.isFavorite = ((int)rawFav == 1);

			return mail;
		}

		return null;
	}

	private void ExecuteStoreMailQuery(AbstractMailEntry mailEntry, bool insert)
	{
        // Quotes in the JSON are doubled so that it fits inside the single-quoted SQL literal.
        string sanitizedString = SanitizeString(Utils.Object2Json(mailEntry.data));

		int type = (int)mailEntry.type;
		long time = mailEntry.timeAsInt;
		long mailId = mailEntry.mailID;
		int read = mailEntry.isRead ? 1 : 0;
		int fav = mailEntry.isFavorite ? 1 : 0;
        string fromUID = mailEntry.fromUID.ToString();
        string toUID = mailEntry.toUID.ToString();

        // Sanitize the subject, then convert it to a single escaped utf-16 string
        StringBuilder builder = new StringBuilder();
        Utils.SerializeString(SanitizeString(mailEntry.subject), builder);
        string filteredSubjectString = builder.ToString();

		var status = (int)mailEntry.status;
		string updateQuery = string.Empty;
		if (insert)
		{
			// The column list and the VALUES list are in the same order; the uid, subject and json
			// values are quoted text.
			updateQuery = "INSERT INTO " + mailTableName +" ("+ idKey +", "+ timeKey +", "+ mailStatusKey +", "+ typeKey +", "+ readKey +", "+ favKey +", "+ fromUIDKey + ", " + toUIDKey+", "+ subjectKey + ", "+ jsonKey +") VALUES ("+ mailId +", "+ time +", "+ status +", "+ type +", "+ read +", "+ fav +",'"+ fromUID +"','"+ toUID +"','"+ filteredSubjectString +"','"+ sanitizedString +"')";	
		}
		else
		{
			updateQuery = "UPDATE " + mailTableName + " SET "+ readKey +"="+ read +", "+ favKey +"="+ fav +", "+ mailStatusKey +"="+ status + 
				", "+ fromUIDKey +"='"+ fromUID +"', "+ toUIDKey +"='"+ toUID +"', "+ subjectKey +"='"+ filteredSubjectString +"', "+ jsonKey +"='"+ sanitizedString +"' WHERE "+ idKey +"=" + mailId;
		}

		db.ExecuteNonQuery(updateQuery);
	}

	public string SanitizeString(string input)
	{
		// Doubles each single quote, so "it's" becomes "it''s" and SQLite reads it back as one
		// quote.
		return Regex.Replace(input, @"[']", "''");
	}

	private AbstractMailEntry GetMailForType(int type)
	{
		AbstractMailEntry mail;
		// Any type not listed here becomes an OtherReportMessage.
		switch ((MailType)type)
		{
			case MailType.MAIL_TYPE_NORMAL:
			{
				mail = new PlayerMessage();
			}
			break;
		case MailType.MAIL_TYPE_SYSTEM_NOTICE:
		case MailType.MAIL_TYPE_SYSTEM_ABYSS_RESULT_NOTICE:
			{
				mail = new SystemMessage();
			}
			break;
		case MailType.MAIL_TYPE_PVP_BATTLE_REPORT:
		case MailType.MAIL_TYPE_PVP_SCOUT_REPORT:
		case MailType.MAIL_TYPE_PVE_BATTLE_REPORT:
        case MailType.MAIL_TYPE_ANNI_BATTLE_REPORT:
		case MailType.MAIL_TYPE_ALLIANCE_TRADE_ARRIVED:
		case MailType.MAIL_TYPE_GATHERING_REPORT:
		case MailType.MAIL_TYPE_ALLIANCE_TELEPORT:
		case MailType.MAIL_TYPE_ALLIANCE_SYS_INVITE_TELEPORT:
		{
			mail = new WarMessage();
		}
		break;
		default:
		{
			mail = new OtherReportMessage();
		}
		break;
		}
		return mail;
	}

	private void InitializeDatabase()
	{
		CreateMailTable();
		CreateUserTable();
		CreateLastMailTimeTable();
	}

	private void ConfigVersion()
	{
		// For example, version "1" and uid 42 give "mail142", so a new config version or another
		// player uses a different table.
		mailTableName = mailTableName + MailTableVersion () + PlayerData.inst.uid;
		initSQL = MailInitSQL ();
	}

	public void DebugTables()
	{
		var tableResult = db.ExecuteQuery ("SELECT * FROM " + mailTableName);

		foreach (DataRow row in tableResult.Rows)
		{
			string debugString = "MAIL INFO: ";
			object value;
			foreach (string key in row.Keys)
			{
				row.TryGetValue(key, out value);
				debugString += "[Key: " + key + ", value:"+value.ToString()+"], ";
			}
		}
	}

	private void DeleteTables()
	{
		db.ExecuteNonQuery("DROP TABLE IF EXISTS " + mailTableName);
		db.ExecuteNonQuery("DROP TABLE IF EXISTS users");
		db.ExecuteNonQuery("DROP TABLE IF EXISTS lastMailTime");
	}

	private void CreateMailTable()
	{
		db.ExecuteNonQuery(initSQL);

		// A single index named "index" covers the id, status, fav, type, uid and subject columns.
		string indexQuery = "CREATE INDEX IF NOT EXISTS '" + "index" + "' ON " + mailTableName + " (" + idKey + ", "+ mailStatusKey +", "+ favKey +", "+ typeKey +", "+ fromUIDKey +", "+ toUIDKey +", "+ subjectKey + ")";
		db.ExecuteNonQuery(indexQuery);
	}

	private void CreateUserTable()
	{
		string initQuery = "CREATE TABLE IF NOT EXISTS users (name STRING, uid INT)";
		db.ExecuteNonQuery (initQuery);
	}

	private void CreateLastMailTimeTable()
	{
		string initQuery = "CREATE TABLE IF NOT EXISTS lastMailTime (time INT)";
		db.ExecuteNonQuery (initQuery);
		// A 0 row is inserted each time this runs.
		db.ExecuteNonQuery ("INSERT INTO lastMailTime ("+ timeKey +") VALUES (0)");
	}

	private string MailTableVersion()
	{
		if (ConfigManager.inst.DB_GameConfig.GetData (MAIL_VERSION_CONFIG_KEY) != null)
		{
			return ConfigManager.inst.DB_GameConfig.GetData (MAIL_VERSION_CONFIG_KEY).ValueString;
		}
	
		// Used when the game config has no mail version entry.
		return "1";
	}

	private string MailInitSQL()
	{
		if (ConfigManager.inst.DB_GameConfig.GetData (MAIL_INIT_SQL_CONFIG_KEY) != null)
		{
			string rawSQL = ConfigManager.inst.DB_GameConfig.GetData (MAIL_INIT_SQL_CONFIG_KEY).ValueString;
			// The configured SQL takes the table name through the {0} placeholder.
			return string.Format(rawSQL, mailTableName);
		}

		return "CREATE TABLE IF NOT EXISTS " + mailTableName + " ("+ idKey +" INT, "+ timeKey +" INT, "+ mailStatusKey +" INT, "+ readKey +" INT, "+ favKey +" INT, "+ typeKey +" INT, " + fromUIDKey + " STRING, " + toUIDKey + " STRING, " + subjectKey + " STRING, " + jsonKey + " STRING)";
	}
}
