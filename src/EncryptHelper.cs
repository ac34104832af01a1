/*
 * Turns a string into Base64 text and back with AES, using one key and IV held in the class, so
 * text from Encrypt only decrypts with these same two arrays.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Reversible encoding of the stored account (AES with a key fixed in code).
/// </summary>
public static class EncryptHelper
{
    /// <summary>
    /// The key must be a valid AES key length and the IV a single 16-byte block, or creating the
    /// encryptor or decryptor throws.
    /// </summary>
    private static readonly byte[] key = Encoding.UTF8.GetBytes("MapAccountKey-0123456789abcdefgh");
    private static readonly byte[] iv = Encoding.UTF8.GetBytes("MapAccountIV-012");

    public static string Encrypt(string str)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(str);
        using (Aes aes = Aes.Create())
            return Convert.ToBase64String(aes.CreateEncryptor(key, iv).TransformFinalBlock(bytes, 0, bytes.Length));
    }

    public static string Decrypt(string str)
    {
        // Non-Base64 input throws a FormatException here; data not made with this key and IV
        // usually fails at the padding check in TransformFinalBlock.
        byte[] bytes = Convert.FromBase64String(str);
        using (Aes aes = Aes.Create())
            return Encoding.UTF8.GetString(aes.CreateDecryptor(key, iv).TransformFinalBlock(bytes, 0, bytes.Length));
    }
}
