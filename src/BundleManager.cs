/*
 * Loads Unity asset bundles by name, looking first in memory, then in the on-disk cache, and only
 * then downloading them. LoadBundle and CacheBundle queue batches with LoaderManager, and their
 * finish handlers pass the bytes to a thread-pool worker. That worker, PostprocessBundle, writes
 * or LZMA-decodes the bundle to disk, registers it with CacheManager and adds an UnzipRecord to
 * upzipMark. On the main thread, SecondUpdate runs on each Oscillator second event and passes
 * unhandled records to AfterUpzipFinished, which either opens the bundle or just reports success.
 * updatingBundle prevents duplicate requests while one is in flight, and loaded bundles are kept
 * either in ablist (basic bundles) or in the size-limited AbCache.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Concurrent;
using I2.Loc;
using System.IO;

public class BundleManager : MonoBehaviour
{

    /// <summary>
    /// Load means the requester wants an opened AssetBundle at the end; Cache means it only needs
    /// the file stored on disk.
    /// </summary>
    public enum LoadType
    {
        Load,
        Cache,
    }
    /// <summary>
    /// Capacity given to the FrequencyCache that holds non-basic bundles.
    /// </summary>
    const int cachesize = 50;

    private static BundleManager _instance;
    /// <summary>
    /// When no instance exists, this creates a GameObject carrying this component and DontDestroy;
    /// Start later sets _instance to the running component.
    /// </summary>
    public static BundleManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject();
                _instance = go.AddComponent<BundleManager>();
                go.AddComponent<DontDestroy>();
                go.name = "BundleManager";
                if (null == _instance)
                {
                    throw new ArgumentException("BundleManager hasn't been created yet.");
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Raised with the opened bundle each time LoadBundleFinish runs, before onBundleLoaded.
    /// </summary>
    public Action<LoadingBundle> onBundleLoadFinished;
    /// <summary>
    /// Receives the bundle name and a success flag; when it is null, a failed LoadBundle shows a
    /// retry prompt instead.
    /// </summary>
    public Action<string, bool> onBundleLoaded;
    /// <summary>
    /// Receives the loader batch so callers can follow download progress; only CacheBundle raises
    /// it.
    /// </summary>
    public Action<string, LoaderBatch> onBundleBeginToDownload;


    private FrequencyCache<AssetBundle> abCache;
    /// <summary>
    /// Built on first access with a callback that unloads a bundle but keeps objects already loaded
    /// from it; Start keeps an existing cache and otherwise installs one whose callback also
    /// rejects null.
    /// </summary>
    public FrequencyCache<AssetBundle> AbCache
    {
        get
        {
            if (abCache == null)
            {
                abCache = new FrequencyCache<AssetBundle>(cachesize, (ab) =>
                {
                    ab.Unload(false);
                });
            }
            return abCache;
        }
    }
    /// <summary>
    /// Set on a worker thread when writing a decoded bundle throws an IOException; SecondUpdate
    /// turns it into a quit prompt on the main thread.
    /// </summary>
    private bool needrestart = false;


    /// <summary>
    /// Holds bundle names with a request in flight, keyed without version prefix or extension; the
    /// value records whether any requester needs the bundle opened.
    /// </summary>
    public Dictionary<string, LoadType> updatingBundle = new Dictionary<string, LoadType>();

    ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();
    /// <summary>
    /// Written by thread-pool workers and read by SecondUpdate on the main thread, which is why it
    /// is a concurrent dictionary.
    /// </summary>
    ConcurrentDictionary<string, UnzipRecord> upzipMark = new ConcurrentDictionary<string, UnzipRecord>();

    /// <summary>
    /// Basic bundles stay here until Dispose and are never put in AbCache.
    /// </summary>
    Dictionary<string, AssetBundle> ablist = new Dictionary<string, AssetBundle>();
    public Dictionary<string, AssetBundle> Ablist { get { return ablist; } }

    /// <summary>
    /// Looks in ablist first and then in AbCache; ab stays null when neither holds the name.
    /// </summary>
    private void GetBundleFromCache(string bundlename, out AssetBundle ab)
    {
        Instance.Ablist.TryGetValue(bundlename, out ab);
        if (null != ab)
            return;

        AbCache.TryGetObject(bundlename, out ab);
    }

    /// <summary>
    /// Works in three tiers: a bundle already in memory finishes at once, a cached file with the
    /// current version is opened from disk, and anything else is downloaded and finished later by
    /// SecondUpdate. A repeat request for a name already in flight returns early and relies on the
    /// first request to finish.
    /// </summary>
    public void LoadBundle(string bundlename)
    {
        AssetBundle ab = null;
        GetBundleFromCache(bundlename, out ab);
        if (null != ab)
        {
            LoadBundleFinish(bundlename, ab);
            return;
        }

        //check local storage
        if (CheckVersionList(bundlename))
        {
            ab = LoadBundleFromLocal(bundlename);
            if (null == ab)
                return;
            LoadBundleFinish(bundlename, ab);
        }
        else
        {
            var filename = bundlename + ".assetbundle";
            // filename has no version prefix here, so CheckIfUpdating only strips the extension,
            // and the key becomes bundlename.
            if (CheckIfUpdating(filename, LoadType.Load))
                return;
            var batch = LoaderManager.inst.PopBatch();

            batch.AddAsset(filename, NetApi.inst.BuildBundleUrl(filename));

            batch.finishedEvent += (b) =>
            {
                var info = b.GetResultInfo(filename);
                if (info != null && info.ResData != null)
                {
                    States st = new States() { bundlename = bundlename, content = info.ResData, type = LoadType.Load, };
                    // Decoding and file writing run on a pool thread; the main thread picks up
                    // completion later through upzipMark.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(PostprocessBundleUseMultiThreads), st);
                }
                else
                {
                    // Clears the in-flight mark so the retry below, or a later call, can start a
                    // new download.
                    if (updatingBundle.ContainsKey(bundlename))
                        updatingBundle.Remove(bundlename);
                    D.error("load remote bundle failed " + filename);
                    if (onBundleLoaded != null)
                        onBundleLoaded(bundlename, false);
                    else
                    {
                        var bt = ScriptLocalization.Get("network_error_try_again_button");
                        var des = ScriptLocalization.Get("network_error_description");
                        NetWorkDetector.Instance.RetryTip(() =>
                        {
                            this.LoadBundle(bundlename);
                        }, bt, des);
                    }
                }
            };
            LoaderManager.inst.Add(batch);
        }
    }

    /// <summary>
    /// Makes sure the bundle file is on disk without opening it. It first tries the copy under
    /// streaming assets and falls back to the remote URL when that copy yields no data; an already
    /// cached bundle reports success at once.
    /// </summary>
    public void CacheBundle(string bundlename)
    {
        if (!CheckVersionList(bundlename))
        {
            var fileName = bundlename + ".assetbundle";
            var localName = GetFullBundleName(bundlename);


            // localName looks like "v1=ui.assetbundle"; CheckIfUpdating splits on '=' and strips
            // the extension, giving the key "ui", the same key LoadBundle uses. A pending entry
            // stays Cache here, so a later Load can still upgrade it.
            if (CheckIfUpdating(localName, LoadType.Cache))
                return;

            var localPath = NetApi.inst.BuildLocalBundlePath(localName);
            var batch = LoaderManager.inst.PopBatch();
            batch.AddAsset(fileName, NetApi.inst.BuildStreamingAssetsCacheUrl(localName));

            batch.finishedEvent += (b) =>
            {
                var info = b.GetResultInfo(fileName);
                // A null result info counts as failure with no remote fallback and no retry
                // prompt; only empty data leads to the download.
                if (info != null)
                {
                    if (info.ResData != null)
                    {
                        States st = new States() { bundlename = bundlename, content = info.ResData, type = LoadType.Cache, };
                        ThreadPool.QueueUserWorkItem(new WaitCallback(PostprocessBundleUseMultiThreads), st);
                    }
                    else
                    {
                        var batch2 = LoaderManager.inst.PopBatch();
                        batch2.AddAsset(fileName, NetApi.inst.BuildBundleUrl(fileName));

                        batch2.finishedEvent += (b2) =>
                        {
                            var info2 = b2.GetResultInfo(fileName);
                            if (info2 != null && info2.ResData != null)
                            {
                                States st = new States() { bundlename = bundlename, content = info2.ResData, type = LoadType.Cache, };
                                ThreadPool.QueueUserWorkItem(new WaitCallback(PostprocessBundleUseMultiThreads), st);
                            }
                            else
                            {
                                if (updatingBundle.ContainsKey(bundlename))
                                    updatingBundle.Remove(bundlename);
                                D.error("cache remote bundle failed " + fileName);
                                if (onBundleLoaded != null)
                                    onBundleLoaded(bundlename, false);
                                else
                                {
                                    var bt = ScriptLocalization.Get("network_error_try_again_button");
                                    var des = ScriptLocalization.Get("network_error_description");
                                    NetWorkDetector.Instance.RetryTip(() =>
                                    {
                                        this.CacheBundle(bundlename);
                                    }, bt, des);
                                }
                            }
                        };
                        LoaderManager.inst.Add(batch2);
                        // The second batch is reported as well, so listeners see the download that
                        // replaces the local copy.
                        if (onBundleBeginToDownload != null)
                            onBundleBeginToDownload(bundlename, batch2);
                    }
                }
                else
                {
                    if (updatingBundle.ContainsKey(bundlename))
                        updatingBundle.Remove(bundlename);
                    D.error("cache local bundle failed " + fileName);
                    if (onBundleLoaded != null)
                        onBundleLoaded(bundlename, false);
                }
            };

            LoaderManager.inst.Add(batch);
            if (onBundleBeginToDownload != null)
                onBundleBeginToDownload(bundlename, batch);
        }
        else
        {
            if (onBundleLoaded != null)
                onBundleLoaded(bundlename, true);
        }
    }

    /// <summary>
    /// Returns true when the bundle is already in flight; otherwise it registers the bundle and
    /// returns false so the caller starts the work. A Load request upgrades an existing Cache
    /// entry, so AfterUpzipFinished opens the bundle even if the first requester only asked for
    /// caching; a Cache request never downgrades a Load.
    /// </summary>
    private bool CheckIfUpdating(string filename, LoadType type)
    {
        var keyName = filename;
        // Versioned names contain '=', and only the part after it is kept; for example
        // "v1=ui.assetbundle" gives "ui.assetbundle", and then "ui".
        if (filename.Contains('='.ToString()))
        {
            var parts = filename.Split('=');
            keyName = parts[1];
        }

        var realName = keyName.Replace(".assetbundle", string.Empty);
        if (updatingBundle.ContainsKey(realName))
        {
            if (type == LoadType.Load)
                updatingBundle[realName] = LoadType.Load;
            return true;
        }
        else
        {
            updatingBundle.Add(realName, type);
            return false;
        }
    }

    /// <summary>
    /// Runs the same post-processing on the main thread as a coroutine with a single step.
    /// </summary>
    System.Collections.IEnumerator PostprocessBundleUseCoroutine(string bundlename, byte[] binary, LoadType type)
    {
        PostprocessBundle(bundlename, binary, type);
        yield return null;
    }

    /// <summary>
    /// ThreadPool entry point; sts is the States object queued by LoadBundle or CacheBundle.
    /// </summary>
    void PostprocessBundleUseMultiThreads(object sts)
    {
        States st = (States)sts;
        PostprocessBundle(st.bundlename, st.content, st.type);
    }

    class States
    {
        public string bundlename;
        public byte[] content;
        public LoadType type;
    }
    /// <summary>
    /// Writes the downloaded bytes to the versioned local path, decoding them first when the bundle
    /// is marked as compressed, then records the version in CacheManager so CheckVersionList
    /// succeeds. The UnzipRecord left in upzipMark is how the main thread learns that the file is
    /// ready.
    /// </summary>
    private void PostprocessBundle(string bundlename, byte[] binary, LoadType type)
    {
        var content = binary;
        var fileName = bundlename + ".assetbundle";
        var md5 = VersionManager.Instance.GetVersion(fileName, VersionType.Bundle);
        var b5 = GetFullBundleName(bundlename);
        var localPath = NetApi.inst.BuildLocalBundlePath(b5);

        if (AssetConfig.IsUseCompress(bundlename))
        {
            var ms = new MemoryStream(content);
            var fs = new FileStream(localPath, FileMode.Create);

            SevenZip.Compression.LZMA.Decoder lzmaDecoder = new SevenZip.Compression.LZMA.Decoder();
            // The stream begins with the 5 LZMA property bytes and then an 8-byte uncompressed
            // length; both are read in that order before the rest is decoded.
            byte[] properties = new byte[5];
            ms.Read(properties, 0, 5);
            byte[] fileLengthBytes = new byte[8];
            ms.Read(fileLengthBytes, 0, 8);
            long fileLength = BitConverter.ToInt64(fileLengthBytes, 0);
            lzmaDecoder.SetDecoderProperties(properties);

            try
            {
                // Decodes straight into the file; an IOException here only sets needrestart, so
                // that SecondUpdate can prompt the player to quit.
                lzmaDecoder.Code(ms, fs, ms.Length, fileLength, null);
                fs.Flush();
            }
            catch (System.IO.IOException)
            {
                needrestart = true;
            }

            fs.Close();
            ms.Close();
        }
        else
        {
            Utils.WriteFile(localPath, content);
        }
        // Uses the same version string that GetFullBundleName put into the file name, so IsCached
        // matches it.
        CacheManager.Instance.Add2CacheMap(fileName, md5);
        var record = new UnzipRecord();
        record.lt = type;
        // false marks the record as not yet handled by SecondUpdate.
        record.sts = false;
        var sts = upzipMark.TryAdd(bundlename, record);
        if (!sts)
        {
            bool sts2 = upzipMark.TryAdd(bundlename, record);
            if (!sts2)
                DebugEx.Log("add save error" + bundlename);
        }
    }

    /// <summary>
    /// Opens a cached bundle synchronously and keeps it in ablist. It does nothing when the file is
    /// not cached or the name is already held, and it never downloads.
    /// </summary>
    public void LoadBasicBundle(string bundlename)
    {
        //check local storage
        if (CheckVersionList(bundlename))
        {
            if (ablist.ContainsKey(bundlename))
                return;
            AssetBundle ab = LoadBundleFromLocal(bundlename);
            if (null == ab)
                return;
            ablist.Add(ab.name, ab);
        }
    }


    /// <summary>
    /// Returns the bundle from memory when present; otherwise it opens the versioned file and names
    /// the bundle after bundlename, so RecordBundle and ablist can key on that name. It does not
    /// store the result; callers decide where the bundle is kept.
    /// </summary>
    public AssetBundle LoadBundleFromLocal(string bundlename)
    {
        AssetBundle ab;
        GetBundleFromCache(bundlename, out ab);
        if (null != ab)
        {
            return ab;
        }
        var b5 = GetFullBundleName(bundlename);
        var localPath = NetApi.inst.BuildLocalBundlePath(b5);
        ab = AssetBundle.CreateFromFile(localPath);
        // A file that cannot be opened is deleted so the next attempt downloads it again. For
        // names containing "static+" the game cannot go on, so the player is sent to restart or
        // quit.
        if (null == ab)
        {
            FileInfo fi = new FileInfo(localPath);
            if (fi != null && fi.Exists)
            {
                fi.Delete();
            }
            if (bundlename.Contains("static+"))
            {
                D.error("[Bundle] Create from File fail " + bundlename);
                var bt = ScriptLocalization.Get("data_error_title");
                var des = ScriptLocalization.Get("data_error_create_description") + bundlename;
                if (!NetWorkDetector.Instance.IsReadyRestart())
                    NetWorkDetector.Instance.SendRestartGameError2RUM(NetWorkDetector.RestartErrorType.Bundle, "CreateFail", localPath);

                NetWorkDetector.Instance.RestartOrQuitGame(des, bt);
            }
            return null;
        }
        ab.name = bundlename;
        return ab;
    }

    /// <summary>
    /// Notifies listeners first, then keeps the bundle so later requests find it in memory.
    /// </summary>
    private void LoadBundleFinish(string bundlename, AssetBundle ab)
    {
        LoadingBundle b = new LoadingBundle();
        b.name = bundlename;
        b.ab = ab;
        if (onBundleLoadFinished != null)
            onBundleLoadFinished(b);

        if (onBundleLoaded != null)
            onBundleLoaded(bundlename, true);

        RecordBundle(ab);
    }

    /// <summary>
    /// Names listed in AssetConfig.basicBundleList go to ablist, where the first bundle stored
    /// under a name is kept; all other bundles go to AbCache.
    /// </summary>
    public void RecordBundle(AssetBundle ab)
    {
        if (null == ab)
            return;
        //check to which collection should AssetBundle belong.
        if (AssetConfig.basicBundleList.Contains(ab.name))
        {
            if (!ablist.ContainsKey(ab.name))
            {
                ablist.Add(ab.name, ab);
            }
        }
        else
        {
            AbCache.AddObject(ab.name, ab);
        }
    }

    /// <summary>
    /// True only when CacheManager holds this file name with exactly the version VersionManager
    /// reports now, so after a version change an old file counts as not cached.
    /// </summary>
    private bool CheckVersionList(string bundlename)
    {
        //check local storage
        var fileName = bundlename + ".assetbundle";
        var md5 = VersionManager.Instance.GetVersion(fileName, VersionType.Bundle);
        var ret = CacheManager.Instance.IsCached(fileName, md5);

        return ret;
    }

    public bool IsBundleCached(string bundleName)
    {
        return CheckVersionList(bundleName);
    }

    /// <summary>
    /// Paths that map to no bundle count as available.
    /// </summary>
    public bool IsFileCached(string fullName)
    {
        var bundleName = AssetManager.Instance.GetBundleNameFromPath(fullName);
        if (!string.IsNullOrEmpty(bundleName))
        {
            return IsBundleCached(bundleName);
        }
        return true;
    }

    /// <summary>
    /// For example, path "ui" with version "v1" gives "v1=ui.assetbundle", the on-disk name that
    /// CacheManager.Init splits back on '='.
    /// </summary>
    public string GetFullBundleName(string path)
    {
        string filename = path + ".assetbundle";
        string md5 = VersionManager.Instance.GetVersion(filename, VersionType.Bundle);
        filename = md5 + '=' + filename;
        return filename;
    }

    /// <summary>
    /// Takes over the singleton slot and subscribes SecondUpdate to the once-per-second event.
    /// </summary>
    void Start()
    {
        _instance = this;
        abCache = abCache ?? new FrequencyCache<AssetBundle>(cachesize, (ab) =>
        {
            if (null != ab)
                ab.Unload(false);
            else
                throw new ArgumentException("something wrong happend!!!");
        });
        Oscillator.Instance.secondEvent += SecondUpdate;
    }

    /// <summary>
    /// Starts as true and is cleared after the first quit prompt, so that prompt appears only once.
    /// </summary>
    private bool hasrestart = true;
    /// <summary>
    /// Main-thread half of the post-processing: each record not yet handled goes to
    /// AfterUpzipFinished and is then flagged, so it is handled only once. Records stay in
    /// upzipMark until ClearUnzipMarkCollection.
    /// </summary>
    private void SecondUpdate(int obj)
    {
        if (needrestart && hasrestart)
        {
            hasrestart = false;
            NetWorkDetector.Instance.QuitGame(ScriptLocalization.Get("insufficient_space_title"),
                                       ScriptLocalization.Get("insufficient_space_description"));
        }
        if (upzipMark.Count == 0)
            return;
        foreach (var kv in upzipMark)
        {
            if (!kv.Value.sts)
            {
                AfterUpzipFinished(kv.Key, kv.Value.lt);
                kv.Value.sts = true;
            }
        }
    }

    void Update()
    {

    }

    public void ClearUnzipMarkCollection()
    {
        upzipMark.Clear();
    }


    class UnzipRecord
    {
        public LoadType lt;
        public bool sts;
    }

    /// <summary>
    /// The in-flight entry takes priority over the recorded type, because a Load request may have
    /// arrived after a Cache download started; removing the entry lets the bundle be requested
    /// again.
    /// </summary>
    private void AfterUpzipFinished(string bundlename, LoadType type)
    {
        if (updatingBundle.ContainsKey(bundlename))
        {
            type = updatingBundle[bundlename];
            updatingBundle.Remove(bundlename);
        }
        if (type == LoadType.Load)
        {
            var ab = LoadBundleFromLocal(bundlename);
            if (null == ab)
                return;
            LoadBundleFinish(bundlename, ab);
        }
        else if (type == LoadType.Cache)
        {
            if (onBundleLoaded != null)
                onBundleLoaded(bundlename, true);
        }

    }

    /// <summary>
    /// Subscribes SecondUpdate to the per-second event; Dispose removes one subscription.
    /// </summary>
    public void Init()
    {
        Oscillator.Instance.secondEvent += this.SecondUpdate;
    }

    /// <summary>
    /// Unloads basic bundles together with every object loaded from them; bundles in AbCache are
    /// not touched here. With _instance cleared, the next Instance access builds a new manager.
    /// </summary>
    public void Dispose()
    {
        foreach (var kv in ablist)
        {
            kv.Value.Unload(true);
        }
        ablist.Clear();
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= this.SecondUpdate;
        }
        _instance = null;
    }

    /// <summary>
    /// Drops listeners and in-flight marks; a download that finishes later is still written and
    /// recorded, and with no in-flight entry it finishes with its own recorded type.
    /// </summary>
    public void ClearTempData()
    {
        onBundleLoaded = null;
        onBundleBeginToDownload = null;
        updatingBundle.Clear();
    }
}

public class VersionListData
{
    public Dictionary<string, long> map;
    public Dictionary<string, long> disk;
    public Dictionary<string, long> mem;


}
