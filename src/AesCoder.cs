/*
 * Wraps one process-wide AES engine that turns strings into ciphertext and turns ciphertext back
 * into text or raw bytes. Initialize must run first. It parses the hex key and IV, sets up AES-128
 * in CBC mode with PKCS7 padding, and caches one encryptor and one decryptor in static fields.
 * Encode, Decode and Decode2Bytes all reuse those two transforms. Finalize drops them and clears
 * the engine, so the coding methods have no transform until Initialize runs again.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;

public class AesCoder
{
    private static Aes _aes;
    private static ICryptoTransform _encryptor;
    private static ICryptoTransform _decryptor;

    /// <summary>
    /// Reads the two hex characters at offset and packs them into one byte, the first as the high
    /// nibble; for example "3F" gives 3&lt;&lt;4 | 15 = 63. It throws if either character is not a
    /// hex digit or if offset+1 is past the end.
    /// </summary>
    public static byte ConvertHex2Byte(string code, int offset)
    {
        int high = Convert.ToInt32(code[offset].ToString(), 16);
        int low = Convert.ToInt32(code[offset + 1].ToString(), 16);

        return (byte)((high << 4) | low);
    }
    public static void Initialize()
    {
        const string ss_key = "00000000000000000000000000000000";
        const string ss_iv = "00000000000000000000000000000000";

        // Each byte takes two hex characters, so 32 characters give the 16 bytes that AES-128
        // needs. The IV array is sized from the key string, so both strings must be the same
        // length.
        byte[] hashBytesKey = new byte[ss_key.Length / 2];
        byte[] hashBytesIV = new byte[ss_key.Length / 2];
        for (int i = 0; i < ss_key.Length; i += 2)
        {
            hashBytesKey[i / 2] = ConvertHex2Byte(ss_key, i);
            hashBytesIV[i / 2] = ConvertHex2Byte(ss_iv, i);
        }


        // Falls back to AesManaged when the factory returns null; the exception below is reached
        // only if both give nothing.
        _aes = Aes.Create();
        if (_aes == null)
        {
            _aes = new AesManaged();
        }
        if (_aes == null)
        {
            throw new Exception("[Encryptor]Aes Create Fail.");
        }
        // Key and block sizes are set before Key and IV so that the 16-byte arrays match the
        // declared sizes.
        _aes.KeySize = 128;
        _aes.BlockSize = 128;
        _aes.Key = hashBytesKey;
        _aes.IV = hashBytesIV;
        _aes.Padding = PaddingMode.PKCS7;
        _aes.Mode = CipherMode.CBC;

        // Both transforms are built once from the settings above and shared by every later call,
        // so changing the settings afterwards does not reach them.
        _encryptor = _aes.CreateEncryptor();
        _decryptor = _aes.CreateDecryptor();
    }

    public static void Finalize()
    {
        _encryptor = null;
        _decryptor = null;
        if (_aes != null)
        {
            _aes.Clear();
            _aes = null;
        }
    }

    public static byte[] Encode(string plainText)
    {
        if (plainText == null || plainText.Length <= 0)
        {
            throw new ArgumentNullException("plainText");
        }

        byte[] res = null;
        using (MemoryStream msEncrypt = new MemoryStream())
        {
            using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, _encryptor, CryptoStreamMode.Write))
            {
                using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                {
                    swEncrypt.Write(plainText);
                }
                // ToArray runs after the StreamWriter is disposed, because disposing flushes the
                // text through the CryptoStream and writes the final padded block; reading earlier
                // would return incomplete ciphertext.
                res = msEncrypt.ToArray();
            }
        }
        return res;
    }

    public static string Decode(byte[] cipherText)
    {
        // Empty input is rejected with ArgumentNullException, the same as null.
        if (cipherText == null || cipherText.Length <= 0)
        {
            throw new ArgumentNullException("cipherText");
        }

        string plaintext = null;
        using (MemoryStream msDecrypt = new MemoryStream(cipherText))
        {
            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, _decryptor, CryptoStreamMode.Read))
            {
                using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                {
                    // ReadToEnd pulls every block through the decryptor and strips the PKCS7
                    // padding; a wrong key or corrupt data throws here.
                    plaintext = srDecrypt.ReadToEnd();
                }
            }
        }
        return plaintext;
    }

    public static byte[] Decode2Bytes(byte[] cipherData)
    {
        if (cipherData == null || cipherData.Length <= 0)
        {
            throw new ArgumentNullException("cipherData");
        }

        byte[] originalData = null;
        using (MemoryStream originStream = new MemoryStream())
        {
            // Unlike Decode, this pushes ciphertext through the decryptor in write mode, so the
            // plaintext lands in originStream as raw bytes with no text decoding.
            using (CryptoStream encryptedStream = new CryptoStream(originStream, _decryptor, CryptoStreamMode.Write))
            {
                encryptedStream.Write(cipherData, 0, cipherData.Length);
                // FlushFinalBlock processes the last block and removes the padding; without it
                // ToArray would miss the final bytes. It throws on a partial block or invalid
                // padding.
                encryptedStream.FlushFinalBlock();
                originalData = originStream.ToArray();
            }
        }
        return originalData;
    }
}
