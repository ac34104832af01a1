/*
 * Drives the language dropdown. Start fills it with the langName of each entry in DownloadJson's
 * language list, in list order. The loadSaveComplate handler selects the entry whose langCode plus
 * .json matches the saved Language preference. OnLanguageChanged maps the chosen option back to a
 * language by its display name, asks LanguageManager to switch, plays the switch sound and shows
 * the translated ratio.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Newtonsoft.Json;
using System;
using JEngine.Core;

public class TranslationSelect : MonoBehaviour, IPointerClickHandler
{
    public Dropdown dropdown;
    public Text ratioTranslated;
    public AudioClip ClickedSound;
    public AudioClip ClickedSoundSwitch;

    //解析Json
    private static T ParseJson<T>(string filename)
    {
        try
        {
            string path = Application.persistentDataPath + "/Resources/" + filename + ".json";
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

    private void Awake()
    {
        PlayerPref.loadSaveComplate += () =>
        {
            for (int index = 0; index < DownloadJson.Instance.languages.Count; index++)
            {
                if (DownloadJson.Instance.languages[index].langCode + ".json" == PlayerPref.GetString("Language"))
                {
                    // Option indexes match list indexes only because Start adds the options in the
                    // same order. Setting value raises the dropdown's onValueChanged when the
                    // index changes.
                    dropdown.value = index;
                    break;
                }
            }
        };
    }

    private void Start()
    {
        dropdown.options.Clear();
        for (int index = 0; index < DownloadJson.Instance.languages.Count; index++)
        {
            Language language = DownloadJson.Instance.languages[index];
            dropdown.options.Add(new Dropdown.OptionData() { text = language.langName });
        }
    }

    public void OnClick(BaseEventData eventData)
    {
        AudioManager.Instance.PlayAudioOnce(ClickedSound);
    }

    public void OnLanguageChanged(int num)
    {
        foreach (Language language in DownloadJson.Instance.languages)
        {
            // Matching is by display text, so two languages with the same langName resolve to the
            // first one.
            if(language.langName == dropdown.options[num].text)
            {
                LanguageManager.Ins.SetShowLanguage(language.langCode); 
                AudioManager.Instance.PlayAudioOnce(ClickedSoundSwitch);
                // Example: a ratioTranslated of 87.456 is shown as 87.46%.
                ratioTranslated.text = language.summary.ratioTranslated.ToString("f2") + "%";
                break;
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        AudioManager.Instance.PlayAudioOnce(ClickedSound);
    }
}
