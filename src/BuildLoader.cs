/*
 * Downloads server configuration into the local config folder, blocking the calling thread while
 * each request completes. StartSycLoad wipes the folder and fetches the manifest into NetApi. It
 * then fetches the config version list, which maps file names to MD5 hashes, and downloads and
 * checks every listed file before recording the config version. Any failed request or hash
 * mismatch throws FileLoadException and stops the run, leaving files already written in place. A
 * separate bundle path downloads asset files, fetching static bundles by coroutine. Every file
 * name goes through GeneratePath, which rejects names that resolve outside the folder.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Threading;
using System.Text;

public class BuildLoader : MonoBehaviour
{
    static BuildLoader _inst;
    public static BuildLoader inst
    {
        get
        {
            if (_inst == null)
            {
                // Reuses a BuildLoader already in the scene, or creates a bare GameObject to host
                // one, since coroutines need a live MonoBehaviour.
                BuildLoader comp = FindObjectOfType(typeof(BuildLoader)) as BuildLoader;
                if (comp == null)
                {
                    GameObject goj = new GameObject();
                    comp = goj.AddComponent<BuildLoader>();
                }
                _inst = comp;
            }
            return _inst;       
        }
    }

    Hashtable config_ht;
    Hashtable map_ht;
    Hashtable bundle_ht;

    public void StartSycLoad(string server)
    {
        ClearBuildFolder();
        NetApi.inst.Dispose();

        WWW wwww = new WWW(server);
        Debug.Log("StartSycLoad -------- " + server);
        // Polls every 200 ms; the WWW request proceeds in the background while this thread sleeps.
        while (!wwww.isDone)
        {
            Thread.Sleep(200);
        }

        Debug.Log("StartSycLoad error message -------- " + wwww.error);
        string json = Utils.ByteArray2String(wwww.bytes);
        object content = Utils.Json2Object(json, true);
        // The body is parsed before the error check; either a request error or an unparsable body
        // aborts with FileLoadException.
        if (string.IsNullOrEmpty(wwww.error) && content != null)
        {
            NetApi.inst.Manifest = content as Hashtable;

            // do configs
            LoadRemoteConfigVersionListSyc();

            // Written only after every config file has downloaded and passed its hash check, since
            // any failure throws before this point.
            byte[] loc_configved = System.Text.Encoding.UTF8.GetBytes(NetApi.inst.ConfigFilesVersion);
            Utils.WriteFile(GeneratePath("local_config_version"), loc_configved);
        }
        else
        {
            Debug.Log("StartSycLoad error .........");
            throw new System.IO.FileLoadException();
        }
    }


    #region original config data
    private void LoadRemoteConfigVersionListSyc()
    {
        WWW www = new WWW(NetApi.inst.BuildConfigUrl("VersionList.json"));
        while (!www.isDone)
        {
            Thread.Sleep(200);
        }

        if (string.IsNullOrEmpty(www.error))
        {
            string json = Utils.ByteArray2String(www.bytes);
            object content = Utils.Json2Object(json, true);
            // The raw list is saved before it is parsed, so it stays on disk even when parsing
            // then fails.
            Utils.WriteFile((string.Format("{0}/{1}", BuildConfig.CONFIG_FOLDER, "ConfigVersionList.json")), www.bytes);
            
            if (content != null)
            {
                config_ht = content as Hashtable;
                LoadConfigFilesSyc();
            }
            else
            {
                Debug.Log("StartSycLoad error .........");
                throw new System.IO.FileLoadException();
            }
        }
        else
        {
            Debug.Log("StartSycLoad error .........");
            throw new System.IO.FileLoadException();
        }
    }
    private void LoadRemoteMapVersionListSyc()
    {
    }
    #endregion

    #region Bundle Data
    /// <summary>
    /// Unlike the config path, request errors are not checked here; a null parse result just ends
    /// the bundle load without throwing.
    /// </summary>
    private void LoadRemoteBundleVersionListSyc()
    {
        WWW www = new WWW(NetApi.inst.BuildAssetLocalServerUrl("VersionList.json"));
        while (!www.isDone)
        {
            Thread.Sleep(200);
        }
        string json = Utils.ByteArray2String(www.bytes);
        object content = Utils.Json2Object(json, true);
        Utils.WriteFile(GeneratePath("BundleVersionList.json"), www.bytes);
        if (content != null)
        {
            bundle_ht = content as Hashtable;
            LoadBundleFilesSyc();
        }
    }
    #endregion

    private void LoadConfigFilesSyc()
    {
        if (config_ht != null)
        {
            string key = null;
            IDictionaryEnumerator da = config_ht.GetEnumerator();
            while (da.MoveNext())
            {
                key = da.Key.ToString();
                // Each entry maps a file name to the expected MD5 of that file's text, decoded
                // from the downloaded bytes.
                string value = da.Value.ToString();
                WWW www = new WWW(NetApi.inst.BuildConfigUrl(key));
                Debug.Log(NetApi.inst.BuildConfigUrl(key) + "  is loading ....");
                while (!www.isDone)
                {
                    Thread.Sleep(200);
                }

                if (string.IsNullOrEmpty(www.error))
                {
                    if (Utils.GetMD5HashString(Utils.ByteArray2String(www.bytes)) == value)
                    {
                        Utils.WriteFile(GeneratePath(key), www.bytes);
                    }
                    else
                    {
                        Debug.Log("checking config file " + key + " fail....");
                        // A mismatch aborts the whole run; files written before it remain in the
                        // folder.
                        throw new System.IO.FileLoadException();
                    }
                }
                else
                {
                    throw new System.IO.FileLoadException();
                }
            }
        }

        LoadRemoteMapVersionListSyc();
    }
    private void LoadMapFilesSyc()
    {
    }
    private void LoadBundleFilesSyc()
    {
        if (bundle_ht != null)
        {
            string key = null;
            IDictionaryEnumerator da = bundle_ht.GetEnumerator();
            while (da.MoveNext())
            {
                key = da.Key.ToString();
                // Static bundles are fetched asynchronously by coroutine, so they finish after
                // this method returns. Ota bundles are skipped. Every other file is downloaded
                // synchronously and written without an error or hash check.
                if (key.Contains(".assetbundle") && key.Contains("static+"))
                {
                    StartCoroutine(LoadMainGameObject(key));
                }
                else if (key.Contains(".assetbundle") && key.Contains("ota+"))
                {
                    continue;
                }
                else
                {
                    WWW www = new WWW(NetApi.inst.BuildAssetLocalServerUrl(key));
                    while (!www.isDone)
                    {
                        Thread.Sleep(200);
                    }
                    Utils.WriteFile(GeneratePath(key), www.bytes);                 
                }                
            }
        } 
    }
    private IEnumerator LoadMainGameObject(string path)
    {
        // Static bundles come from BuildBundleUrl rather than the local asset server used for the
        // other entries.
        WWW bundle = new WWW(NetApi.inst.BuildBundleUrl(path));
        yield return bundle;

        Utils.WriteFile(GeneratePath(path), bundle.bytes);
    }
 

    private string GeneratePath(string fileName)
    {
        string path = string.Format("{0}/{1}", BuildConfig.CONFIG_FOLDER, fileName);
        // The root ends with exactly one separator, so a sibling folder that only shares the
        // prefix, such as cfg2 beside cfg, does not pass. A name like ../x resolves outside the
        // root and throws.
        string root = Path.GetFullPath(BuildConfig.CONFIG_FOLDER).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        if (!Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal))
        {
            Debug.Log("invalid file name " + fileName);
            throw new System.IO.FileLoadException();
        }
        return path;
    }

    private void ClearBuildFolder()
    {
        DirectoryInfo di = new DirectoryInfo(BuildConfig.CONFIG_FOLDER);
        if (di.Exists)
        {
            // Deletes recursively and then recreates, so each StartSycLoad starts from an empty
            // folder.
            di.Delete(true);
        }
        di.Create();
    }
}
