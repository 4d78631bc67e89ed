/*
 * Builds metadata entries keyed as "location.folder.path", each holding its file name, folder tag
 * and location. It then merges any number of entries into one UTF-8 JSON byte array.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class MetaData
{
    public const string metaDataPathName = "metadata.json";

    const string fileName = "file_name";
    const string folderTag = "folder_tag";
    const string location = "location";
    const string allTag = "all";

    public static string AddAllDevicePrefix(string path, MetaDataLocation loc, out Hashtable metaData)
    {
        metaData = new Hashtable();

        if (!string.IsNullOrEmpty(path))
        {
            return CombinePath(path, allTag, loc.ToString(), out metaData);
        }

        return null;
    }

    /// <summary>
    /// Example: CombinePath("a.png", "all", "L") returns "L.all.a.png" and fills metaData with that
    /// key mapped to the three parts.
    /// </summary>
    private static string CombinePath(string path, string deviceName, string fileLoc, out Hashtable metaData)
    {
        metaData = new Hashtable();
        string combinedMetaPath = string.Format("{0}.{1}.{2}", fileLoc, deviceName, path);

        Hashtable ht = new Hashtable();
        ht.Add(fileName, path);
        ht.Add(folderTag, deviceName);
        ht.Add(location, fileLoc);
        metaData.Add(combinedMetaPath, ht);

        return combinedMetaPath;
    }

    /// <summary>
    /// The folder tag joins platform and resolution with no separator, so "ios" and "hd" give
    /// "ioshd". Any empty input returns null with an empty metaData.
    /// </summary>
    public static string AddDevicePrefix(string path, string platform, string resolution, MetaDataLocation loc, out Hashtable metaData)
    {
        metaData = new Hashtable();

        if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(platform) && !string.IsNullOrEmpty(resolution))
        {
            return CombinePath(path, platform + resolution, loc.ToString(), out metaData);
        }

        return null;
    }

    public static byte[] CreateMetaDataJSON(List<Hashtable> hashtables)
    {
        Hashtable combined = new Hashtable();
        for (int i = 0; i < hashtables.Count; i++)
        {
            Hashtable ht = hashtables[i];
            foreach (DictionaryEntry pair in ht)
            {
                // Hashtable.Add throws on a duplicate key, so two tables carrying the same
                // combined path make the call fail.
                combined.Add(pair.Key, pair.Value);
            }
        }
        string json = Utils.Object2Json(combined);
        byte[] metaContent = Encoding.UTF8.GetBytes(json);

        return metaContent;
    }
}
