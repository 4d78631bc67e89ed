/*
 * Gathers a device report at startup, sends it to the server's Player:checkClient action and then
 * removes itself. The report lists which configured paths exist on disk, whether a Bluetooth
 * library is present, key/value pairs from /proc/cpuinfo, and the Android build model and device
 * strings. The configured paths come from the file entry of the simulator-forbidden table, split
 * on '|'. A reply whose check_result is "0" shows an abnormal-login box, and all of its callbacks
 * quit the application.
 */
using System.IO;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class AndroidMonitorChecker : MonoBehaviour
{
    private Hashtable _allCpuDeviceInfo = new Hashtable();
    private List<string> _AllSpecialFile;

    /// <summary>
    /// The created object survives scene loads, and its Start sends the check.
    /// </summary>
    public static AndroidMonitorChecker CreateChecker()
    {
        var go = new GameObject("AndroidMonitorChecker");
        DontDestroyOnLoad(go);
        return go.AddComponent<AndroidMonitorChecker>();
    }

	void Start()
	{
        try
        {
            Logger.Log("check_client_request");
            RequestManager.inst.SendLoader("Player:checkClient", GetCheckReport(), (bool result, object data) =>
                {
                    Logger.Log("check_client_result");
                    // Unity's null check is false once the component is destroyed, so a late reply
                    // is ignored.
                    if (!this)
                    {
                        Logger.Log("check_client_skipped");
                        return;
                    }
                    if (result)
                    {
                        Hashtable d;
                        if (((d = data as Hashtable) != null) && (d["check_result"].ToString() == "0"))
                        {
                            Action act = () =>
                            {
                                Debug.Log("QUIT GAME");
                                Application.Quit();
                            };

                            string tmpTitle = I2.Loc.ScriptLocalization.Get("account_abnormal_login_title", true);
                            string tmpDescription = I2.Loc.ScriptLocalization.Get("account_abnormal_login_emulator_description", true);
                            string tmpBtnLable = I2.Loc.ScriptLocalization.Get("id_uppercase_okay", true);

                            UI.UIManager.inst.ShowNetErrorBox(tmpTitle, tmpDescription, tmpBtnLable, string.Empty,
                                NetErrorBlocker.ButtonState.OK_CENTER, act, act, act);
                        }
                    }
                    // The object is destroyed after any reply, whatever the result.
                    if (gameObject)
                    {
                        Logger.Log("check_client_destory_gameobject");
                        Destroy(gameObject);
                    }
                }, true, false);
        }
        catch (Exception e)
        {
            // Errors while building or sending the report are only logged, and the object then
            // stays alive.
            Logger.Error(e.Message);
        }
	}

    private void CollectAllCpuInfo()
    {
        // Cleared first so a repeat call does not mix old and new entries.
        _allCpuDeviceInfo.Clear();
        try
        {
            string cpuInfoPath = "/proc/cpuinfo";
            if (File.Exists(cpuInfoPath))
            {
                var lines = File.ReadAllLines(cpuInfoPath);
                foreach (var info in lines)
                {
                    // Only the first two parts are used, so a line such as "model name : X" gives
                    // the key "model name". For keys that repeat, as per-core lines do, only the
                    // first value is kept.
                    var keyValue = info.Split(':');
                    if (keyValue.Length >= 2)
                    {
                        string key = keyValue[0].Trim();
                        string value = keyValue[1].Trim();
                        if (!_allCpuDeviceInfo.ContainsKey(key))
                        {
                            _allCpuDeviceInfo.Add(key, value);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("GetCpuInfo Error: {0}",
                                            (string.IsNullOrEmpty(e.Message) ? "unknow" : e.Message)));
        }
    }

    /// <summary>
    /// Each read creates a new Java class handle and works only in an Android player.
    /// </summary>
    string BuildModel
    {
        get
        {
            AndroidJavaClass build;
            build = new AndroidJavaClass("android.os.Build");
            return build.GetStatic<string>("MODEL");
        }
    }

    string BuildDevice
    {
        get
        {
            AndroidJavaClass build;
            build = new AndroidJavaClass("android.os.Build");
            return build.GetStatic<string>("DEVICE");
        }
    }

    List<string> AllSpecialFile
    {
        get
        {
            // The table is read once per instance and then cached, including when no file entry
            // exists.
            if (_AllSpecialFile == null)
            {
                _AllSpecialFile = new List<string>();
                var sf = ConfigManager.inst.DB_SimulatorForbidden.Get("file");
                if (sf != null)
                {
                    string[] items = sf.value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    _AllSpecialFile.AddRange(items);
                }
            }
            return _AllSpecialFile;
        }
    }

    private bool SupportBlueTooth()
    {
        string bluetoothPath = "/system/lib/libbluetooth_jni.so";
        return File.Exists(bluetoothPath);
    }

    private Hashtable GetCheckReport()
    {
		CollectAllCpuInfo();
		Hashtable table = new Hashtable();
		ArrayList abFiles = new ArrayList ();
        foreach (var path in AllSpecialFile)
		{
			// A path counts when it exists as either a file or a directory.
			if (File.Exists(path) || Directory.Exists(path))
				abFiles.Add (path);
		}
		table.Add ("files", abFiles);
        table.Add("bluetoothSupport", SupportBlueTooth()?1:0);
        table.Add("Cpu", _allCpuDeviceInfo);
        table.Add("android_os_build_model", this.BuildModel);
        table.Add("android_os_build_device", this.BuildDevice);
        return table;
    }
}
