/*
 * Tracks which versioned bundle and config files are on disk, as a map from file name to the
 * version string embedded in that file's name. Init rebuilds the map by scanning
 * AssetConfig.BundleCacheDir. WriteToCache writes bytes asynchronously and records the file when
 * the write completes, and BundleManager registers files it writes itself through Add2CacheMap.
 * IsCached is the lookup that decides whether a stored file is still current.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
public class CacheManager
{
    private static CacheManager _instance;
    public static CacheManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CacheManager();
                if (_instance == null)
                {
                    throw new ArgumentException("lost of cache manager");
                }
            }
            return _instance;
        }
    }

    class States
    {
        public System.IO.FileStream fs;
        public byte[] content;
        public string md5;
        public string path;
        public string filename;
    }

    ConcurrentDictionary<string, string> cacheMap = new ConcurrentDictionary<string, string>();
    ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();

    /// <summary>
    /// Each file name is split on '='; for "v1=ui.assetbundle" the version is "v1" and the key is
    /// "ui.assetbundle". Files without exactly one '=' are left alone, and files under 10 bytes or
    /// with a version different from VersionManager's are deleted. Files whose names VersionManager
    /// does not know stay on disk but are not recorded.
    /// </summary>
    public void Init()
    {
        cacheMap.Clear();

        if (System.IO.Directory.Exists(AssetConfig.BundleCacheDir))
        {
            System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(AssetConfig.BundleCacheDir);
            System.IO.FileInfo[] files = dirInfo.GetFiles();
            foreach (System.IO.FileInfo file in files)
            {
                string[] parts = file.Name.Split('=');

                if (parts.Length != 2)
                    continue;
                if (file.Length < 10)
                {
                    file.Delete();
                    continue;
                }
                var name = parts[1];

                var md5 = parts[0];
                var orig_md5 = VersionManager.Instance.GetVersion(name, VersionType.Bundle);
                if (orig_md5 == null)
                    continue;
                if (orig_md5.CompareTo(md5) != 0)
                {
                    file.Delete();
                }
                else
                { cacheMap.TryAdd(name, md5); }
            }
        }
        else
        {
            System.IO.Directory.CreateDirectory(AssetConfig.BundleCacheDir);
        }
    }


    /// <summary>
    /// Both branches look up the version with VersionType.Bundle and build a "version=name" path;
    /// config names are used as given, while bundle names get the .assetbundle suffix. The file
    /// counts as cached only once WriteCallback has run.
    /// </summary>
    public void WriteToCache(string bundlename, byte[] bytes, VersionType vt = VersionType.Bundle)
    {
        string filename = null, localPath = null, md5 = null;

        if (vt == VersionType.Bundle)
        {
            filename = bundlename + ".assetbundle";
            var b5 = BundleManager.Instance.GetFullBundleName(bundlename);
            localPath = NetApi.inst.BuildLocalBundlePath(b5);
            md5 = VersionManager.Instance.GetVersion(filename, VersionType.Bundle);
        }
        else if (vt == VersionType.Config)
        {
            filename = bundlename;
            md5 = VersionManager.Instance.GetVersion(filename, VersionType.Bundle);
            var newname = md5 + '=' + filename;
            localPath = NetApi.inst.BuildLocalBundlePath(newname);
        }

        System.AsyncCallback callback = new System.AsyncCallback(WriteCallback);
        // Opened for asynchronous writing with no sharing and a buffer the size of the data, so
        // nothing else can open the file until the callback closes it.
        System.IO.FileStream fs = new System.IO.FileStream(localPath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None, bytes.Length, true);

        States st = new States() { fs = fs, content = bytes, md5 = md5, path = localPath, filename = filename };
        fs.BeginWrite(bytes, 0, bytes.Length, callback, st);
    }

    /// <summary>  
    /// 写入完成回调(写入是在子线程完成的)  
    /// </summary>  
    /// <param name="asyncResult"></param>  
    public void WriteCallback(IAsyncResult asyncResult)
    {
        States sts = (States)asyncResult.AsyncState;
        System.IO.FileStream fs = sts.fs;
        // Registration below happens only after EndWrite returns.
        fs.EndWrite(asyncResult);
        fs.Close();
        fs = null;
        Add2CacheMap(sts.filename, sts.md5);
    }

    /// <summary>
    /// cache has been created, can operate strait now!!!
    /// </summary>
    /// <param name="filename"></param>
    /// <param name="md5"></param>
    public void Add2CacheMap(string filename, string md5)
    {
        if (cacheMap.ContainsKey(filename))
        {
            cacheMap[filename] = md5;
        }
        else
        {
            cacheMap.TryAdd(filename, md5);
        }
    }

    /// <summary>
    /// Uses exact string comparison against the stored version; a name that was never recorded is
    /// always reported as not cached.
    /// </summary>
    public bool IsCached(string bundlename, string version)
    {
        if (!cacheMap.ContainsKey(bundlename))
        {
            return false;
        }
        string oldversion = cacheMap[bundlename];
        if (oldversion == version)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// With _instance cleared, the next Instance access starts with an empty map, which then needs
    /// Init again.
    /// </summary>
    public void Dispose()
    {
        cacheMap.Clear();
        _instance = null;
    }
}
