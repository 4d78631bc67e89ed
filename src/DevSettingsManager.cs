/*
 * Collects each static field marked with DevSetting in the executing assembly into a table keyed
 * by category and then field name, with one typed Entry per field, and keeps those fields in step
 * with a JSON file. The singleton's constructor builds the table from the fields' current values.
 * PopulateValues can then lay values read from the file over them and pushes each entry back into
 * its field. Changing an entry through its val setter writes the static field, raises its change
 * callback and rewrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using UnityEngine;


using Pathfinding.Serialization.JsonFx;


/// <summary>
/// Marks a field for the settings table, and all three values are optional. BuildEntryTable turns
/// an empty description into the field name and an empty category into the declaring type's name.
/// onChangedFuncName must name a static method on that same type that takes the entry name.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class DevSetting : Attribute
{
	public string description;
	public string category;
	public string onChangedFuncName;

	public DevSetting(string desc = null, string cat = null, string changedFn = null)
	{
		description = desc;
		category = cat;
		onChangedFuncName = changedFn;
	}
}


public class DevSettingsManager
{
	// entry into our table that organizes all the different Setting entries
	public Dictionary<string, Dictionary<string, Entry>> entryTable;

	// singleton
	static DevSettingsManager inst = null;
	/// <summary>
	/// Built lazily on first access, and that first access pays for the constructor's reflection
	/// scan of the whole assembly.
	/// </summary>
	public static DevSettingsManager Instance
	{
		get
		{
			if (inst == null)
			{
				inst = new DevSettingsManager();
			}
			return inst;
		}
		private set { inst = value; }
	}

    /// <summary>
    /// The path is relative, so it resolves against the process's current directory; WriteToFile
    /// and ReadFromFile both fall back to it.
    /// </summary>
    private const string defaultDataPath = "Assets/__RawArtData/TextAsset/DevSettings.json";

	// basic constructor
	private DevSettingsManager()
	{
		Reset();
	}

	/// <summary>
	/// settingsChangedCB is looked up by name on this type when the table is built, and it is
	/// called with the field name.
	/// </summary>
	[DevSetting("Test boolean toggle", null, "settingsChangedCB")]
	public static bool testBooleanToggle = false;

	public enum TestEnumGameType
	{
		FUN,
		WOW,
		EXCITING,
		FANTASTIC
	}

	[DevSetting("Test Enum", null, "settingsChangedCB")]
	public static TestEnumGameType testEnum = TestEnumGameType.FUN;

	/// <summary>
	/// A null description becomes the field name, here testIntVal, and a null category becomes the
	/// type name, DevSettingsManager.
	/// </summary>
	[DevSetting(null, null, "settingsChangedCB")]
	public static int testIntVal = 10;

	[DevSetting("Test my magic float")]
	public static float testFloat = 3.14f;

	/// <summary>
	/// With no arguments this lands in category DevSettingsManager under testString, with no change
	/// callback.
	/// </summary>
	[DevSetting]
	public static string testString = "Hello! I must be going";

	// Load values from .json 
	public void PopulateValues(bool readFromDefaultFile = true)
	{
		// File values go through each val setter, so any value that differs from the table fires
		// AlertChanged, which also rewrites the file while it is still being loaded.
		if (readFromDefaultFile)
		{
			ReadFromFile();
		}
		foreach (var a in entryTable)
		{
			foreach (var entry in a.Value)
			{
				// Entries missing from the file still push their value; for a newly built entry
				// that is the value the static field held when the table was built.
				entry.Value.PokeStaticValue();
			}
		}
	}


    // Reset, from the static fields' current values
    public void Reset()
	{
		// Rebuilding the table takes each entry's value from its static field as it is now.
		BuildEntryTable();
	}


    // Write out to file
    public void WriteToFile(string path = null)
	{
        if (path == null)
            path = DevSettingsManager.defaultDataPath;
        
		// The output is a two-level object, category to field name to text, e.g.
		// {"DevSettingsManager":{"testIntVal":"10"}}; every value is stored as a string, which is
		// the shape ReadFromFile reads back.
		Dictionary<string, Dictionary<string, string>> jsonData = new Dictionary<string, Dictionary<string, string>>();

		foreach (var a in entryTable)
		{
			Dictionary<string, string> catA = new Dictionary<string, string>();
			jsonData[a.Key] = catA;

			foreach (var e in a.Value)
			{
				catA[e.Key] = e.Value.WriteToString();
			}
		}

		string jsonStr = JsonWriter.Serialize(jsonData);
		// StreamWriter overwrites any existing file; a missing directory makes this constructor
		// throw.
		using (System.IO.StreamWriter sw = new System.IO.StreamWriter(path))
		{
			sw.Write(jsonStr);
		}

	}

    // Read from file
    public void ReadFromFile(string path = null)
    {
        if (path == null)
            path = DevSettingsManager.defaultDataPath;

        // A missing file is not an error, and entries keep the values they already hold.
        if (!System.IO.File.Exists(path))
            return;

        string jsonStr = null;
        using (System.IO.StreamReader sr = new System.IO.StreamReader(path))
        {
            jsonStr = sr.ReadToEnd();
        }

        Dictionary<string, Dictionary<string, string>> jsonData = (Dictionary<string, Dictionary<string, string>>) JsonReader.Deserialize<Dictionary<string, Dictionary<string, string>>>(jsonStr);

        foreach(var a in jsonData)
        {
            // Categories and names that are not in the table are skipped, so stale keys in the
            // file are ignored and a renamed field keeps its current value.
            if (entryTable.ContainsKey(a.Key))
            {
                Dictionary<string, Entry>catA = entryTable[a.Key];
                foreach(var s in a.Value)
                {
                    if (catA.ContainsKey(s.Key))
                    {
                        Entry e = catA[s.Key];
                        // Parsing can throw here: Int32.Parse and float.Parse reject malformed
                        // text, and a blank toggle value has no first character.
                        e.SetFromString(s.Value);
                    }
                }
            }
        }
    }


    // functions ... broken out for file dividing
    #region Init Reflection

    private Dictionary<string, Entry> FindOrCreateCategory(string cat)
    {
        // An existing category is returned so that fields of the same category share one inner
        // dictionary; otherwise an empty one is registered.
        if (entryTable.ContainsKey(cat))
            return entryTable[cat];

        Dictionary<string, Entry> ret = new Dictionary<string, Entry>();
        entryTable[cat] = ret;
        return ret;
    }


    private void BuildEntryTable()
    {
        // The table is replaced, not cleared, so any reference held to the old table or its
        // entries stops seeing updates.
        entryTable = new Dictionary<string, Dictionary<string, Entry>>();

        // run through the types of the executing assembly looking for DevSetting attributes
        Assembly asm = Assembly.GetExecutingAssembly();
        foreach (var type in asm.GetTypes())
        {
            // Instance and non-public fields are fetched too, so a marked instance field reaches
            // the error below instead of being passed over.
            FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (var field in fields)
            {
                // AllowMultiple keeps its default of false, so this array holds at most one
                // DevSetting per field.
                object[] attr = field.GetCustomAttributes(typeof(DevSetting), true);
                if (attr.Length > 0)
                {
                    // add it to our list...
                    foreach (var at in attr)
                    {
                        DevSetting ats = at as DevSetting;

                        // verify its static
                        if (!field.IsStatic)
                        {
                            Debug.LogError("DevSettings only apply to static members");
                            continue;
                        }

                        // create new entry based on type
                        Entry e = null;

                        // The type checks are exact, so a field of any other type, such as long or
                        // double, is logged as invalid and skipped.
                        if (field.FieldType == typeof(bool))
                        {
                            e = new Entry_Toggle { _val = (bool)field.GetValue(null) };
                        }
                        else if (field.FieldType == typeof(int))
                        {
                            e = new Entry_Int { _val = (int)field.GetValue(null) };
                        }
                        else if (field.FieldType == typeof(float))
                        {
                            e = new Entry_Float { _val = (float)field.GetValue(null) };
                        }
                        else if (field.FieldType == typeof(string))
                        {
                            e = new Entry_String { _val = (string)field.GetValue(null) };
                        }
                        else if (field.FieldType.IsEnum)
                        {
                            object enumVal = field.GetValue(null);
                            // An enum entry keeps three views of one value: its name for display
                            // and saving, its integer for writing the field, and its position in
                            // Enum.GetNames. For testEnum = FUN these are "FUN", 0 and 0.
                            e = new Entry_Enum(field.FieldType)
                            {
                                _val = enumVal.ToString(),
                                _valAsInt = Convert.ToInt32(enumVal),
                                _index = Array.IndexOf(Enum.GetNames(field.FieldType), enumVal.ToString())
                            };
                        }
                        else
                        {
                            Debug.LogError("DevSetting attribute on invalid type. Field= " + field.Name);
                            continue;
                        }

						// The defaults are written into the attribute object as well as into the
						// entry.
						if (String.IsNullOrEmpty (ats.description))
							ats.description = field.Name;
						if (String.IsNullOrEmpty (ats.category))
							ats.category = type.Name;

                        e.description = ats.description;
                        e.name = field.Name;
                        e.field = field;

                        if (!string.IsNullOrEmpty(ats.onChangedFuncName))
                        {
                            // Only static methods declared on the field's own type are found; a
                            // method whose signature differs from ChangedHandler makes
                            // CreateDelegate throw.
                            MethodInfo method = type.GetMethod(ats.onChangedFuncName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                            if ( method == null )
                            {
                                Debug.LogError("On changed callback not found");
                            }
                            else
                            {
                                e.onChanged += (Entry.ChangedHandler)Delegate.CreateDelegate(typeof(Entry.ChangedHandler), method);
                            }
                        }

                        // add it to our category; we'll create the category if it doesn't exist already
                        Dictionary<string, Entry> catEntry = FindOrCreateCategory(ats.category);
                        // Indexer assignment means that of two same-named fields in one category,
                        // only the one found last is kept.
                        catEntry[e.name] = e;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Receives Entry.name, which is the raw field name, so each string compared here has to be
    /// spelled exactly as its field.
    /// </summary>
    private static void settingsChangedCB(string which)
    {
        // be careful changing the name of the static variables...they must match name string here
        if (which == "testBooleanToggle")
        {
        }
        else if (which == "testIntVal")
        {

        }
        else if (which == "testFloat")
        {

        }
        else if (which == "testString")
        {

        }
    }
    #endregion


    #region classes

    // these classes could go in separate files, but way easier to maintain in one big class
    public abstract class Entry
    {
        /// <summary>
        /// Each entry holds its value in the subclass's _val and writes back through field with a
        /// null target, which works because only static fields get entries.
        /// </summary>
        public string description;
        public string name;
        public string category;

        public FieldInfo field = null;

        public delegate void ChangedHandler(string name);
        /// <summary>
        /// Bound from the attribute's callback name when the table is built, and raised with the
        /// entry's name.
        /// </summary>
        public event ChangedHandler onChanged;

        public abstract void SetFromString(string s);
        public abstract string WriteToString();

        // push currentValue into static field value
        public abstract void PokeStaticValue();

        /// <summary>
        /// The field is written before the callback runs, so the callback sees the new value; the
        /// full table is then saved. Each val setter calls this only when the value actually
        /// changes.
        /// </summary>
        public void AlertChanged()
        {
            PokeStaticValue();

            if (null != onChanged)
            {
                onChanged(name);
            }
            
			DevSettingsManager.Instance.WriteToFile();
        }
    }

    public class Entry_Toggle : Entry
    {
        /// <summary>
        /// _val is public so that table building can set the starting value without AlertChanged;
        /// the val setter is the path that notifies.
        /// </summary>
        public bool _val;
        public bool val
        {
            set
            {
                if (_val != value)
                {
                    _val = value;
                    AlertChanged();
                }
            }
            get { return _val; }
        }

        public override void PokeStaticValue()
        {
            field.SetValue(null, val);
        }

        public override void SetFromString(string s)
        {
            // Only the first character counts, after trimming and upper-casing: "true", "Yes" and
            // "1" give true, while "FALSE" or "0" give false. An empty or all-space value throws
            // IndexOutOfRangeException.
            char ch = s.Trim().ToUpper()[0];
            if (ch == 'T' || ch == 'Y' || ch == '1')
                val = true;
            else
                val = false;
        }

        public override string WriteToString()
        {
            return val ? "TRUE" : "FALSE";
        }
    }

    public class Entry_Int : Entry
    {
        public int _val;
        public int val
        {
            set
            {
                if (_val != value)
                {
                    _val = value;
                    AlertChanged();
                }
            }
            get { return _val; }
        }

        public override void PokeStaticValue()
        {
            field.SetValue(null, val);
        }

        public override void SetFromString(string s)
        {
            // Int32.Parse throws FormatException or OverflowException on bad text, and the
            // exception escapes through ReadFromFile.
            val = Int32.Parse(s);
        }

        public override string WriteToString()
        {
            return val.ToString();
        }
    }


    public class Entry_Float : Entry
    {
        public float _val;
        public float val
        {
            set
            {
                if (_val != value)
                {
                    _val = value;
                    AlertChanged();
                }
            }
            get { return _val; }
        }

        public override void PokeStaticValue()
        {
            field.SetValue(null, val);
        }

        public override void SetFromString(string s)
        {
            // float.Parse and ToString both follow the current culture, so a value saved as "3,14"
            // under a comma-decimal culture reads differently under a dot-decimal one.
            val = float.Parse(s);
        }

        public override string WriteToString()
        {
            return val.ToString();
        }
    }

    public class Entry_String : Entry
    {
        public string _val;
        public string val
        {
            set
            {
                if (_val != value)
                {
                    _val = value;
                    AlertChanged();
                }
            }
            get { return _val; }
        }

        public override void PokeStaticValue()
        {
            field.SetValue(null, val);
        }

        public override void SetFromString(string s)
        {
            // The text is taken verbatim, with no trimming or checks.
            val = s;
        }

        public override string WriteToString()
        {
            return _val;
        }
    }

    // I want int to be referenced when setting the function, but want string for debug display and saving purposes
    // confusing ui stuff
    public class Entry_Enum : Entry
    {
        /// <summary>
        /// _val, _valAsInt and _index have to agree with each other. After construction, only the
        /// val setter updates them, recomputing the other two from the name.
        /// </summary>
        public string _val;
        public int _valAsInt;
        public int _index;

        public Type enumtype;

        public Entry_Enum(Type t)
        {
            enumtype = t;
        }

        public int GetAsInt()
        {
            return _valAsInt;
        }

        public int GetIndex()
        {
            return _index;
        }

        public override void PokeStaticValue()
        {
            field.SetValue(null, _valAsInt);
        }

        public void SetFromIndex(int index)
        {
            // The index is checked against the name list. For TestEnumGameType the valid values
            // are 0 to 3, so SetFromIndex(4) logs an error and changes nothing.
            if (index < 0 || index >= Enum.GetNames(enumtype).Length)
            {
                Debug.LogError("Invalid index for enum");
                return;
            }
            val = Enum.GetNames(enumtype)[index];
        }

        public string val
        {
            set
            {
                if (_val != value)
                {
                    _val = value;

                    // update index and int value as well
                    _index = Array.FindIndex<string>(Enum.GetNames(enumtype), item => item == _val);
                    // The cast unboxes, which works only for an int-based enum; an enum with
                    // another underlying type throws InvalidCastException.
                    _valAsInt = (int)Enum.Parse(enumtype, _val);

                    AlertChanged();
                }
            }

            get { return _val; }
        }

        public override void SetFromString(string s)
        {
            val = s;
        }

        public override string WriteToString()
        {
            return _val;
        }
    }

    #endregion
}
