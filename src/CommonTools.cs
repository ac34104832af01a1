/*
 * Helpers for translating keys through LanguageManager as string extensions, and for computing a
 * file's MD5 checksum as lowercase hexadecimal text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class CommonTools
{
    public static string SetTranslation(this string key)
    {
        return LanguageManager.Ins.TransByKey(key);
    }
    public static string SetTranslation(this string key,params object[] args)
    {
        return LanguageManager.Ins.TransByKey(key, args);
    }
    public static string GetMD5HashFromFile(string fileName)
    {
        try
        {
            // FileMode.Open throws if the file is missing.
            FileStream file = new FileStream(fileName, System.IO.FileMode.Open);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(file);
            file.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                // "x2" writes each byte as two lowercase hex digits, so the 16-byte hash becomes
                // 32 characters.
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (Exception ex)
        {
            // Any failure is rethrown as a plain Exception that carries only the original message.
            throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
        }
    }
}
