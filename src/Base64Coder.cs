/*
 * Obscures a string by adding to each character code the code of the matching character in a
 * repeating key, then returns the result as Base64 of its UTF-8 bytes. Decode reverses both steps.
 * Each method reuses its own static StringBuilder and resets it at the start of every call.
 */
using UnityEngine;
using System;
using System.Text;

public class Base64Coder : MonoBehaviour
{
    private static StringBuilder _encodeBuilder = new StringBuilder();
    private static StringBuilder _decodeBuilder = new StringBuilder();

    public static string Encode( string content, string key)
    {
        _encodeBuilder.Length = 0;

        int vChar;
        int vKey;
        int vCode;
        int contentLen = content.Length;
        int keyLen = key.Length;
        for (int i = 0; i < contentLen; i++)
        {
            vChar = content[i];
            // The key repeats: with a 3-character key, content index 4 uses key[1]. An empty key
            // makes i % keyLen throw.
            vKey = key[i % keyLen];
            // Example: 'a' (97) plus 'b' (98) gives 195, which is stored as char 195.
            vCode = vChar + vKey;
            _encodeBuilder.Append((char)vCode);
        }

        string enStr = _encodeBuilder.ToString();
        string base64Str = string.Empty;
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(enStr);
        try
        {
            base64Str = Convert.ToBase64String(bytes);
        }
        catch
        {
            base64Str = enStr;
        }

        return base64Str;
    }

    public static string Decode( string content, string key)
    {
        string base64Str = content;
        string decodeStr = string.Empty;
        // This call sits outside the try, so malformed Base64 throws to the caller.
        byte[] bytes = Convert.FromBase64String(base64Str);
        try
        {
            decodeStr = System.Text.Encoding.UTF8.GetString(bytes);
        }
        catch
        {
            decodeStr = base64Str;
        }

        _decodeBuilder.Length = 0;

        int vChar;
        int vKey;
        int vCode;
        int contentLen = decodeStr.Length;
        int keyLen = key.Length;
        for (int i = 0; i < contentLen; i++)
        {
            vChar = decodeStr[i];
            vKey = key[i % keyLen];
            // Subtracting the same key character at the same index restores the original code; for
            // example 195 - 98 = 97, which is 'a'.
            vCode = vChar - vKey;
            _decodeBuilder.Append((char)vCode);
        }

        return _decodeBuilder.ToString();
    }
}
