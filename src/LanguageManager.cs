/*
 * Holds the active translation table and applies language changes. Ins lazily creates a persistent
 * singleton that loads the table for the saved Language preference from
 * persistentDataPath/Resources/LANGUAGE. SetShowLanguage saves the new choice and fetches the
 * remote MD5 list. It downloads the translation file if it is missing or its hash changed, reloads
 * the table, and raises ReSetLanguage so subscribed texts and fonts refresh. TransByKey falls back
 * to the key itself for anything missing, empty or failing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 语言管理类
/// </summary>
public class LanguageManager : MonoBehaviour
{
    public TMP_FontAsset zh_CN;
    public TMP_FontAsset ja_JP;
    private static LanguageManager m_languageManager;
    /// <summary>
    /// Set when the manager is destroyed. After that, Ins returns null instead of building a new
    /// object, so teardown code that touches Ins does not recreate the singleton.
    /// </summary>
    private static bool _applicationIsQuitting = false;
    /// <summary>
    /// Maps each key to its translated text; null when no file exists or parsing failed.
    /// </summary>
    private Dictionary<string, string> LangExDic;
    /// <summary>
    /// Raised after each table reload; subscribers reread their text or font.
    /// </summary>
    public Action ReSetLanguage;

    public static LanguageManager Ins
    {
        get
        {
            if (_applicationIsQuitting)
            {
                return null;
            }
            if (m_languageManager == null)
            {
                GameObject go = new GameObject("LanguageManager");
                m_languageManager = go.AddComponent<LanguageManager>();
                DontDestroyOnLoad(go);
                m_languageManager.InitExcelDic();
            }

            return m_languageManager;
        }
    }

    public void OnDestroy()
    {
        _applicationIsQuitting = true;
    }

    /// <summary>
    /// Takes the full file name, extension included. A missing file or bad JSON yields default,
    /// which is null for the dictionary, instead of an exception.
    /// </summary>
    private static T ParseJson<T>(string filename)
    {
        try
        {
            string path = Application.persistentDataPath + "/Resources/LANGUAGE/" + filename;
            if (File.Exists(path))
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
            }
            else
            {
                return default;
            }
        }
        catch (Exception e)
        {
            Debug.Log("File Parse" + e.Message);
            return default;
        }
    }

    public void SetShowLanguage(string lang)
    {
        // Normalises input: both ja-JP and ja-JP.json are stored as ja-JP.json.
        if (lang.Contains(".json")) lang = lang.Replace(".json", "");
        PlayerPref.SetString("Language", lang + ".json");
        // The MD5 list is downloaded on every change. If that fails, the last branch reloads
        // whatever file is already on disk.
        MyUnityWebRequest.Instance.DownloadFile(DownloadJson.Instance.Md5LangUrl,
            Application.persistentDataPath + "/Resources/file_lang_MD5.json",
            (UWR) =>
            {
                if (UWR.result == UnityWebRequest.Result.Success)
                {
                    DownloadJson.Instance.languages = DownloadJson.ParseJson<List<Language>>("Resources/file_lang_MD5");
                    foreach (Language language in DownloadJson.Instance.languages)
                    {
                        if(language.langCode + ".json" == PlayerPref.GetString("Language"))
                        {
                            // localLangJson maps a file name to the hash recorded for its
                            // downloaded copy; no entry means no copy has been fetched yet.
                            if (!DownloadJson.Instance.localLangJson.ContainsKey(language.langCode + ".json"))
                            {
                                MyUnityWebRequest.Instance.DownloadFile(DownloadJson.Instance.TranslationUrl + PlayerPref.GetString("Language"),
                            Application.persistentDataPath + "/Resources/LANGUAGE/" + PlayerPref.GetString("Language"),
                            (res) =>
                            {
                                // Recording the hash lets later switches to this language skip the
                                // download while the remote hash stays the same; a failed download
                                // records nothing, so the next switch fetches the file again.
                                if (res.result == UnityWebRequest.Result.Success)
                                {
                                    DownloadJson.Instance.localLangJson[language.langCode + ".json"] = language.md5Hash;
                                    DownloadJson.Instance.SaveJson();
                                }
                                LangExDic = ParseJson<Dictionary<string, string>>(PlayerPref.GetString("Language"));
                                if (ReSetLanguage != null)
                                    ReSetLanguage();
                            }, true);

                            }
                            else if (DownloadJson.Instance.localLangJson[language.langCode + ".json"] != language.md5Hash)
                            {
                                // The hash differs from the remote list, so the file is downloaded
                                // again and, once it has arrived, the stored hash is overwritten.
                                MyUnityWebRequest.Instance.DownloadFile(DownloadJson.Instance.TranslationUrl + PlayerPref.GetString("Language"),
                                Application.persistentDataPath + "/Resources/LANGUAGE/" + PlayerPref.GetString("Language"),
                                (res) =>
                                {
                                    if (res.result == UnityWebRequest.Result.Success)
                                    {
                                        DownloadJson.Instance.localLangJson[language.langCode + ".json"] = language.md5Hash;
                                        DownloadJson.Instance.SaveJson();
                                    }
                                    LangExDic = ParseJson<Dictionary<string, string>>(PlayerPref.GetString("Language"));
                                    if (ReSetLanguage != null)
                                        ReSetLanguage();
                                }, true);
                            }
                            else
                            {
                                // The hashes match, so the local file is reloaded without
                                // downloading.
                                LangExDic = ParseJson<Dictionary<string, string>>(PlayerPref.GetString("Language"));
                                if (ReSetLanguage != null)
                                    ReSetLanguage();
                            }
                            // Stops at the matching language. If no entry matches, nothing is
                            // reloaded and ReSetLanguage is not raised.
                            break;
                        }

                    }
                }
                else
                {
                    LangExDic = ParseJson<Dictionary<string, string>>(PlayerPref.GetString("Language"));
                    if (ReSetLanguage != null)
                        ReSetLanguage();
                }
            }, true);

    }


    //读取多语言
    private void InitExcelDic()
    {
        if (LangExDic == null)
        {
            LangExDic = ParseJson<Dictionary<string, string>>(PlayerPref.GetString("Language"));
        }
    }

    //读取多语言
    public string TransByKey(string key)
    {
        // Returns the translation when present and non-empty, and otherwise the key itself, so
        // untranslated UI shows the key. The catch also covers a null table when no file was
        // loaded.
        try
        {
            if (LangExDic.ContainsKey(key))
            {
                if (string.IsNullOrEmpty(LangExDic[key]))
                {
                    return key;
                }
                else
                {
                    return LangExDic[key];
                }
            }
            else
            {
                return key;
            }
        }
        catch (Exception)
        {
            return key;
        }
    }

    //多语言
    public string TransByKey(string key, params object[] args)
    {
        // Same lookup followed by string.Format. Example: an entry "{0} items" with args [3] gives
        // "3 items". If formatting fails, the catch formats the key instead.
        try
        {
            if (LangExDic.ContainsKey(key))
            {
                if (string.IsNullOrEmpty(LangExDic[key]))
                {
                    return string.Format(key, args);
                }
                else
                {
                    return string.Format(LangExDic[key], args);
                }

            }
            else
            {
                return string.Format(key, args);
            }
        }
        catch (Exception)
        {
            return string.Format(key, args);
        }
    }


}
