/*
 * Packs and unpacks zip archives with SharpZipLib. ZipFiles compresses the top-level files of the
 * streaming assets folder into data.zip beside them. UnZipFile extracts an archive into a folder
 * and uses IsInsideDir to skip entries that would land outside it. Start only calls
 * SharpZipUtil.ZipConfigs.
 */
using System;
using System.IO;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

public class SharpZipTest : MonoBehaviour {

    // Use this for initialization
    void Start()
    {

        SharpZipUtil.ZipConfigs("config.zip");
    }

    public void ZipFiles()
    {
        try
        {
			// The folder is listed before data.zip is created, so only an existing data.zip can
			// appear in the list, and the loop skips it by name.
			string[] strGropsFiles = Directory.GetFiles(Application.streamingAssetsPath);
			
			
			using (ZipOutputStream s = new ZipOutputStream(File.Create(Application.streamingAssetsPath + "/data.zip")))
            {
                s.SetLevel(9);
                byte[] buffer = new byte[4096];
				
                foreach (string file in strGropsFiles)
                {
                    if (Path.GetFileName(file) == "data.zip")
                    {
                        continue;
                    }
                    // Entries use the bare file name, so the archive is flat. GetFiles lists only
                    // top-level files, so subfolders are not included.
                    ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                    entry.DateTime = DateTime.Now;
                    s.PutNextEntry(entry);

                    using (FileStream fs = File.OpenRead(file))
                    {
                        int sourceBytes;
                        do
                        {
                            sourceBytes = fs.Read(buffer, 0, buffer.Length);//读取文档流
                            s.Write(buffer, 0, sourceBytes);
                        } while (sourceBytes > 0);
                    }
                }

                s.Finish();
                s.Close();
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// 解压zip格式文件。
    /// </summary>
    /// <param name="zipFilePath">压缩文件路径</param>
    /// <param name="unZipDir">解压文件存放路径</param>
    /// <param name="err">出错信息</param>
    /// <returns>解压是否成功</returns>
    public bool UnZipFile(string zipFilePath, string unZipDir, out string err)
    {
        err = string.Empty;
        // Only the empty string is caught here. A null path falls through to File.Exists, which
        // returns false and gives the not-found error.
        if (zipFilePath == string.Empty)
        {
            err = "压缩文件不能为空！";
            return false;
        }
        if (!File.Exists(zipFilePath))
        {
            err = "压缩文件不存在！";
            return false;
        }

        try
        {
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipFilePath)))
            {
                ZipEntry theEntry;

                while ((theEntry = s.GetNextEntry()) != null)
                {

                    string directoryName = Path.GetDirectoryName(theEntry.Name);
                    string fileName = Path.GetFileName(theEntry.Name);
                    // Path.Combine returns theEntry.Name unchanged when that name is rooted, so
                    // absolute names are also checked by IsInsideDir.
                    string entryPath = Path.Combine(unZipDir, theEntry.Name);

                    // Entries that resolve outside unZipDir, such as ../x, are skipped without any
                    // error.
                    if (!IsInsideDir(unZipDir, entryPath))
                    {
                        continue;
                    }
					
                    //生成解压目录
                    if (directoryName.Length > 0)
                    {
                        Directory.CreateDirectory(Path.Combine(unZipDir, directoryName));
                    }

                    // A directory entry such as a/b/ has an empty file name, so only its folder is
                    // created.
                    if (fileName != String.Empty)
                    {

                        //解压文件到指定的目录
                        using (FileStream streamWriter = File.Create(entryPath))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                // Read on ZipInputStream stops at the end of the current entry, so
                                // 0 here means this entry is done, not the whole archive.
                                size = s.Read(data, 0, data.Length)  ;
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure, including one partway through, returns false, and files already
            // extracted stay on disk.
            err = ex.Message;
            return false;
        }
        return true;
    }

    private static bool IsInsideDir(string baseDir, string path)
    {
        // An empty or null base means the current directory. GetFullPath also resolves .. segments
        // before the comparison.
        string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
        {
            // The trailing separator stops /data/out from matching /data/output/x as if that path
            // were inside it.
            root += Path.DirectorySeparatorChar;
        }
        string full = Path.GetFullPath(path);
        // This is an ordinal, case-sensitive prefix test. For example, with root /data/out/ the
        // entry ../etc/x resolves to /data/etc/x and fails.
        return full.StartsWith(root, StringComparison.Ordinal);
    }

	// Update is called once per frame
	void Update () {
	
	}
}
