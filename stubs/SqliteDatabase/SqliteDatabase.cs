// Stand-in for SQLiteUnityKit (SqliteDatabase, DataTable, DataRow), handing the work on to Microsoft.Data.Sqlite.
// The database file lives in Application.persistentDataPath; a copy of the same name under
// Application.streamingAssetsPath, where there is one and it is newer, is copied there first. The SQL the
// callers give runs as given. Values come back as SQLiteUnityKit gives them: INTEGER as int, REAL as double,
// TEXT as string, BLOB as byte[], NULL as null.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

public class DataRow : Dictionary<string, object>
{
}

public class DataTable
{
    public List<string> Columns = new List<string>();
    public List<DataRow> Rows = new List<DataRow>();

    public DataRow this[int row]
    {
        get { return Rows[row]; }
    }
}

public class SqliteDatabase
{
    private readonly string pathDB;

    // Loads the native SQLite library once, before the first database is opened.
    public static void Setup()
    {
        SQLitePCL.Batteries_V2.Init();
    }

    public SqliteDatabase(string dbName)
    {
        pathDB = Path.Combine(Application.persistentDataPath, dbName);
        string sourcePath = Path.Combine(Application.streamingAssetsPath, dbName);
        if (File.Exists(sourcePath) && (!File.Exists(pathDB) || File.GetLastWriteTimeUtc(sourcePath) > File.GetLastWriteTimeUtc(pathDB)))
            File.Copy(sourcePath, pathDB, true);
    }

    public void ExecuteNonQuery(string query)
    {
        using (var connection = Open())
        using (var command = connection.CreateCommand())
        {
            command.CommandText = query;
            command.ExecuteNonQuery();
        }
    }

    public DataTable ExecuteQuery(string query)
    {
        var table = new DataTable();
        using (var connection = Open())
        using (var command = connection.CreateCommand())
        {
            command.CommandText = query;
            using (var reader = command.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                    table.Columns.Add(reader.GetName(i));
                while (reader.Read())
                {
                    var row = new DataRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        object value = reader.GetValue(i);
                        if (value is DBNull)
                            value = null;
                        else if (value is long l)
                            value = unchecked((int)l);
                        row[table.Columns[i]] = value;
                    }
                    table.Rows.Add(row);
                }
            }
        }
        return table;
    }

    private SqliteConnection Open()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(pathDB));
        var connection = new SqliteConnection("Data Source=" + pathDB);
        connection.Open();
        return connection;
    }
}
