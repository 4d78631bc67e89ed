/*
 * Builds a zip of the config folder's files in the config cache folder and extracts zip archives
 * into a directory. UnZipFile streams each entry out and sends every output path through
 * GetEntryPath, which rejects any path that would leave the target directory; that exception
 * becomes a false return with its message in err.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

public class SharpZipUtil
{
    /// <summary>
    /// Only top-level files are taken, since Directory.GetFiles is not recursive; paths containing
    /// ".meta" are skipped and each entry is named by its bare file name. Exceptions reach the
    /// caller unchanged.
    /// </summary>
    public static void ZipConfigs(string name = "config.zip")
    {
        try
        {
            string[] files = Directory.GetFiles(BuildConfig.CONFIG_FOLDER);

            if (!Directory.Exists(BuildConfig.CONFIG_CACHE_FOLDER))
            {
                Directory.CreateDirectory(BuildConfig.CONFIG_CACHE_FOLDER);
            }

            string filename = Path.Combine(BuildConfig.CONFIG_CACHE_FOLDER, name);

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            using (ZipOutputStream s = new ZipOutputStream(File.Create(filename)))
            {
                s.SetLevel(9);
                byte[] buffer = new byte[4096];

                foreach (string file in files)
                {
                    if (file.Contains(".meta"))
                        continue;

                    ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                    entry.DateTime = DateTime.Now;
                    s.PutNextEntry(entry);

                    using (FileStream fs = File.OpenRead(file))
                    {
                        int sourceBytes;
                        // Copies in 4096-byte chunks until Read returns 0.
                        do
                        {
                            sourceBytes = fs.Read(buffer, 0, buffer.Length);
                            s.Write(buffer, 0, sourceBytes);
                        } while (sourceBytes > 0);
                    }
                }
                // Finish writes the zip central directory that lists the entries.
                s.Finish();
                s.Close();
            }
        }
        catch (Exception) { throw; }
    }

    /// <summary>
    /// Returns false with a message in err for an empty path, a missing file or any exception; a
    /// null path falls through to File.Exists, which returns false for null.
    /// </summary>
    public static bool UnZipFile(string zipFilePath, string unZipDir, out string err)
    {
        err = string.Empty;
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
            //读取压缩文件(zip文件)，准备解压缩
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipFilePath)))
            {
                ZipEntry theEntry;

                string rootDir = "";
                //根目錄下的第一個子文件夾的名稱

                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // For entry "a/b/c.txt" this yields folder "a/b" and file name "c.txt"; a
                    // directory entry "a/" yields an empty file name, so only the folder is
                    // created.
                    rootDir = Path.GetDirectoryName(theEntry.Name);
                    //得到根目錄下的第一級子文件夾的名稱

                    string fileName = Path.GetFileName(theEntry.Name);
                    //根目錄下的第一級子文件夾下的文件名稱

                    if (rootDir.Length > 0)
                    {
                        Directory.CreateDirectory(GetEntryPath(unZipDir, rootDir));
                        //按根目錄下的第一級子文件夾的名稱作為文件夾名稱，在解壓目錄下創建相應的文件夾
                    }

                    if (fileName != String.Empty)
                    {
                        using (FileStream sw = File.Create(GetEntryPath(unZipDir, theEntry.Name)))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];

                            while (true)
                            {
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    sw.Write(data, 0, size);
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
        catch (Exception err2)
        {
            err = err2.Message;
            return false;
        }
        return true;
    }

    private static string GetZipFileName()
    {
        return "config.zip";
    }

    /// <summary>
    /// Resolves entryName under baseDir, or under the current directory when baseDir is null or
    /// empty. The added trailing separator stops a sibling like "/out2" from passing the prefix
    /// test for "/out"; with root "/out/", entry "../x" resolves to "/x" and throws.
    /// </summary>
    private static string GetEntryPath(string baseDir, string entryName)
    {
        string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
        {
            root += Path.DirectorySeparatorChar;
        }
        string fullPath = Path.GetFullPath(Path.Combine(root, entryName));
        if (!fullPath.StartsWith(root, StringComparison.Ordinal))
        {
            throw new IOException("解压路径超出目标目录：" + entryName);
        }
        return fullPath;
    }

}
