/// <summary>
/// Decides per request whether payloads go through AesCoder. Open switches encryption on and
/// initializes the AES engine; Close tears it down. NeedEncrypt gates LoaderEncode, which
/// serializes PostData to JSON and then either encrypts it or converts it to bytes. It also gates
/// LoaderDecode, which decrypts ResData when needed and then gunzips it into a string.
/// </summary>
public static class Encryptor
{
    public static bool IsOpen = false;

    public static void Open(string key)
    {
        IsOpen = true;
        AesCoder.Initialize();
    }

    public static void Close()
    {
        AesCoder.Finalize();
        IsOpen = false;
    }

    public static bool NeedEncrypt(LoaderInfo info)
    {
        if (info == null) return false;

        if (!IsOpen)
        {
            return false;
        }

        // Types 1 and 2 are always encrypted while open; other types are encrypted only when
        // ForceEncrypt is set.
        if (info.Type == 2 || info.Type == 1)
        {
            return true;
        }

        if (info.ForceEncrypt)
        {
            return true;
        }

        return false;
    }

    public static byte[] LoaderEncode(LoaderInfo info)
    {
        if (info == null)
        {
            return null;
        }

        byte[] res = null;

        string jsonStr = Utils.Object2Json(info.PostData);
        if (NeedEncrypt(info))
        {
            res = AesCoder.Encode(jsonStr);
        }
        else
        {
            res = Utils.Json2ByteArray(jsonStr);
        }
        return res;
    }

    public static string LoaderDecode(LoaderInfo info)
    {
        if (info == null)
        {
            return null;
        }
        string res = null;
        byte[] descryptBuf = null;

        byte[] chunk = info.ResData;
        try
        {
            if (NeedEncrypt(info))
            {
                chunk = AesCoder.Decode2Bytes(chunk);
            }
        }
        catch (System.Exception e)
        {
            // After a decrypt failure, chunk still holds the undecrypted ResData and goes on to
            // the gzip step.
            D.error(string.Format("[LoaderDecode] Decode2Bytes error: {0}", e.Message));
        }
        descryptBuf = Utils.DecodeByGzip(chunk);
        res = Utils.ByteArray2String(descryptBuf);
        return res;
    }
}
