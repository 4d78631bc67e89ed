/*
 * Builds the version tables used to find asset bundles and cached config files, for two bundle
 * sets held at index 0 and 1 of each paired array. Init seeds versions from NetApi and loads both
 * bundle version lists, from the local cache or remotely, into newversionlist and
 * bundleVersionDict. It then applies hotfix overrides and loads both asset configs, merging them
 * into asset2Bundle. onVersionLoadFinished(true) fires once both configs are merged, and load
 * failures ask NetWorkDetector to retry the step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using I2.Loc;

public class VersionManager
   {
       /// <summary>
       /// Length of every per-set array; index 0 pairs with the _R/_r names and index 1 with the
       /// _G/_g names.
       /// </summary>
       private const int BundleVersionCount = 2;

       private static VersionManager _instance;

       private string[] bundleVersionFileNames = new[] {"BundleVersionList_R.json", "BundleVersionList_G.json"};

       /// <summary>
       /// Cache paths of the form dir/version=file, filled by LoadOrUpdateBundleVersionList.
       /// </summary>
       private string[] bundleVersionFullFileNames = new string[BundleVersionCount];

       private string[] assetConfigVersions = new[] { "assetsconfig_r.json", "assetsconfig_g.json" };

       /// <summary>
       /// Paths of cached configs, filled only for entries read from cache and used to delete a
       /// copy that fails to parse.
       /// </summary>
       private string[] assetConfigFullNames = new string[BundleVersionCount];

       /// <summary>
       /// Version strings of the two bundle sets from NetApi, in the same order as the file name
       /// arrays.
       /// </summary>
       private string[] bundleVersions;

       /// <summary>
       /// Records per file whether the current batch fetched it remotely, so the completion handler
       /// knows whether to write the result to cache.
       /// </summary>
       private Dictionary<string, bool> assetConfigIsFromRemote = new Dictionary<string, bool>();

       private Dictionary<string, bool> bundleVersionIsFromRemote = new Dictionary<string, bool>();

       /// <summary>
       /// Maps a file or bundle name to its version or replacement name; each list's
       /// assetsconfig.json entry is stored under assetConfigVersions[i], so both sets keep their
       /// own entry.
       /// </summary>
       private Dictionary<string, string> newversionlist = new Dictionary<string, string>();

       public Action<bool> onVersionLoadFinished;

       /// <summary>
       /// Maps a bundle name to the version string of the set it came from, or to the hotfix
       /// version.
       /// </summary>
       private Dictionary<string, string> bundleVersionDict = new Dictionary<string, string>();

       private AssetConfigData asset2Bundle = new AssetConfigData();

       public VersionManager()
       {

       }

       /// <summary>
       /// Created lazily on first access, and created again after Dispose clears it.
       /// </summary>
       public static VersionManager Instance { get { if (null == _instance) { _instance = new VersionManager(); if (null == _instance) throw (new System.ArgumentException("fail to create VersionManager")); } return _instance; } } 

      /// <summary>
      /// Removing first lets a repeated load overwrite the flag instead of throwing on a duplicate
      /// Add.
      /// </summary>
      void MarkAssetConfigLoadFromRemote(string assetConfig, bool isLoadFromRemote)
       {
           if (assetConfigIsFromRemote.ContainsKey(assetConfig))
           {
               assetConfigIsFromRemote.Remove(assetConfig);
           }

           assetConfigIsFromRemote.Add(assetConfig, isLoadFromRemote);
       }

       /// <summary>
       /// A file that was never marked logs an error and counts as local.
       /// </summary>
       bool IsAssetConfigFromRemote(string assetConfig)
       {
           var result = false;
           if (!assetConfigIsFromRemote.TryGetValue(assetConfig, out result))
           {
               D.error(string.Format("the assetConfig file:{0} must be contained in assetConfigIsFromRemote",assetConfig));
           }

           return result;
       }

       void MarkBundleVersionLoadFromRemote(string bundleVersion, bool isLoadFromRemote)
       {
           if (bundleVersionIsFromRemote.ContainsKey(bundleVersion))
           {
               bundleVersionIsFromRemote.Remove(bundleVersion);
           }

           bundleVersionIsFromRemote.Add(bundleVersion, isLoadFromRemote);
       }

       bool IsBundleVersionFromRemote(string bundleVersion)
       {
           var result = false;
           if (!bundleVersionIsFromRemote.TryGetValue(bundleVersion, out result))
           {
               D.error(string.Format("the bundleVersion file:{0} must be contained in bundleVersionIsFromRemote", bundleVersion));
           }

           return result;
       }

       /// <summary>
       /// The Add calls throw if Init runs twice on the same instance without a Dispose in between.
       /// </summary>
       public void Init()
       {
           if (!Directory.Exists(AssetConfig.BundleCacheDir))
           {
               Directory.CreateDirectory(AssetConfig.BundleCacheDir);
           }

           bundleVersions = new[] { NetApi.inst.BundlesVersionR, NetApi.inst.BundlesVersionG };
           newversionlist.Add("ConfigVersionList.json", NetApi.inst.ConfigFilesVersion);
           newversionlist.Add("BundleVersionList_R.json", NetApi.inst.BundlesVersionR);
           newversionlist.Add("BundleVersionList_G.json", NetApi.inst.BundlesVersionG);
           LoadOrUpdateBundleVersionList();

       }

       public AssetConfigData Asset2Bundle { get { return asset2Bundle; } }

       public Dictionary<string, string> Newversionlist { get { return newversionlist; } }



       private void CheckBundleHotfix()
       {
           // HotfixBundleContent is read as version → (bundle name → new name), and each pair
           // overrides both tables; e.g. {"V": {"a.assetbundle": "n"}} sets
           // bundleVersionDict["a.assetbundle"] to "V" and newversionlist["a.assetbundle"] to "n".
           // A "null" serialisation means there is no hotfix.
           string json = Utils.Object2Json(NetApi.inst.HotfixBundleContent);
           if (string.IsNullOrEmpty(json) || json == "null")
               return;

           Dictionary<string, Dictionary<string,string>> hotfixBundles = JsonReader.Deserialize<Dictionary<string, Dictionary<string,string>>>(json);
           foreach (var item in hotfixBundles)
           {
               string ver = item.Key;
               foreach (var itemsub in item.Value)
               {
                   string bundleName = itemsub.Key;
                   string newName = itemsub.Value;
                   if (bundleVersionDict.ContainsKey(bundleName))
                       bundleVersionDict[bundleName] = ver;
                   else
                       bundleVersionDict.Add(bundleName, ver);

                   if (newversionlist.ContainsKey(bundleName))
                       newversionlist[bundleName] = newName;
                   else
                       newversionlist.Add(bundleName, newName);

               }
           }
       }

       private void LoadOrUpdateAssetsConfig()
       {
           // Runs after the version lists are loaded, so hotfix entries override them before
           // config versions are looked up.
           CheckBundleHotfix();
           CacheManager.Instance.Init();

           var batch = LoaderManager.inst.PopBatch();
           for (var i = 0; i < assetConfigVersions.Length; i++)
           {
               var newVersion = GetVersion(assetConfigVersions[i], VersionType.Config);
               // The version from the bundle version list decides whether the cached copy is
               // current.
               var isCached = CacheManager.Instance.IsCached(assetConfigVersions[i], newVersion);
               if (!isCached)
               {
                   // Remote configs use the shared name assetsconfig.json under each set's
                   // version, and are stored in the batch under the per-set key.
                   batch.Add(assetConfigVersions[i], NetApi.inst.BuildBundleUrlByVersion("assetsconfig.json", bundleVersions[i]),null, false, forceEncrypt: false);
               }
               else
               {
                   var fileVersion = GetVersion(assetConfigVersions[i], VersionType.Config);
                   // The cached file name is version=name, e.g. version V for set 0 gives
                   // "V=assetsconfig_r.json".
                   var bundleFileName = fileVersion + '=' + assetConfigVersions[i];
                   assetConfigFullNames[i] = AssetConfig.BundleCacheDir + "/" + bundleFileName;
                   batch.Add(assetConfigVersions[i], NetApi.inst.BuildLocalBundleUrl(bundleFileName), null, false, forceEncrypt: false);
               }

               MarkAssetConfigLoadFromRemote(assetConfigVersions[i], !isCached);
           }

           batch.finishedEvent += OnLoadOrUpdateAssetsConfig;
           LoaderManager.inst.Add(batch, false, false);
       }

       private void OnLoadOrUpdateAssetsConfig(LoaderBatch batch)
       {
           batch.finishedEvent -= OnLoadOrUpdateAssetsConfig;
           var countVersion = 0;
           // Results are checked in set order; any failure stops the loop and offers a retry of
           // the whole config step.
           for (var i = 0; i < bundleVersions.Length; i++)
           {
               var isAssetConfigFromRemote = IsAssetConfigFromRemote(assetConfigVersions[i]);
               LoaderInfo loadInfo = batch.GetResultInfo(assetConfigVersions[i]);
               if (isAssetConfigFromRemote)
               {
                   if (loadInfo != null && loadInfo.ResData != null)
                   {
                       string content = Utils.ByteArray2String(loadInfo.ResData);
                       if (asset2Bundle != null)
                       {
                           // Both sets are merged into the same asset2Bundle.
                           asset2Bundle.Merge( JsonReader.Deserialize<AssetConfigData>(content));
                       }

                       // Only a successful remote load is written to cache, so a failed download
                       // never replaces a good copy.
                       CacheManager.Instance.WriteToCache(assetConfigVersions[i],loadInfo.ResData, VersionType.Config);
                       countVersion = countVersion + 1;

                       // countVersion reaches BundleVersionCount only when both sets succeed in
                       // this pass, so the callback fires once per successful pass.
                       if (countVersion == BundleVersionCount && onVersionLoadFinished != null)
                       {
                           onVersionLoadFinished(true);
                       }
                   }
                   else
                   {
                       D.error("update assets config failed!");

                       var tipTitle = ScriptLocalization.Get("data_error_title", true);
                       var tipDescription = ScriptLocalization.Get("data_error_version_description", true);
                       NetWorkDetector.Instance.RetryTip(LoadOrUpdateAssetsConfig, tipTitle, tipDescription);
                       return;
                   }
               }
               else
               {
                   if (loadInfo != null && loadInfo.ResData != null)
                   {
                       try
                       {
                           string content = Utils.ByteArray2String(loadInfo.ResData);
                           if (asset2Bundle != null)
                           {
                               asset2Bundle.Merge(JsonReader.Deserialize<AssetConfigData>(content));
                           }
                       }
                       catch
                       {
                           // A cached copy that fails to parse is deleted, and the whole config
                           // step restarts.
                           if (File.Exists(assetConfigFullNames[i]))
                           {
                               File.Delete(assetConfigFullNames[i]);
                               LoadOrUpdateAssetsConfig();
                               return;
                           }
                       }

                       countVersion = countVersion + 1;
                       if (countVersion == BundleVersionCount && onVersionLoadFinished != null)
                       {
                           onVersionLoadFinished(true);
                       }
                   }
                   else
                   {
                       D.error("load assets config failed!");

                       var tipTitle = ScriptLocalization.Get("data_error_title", true);
                       var tipDescription = ScriptLocalization.Get("data_error_version_description", true);
                       NetWorkDetector.Instance.RetryTip(LoadOrUpdateAssetsConfig, tipTitle, tipDescription);
                       return;
                   }
               }
           }
       }

       private void LoadOrUpdateBundleVersionList()
       {

           var batch = LoaderManager.inst.PopBatch();
           for (var i = 0; i < bundleVersions.Length; i++)
           {
               // E.g. version V for set 0 gives BundleCacheDir/V=BundleVersionList_R.json; whether
               // that file exists decides between local and remote loading.
               bundleVersionFullFileNames[i] = AssetConfig.BundleCacheDir +  "/" + bundleVersions[i] + '=' + bundleVersionFileNames[i];
               var isBundleCached = File.Exists(bundleVersionFullFileNames[i]);
               if (!isBundleCached)
               {
                   batch.Add(bundleVersionFileNames[i], NetApi.inst.BuildBundleUrlByVersion("VersionList.json", bundleVersions[i]),null, false, forceEncrypt: false);
               }
               else
               {
                   batch.Add(bundleVersionFileNames[i], NetApi.inst.BuildLocalBundleUrl(bundleVersions[i] + '=' + bundleVersionFileNames[i]) , null, false, forceEncrypt: false);
               }

               MarkBundleVersionLoadFromRemote(bundleVersionFileNames[i], !isBundleCached);
           }

           batch.finishedEvent += OnLoadOrUpdateBundleVersionList;
           LoaderManager.inst.Add(batch, false, false);
       }

       private void OnLoadOrUpdateBundleVersionList(LoaderBatch batch)
       {
           batch.finishedEvent -= OnLoadOrUpdateBundleVersionList;

           string bundleVersionHead = string.Empty;
           string versionBundleName = string.Empty;
           for (var i = 0; i < bundleVersionFileNames.Length; i++)
           {
               bundleVersionHead = bundleVersions[i] + '=';
               LoaderInfo loadInfo = batch.GetResultInfo(bundleVersionFileNames[i]);
               var isBundleFromRemote = IsBundleVersionFromRemote(bundleVersionFileNames[i]);
               if (isBundleFromRemote)
               {
                   if (loadInfo != null && loadInfo.ResData != null)
                   {
                       var content = Utils.ByteArray2String(loadInfo.ResData);

                       var logList = JsonReader.Deserialize<Dictionary<string, string>>(content);
                       foreach (var entry in logList)
                       {
                           if(newversionlist.ContainsKey(entry.Key))
                           {
                               break;
                           }
                           // The config entry is renamed per set, so the R and G lists do not
                           // collide on assetsconfig.json.
                           if (entry.Key.ToLower().Equals("assetsconfig.json".ToLower()))
                           {
                               versionBundleName = assetConfigVersions[i];
                           }
                           else
                           {
                               versionBundleName = string.Empty;
                           }
                           newversionlist.Add(string.IsNullOrEmpty(versionBundleName) ? entry.Key : versionBundleName, entry.Value);
                           // Only names containing ".assetbundle" get a version head that
                           // GetBundleVersionHead can return.
                           if (entry.Key.Contains(".assetbundle"))
                           {
                               bundleVersionDict.Add(entry.Key, bundleVersions[i]);
                           }


                       }

                       //成功加载后才进行缓存
                       Utils.WriteFile(bundleVersionFullFileNames[i], loadInfo.ResData);
                   }
                   else
                   {
                       D.error("updated bundle version list failed!");

                       var tipTitle = ScriptLocalization.Get("data_error_title", true);
                       var tipDescription = ScriptLocalization.Get("data_error_version_description", true);
                       // A failed remote list offers a retry of the whole list step and stops
                       // here, so config loading does not start.
                       NetWorkDetector.Instance.RetryTip(LoadOrUpdateBundleVersionList, tipTitle, tipDescription);
                       return;
                   }
               }
               else
               {
                   if (loadInfo != null && loadInfo.ResData != null)
                   {
                       Dictionary<string, string> logList = null;
                       try
                       {
                           var content = Utils.ByteArray2String(loadInfo.ResData);
                           logList = JsonReader.Deserialize<Dictionary<string, string>>(content);
                       }
                       catch
                       {
                           if (File.Exists(bundleVersionFullFileNames[i]))
                           {
                               File.Delete(bundleVersionFullFileNames[i]);
                               LoadOrUpdateBundleVersionList();
                               return;
                           }
                       }
                       foreach (var entry in logList)
                       {

                           if (newversionlist.ContainsKey(entry.Key))
                           {
                               break;
                           }
                           if (entry.Key.ToLower().Equals("assetsconfig.json".ToLower()))
                           {
                               versionBundleName = assetConfigVersions[i];
                           }
                           else
                           {
                               versionBundleName = string.Empty;
                           }
                           newversionlist.Add(string.IsNullOrEmpty(versionBundleName) ? entry.Key : versionBundleName, entry.Value);
                           if (entry.Key.Contains(".assetbundle"))
                           {
                               bundleVersionDict.Add(entry.Key, bundleVersions[i]);
                           }


                       }
                   }
                   else
                   {
                       // A missing local list only logs an error, and config loading still starts
                       // below.
                       D.error("load bundle version list failed!");
                   }

               }
           }

           // Runs after both lists have been processed, so config versions can be looked up in
           // newversionlist.
           LoadOrUpdateAssetsConfig();
       }

       /// <summary>
       /// Returns null for a null name, for an unknown name, and while the list is still empty when
       /// assets come from bundles; e.g. "assetsconfig_r.json" yields the set 0 config version.
       /// </summary>
       public string GetVersion(string name, VersionType type)
       {
           if (name == null)
           {
               return null;
           }

           if (newversionlist.Count == 0 && AssetManager.IsLoadAssetFromBundle)
           {
               D.error("version list init error");
               return null;
           }

           // name is reused as the out variable, so on success it holds the found version.
           return  newversionlist.TryGetValue(name, out name) ? name : null;
       }

       /// <summary>
       /// Returns an empty string for names with no recorded set.
       /// </summary>
       public string GetBundleVersionHead(string bundleName)
       {
           if (bundleVersionDict.ContainsKey(bundleName))
           {
               return bundleVersionDict[bundleName];
           }
           return string.Empty;
       }

       /// <summary>
       /// Clears the version list and drops the shared instance, so the next Instance access builds
       /// a fresh manager.
       /// </summary>
       public void Dispose()
       {
           newversionlist.Clear();
           _instance = null;
       }
   }
