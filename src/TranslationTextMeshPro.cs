/*
 * TextMesh Pro counterpart of the translated label: Awake writes the translation of key into the
 * TMP_Text, and ReSetText rewrites it on language changes. It subscribes in OnEnable and
 * unsubscribes in OnDisable. OnEnable also compares the language captured at the last refresh with
 * the saved one and refreshes if they differ, so a change made while the object was inactive is
 * applied when it returns.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 改变文本语言类
/// </summary>
public class TranslationTextMeshPro: MonoBehaviour
{
    public string key;
	/// <summary>
    /// string.Format的参数，用于key中有参数时，无参数则无效
    /// </summary>
    [TooltipAttribute("string.Format的参数，用于key中有参数时，无参数则无效")]
    public string args;
	/// <summary>
    /// string.Format的参数是否也需要翻译，用于key及args中都有参数时，无参数则无效
    /// </summary>
    [TooltipAttribute("string.Format的参数是否也需要翻译，用于key及args中都有参数时，无参数则无效")]
    public bool translationArgs;
	private TMP_Text m_text;
    private string currentLanguage = "";
    private void Awake()
    {
        currentLanguage = PlayerPref.GetString("Language");
        if (key == null)
            key = GetComponent<TMP_Text>().text;
        if (key != null)
        {
            m_text = GetComponent<TMP_Text>();
            if (key.Contains("{0}") && args.Length > 0)
                m_text.text = CommonTools.SetTranslation(key, translationArgs ? CommonTools.SetTranslation(args) : args);
            else
                m_text.text = CommonTools.SetTranslation(key);
        }
    }

    private void OnEnable()
    {
        LanguageManager.Ins.ReSetLanguage += ReSetText;
        if (currentLanguage != PlayerPref.GetString("Language"))
        {
            ReSetText();
        }
    }
    private void OnDisable()
    {
        if (LanguageManager.Ins != null)
            LanguageManager.Ins.ReSetLanguage -= ReSetText;
    }
    private void ReSetText()
    {
        currentLanguage = PlayerPref.GetString("Language");
        if (m_text != null)
        {
            if (key.Contains("{0}") && args.Length > 0)
                m_text.text = CommonTools.SetTranslation(key, translationArgs ? CommonTools.SetTranslation(args) : args);
            else
                m_text.text = CommonTools.SetTranslation(key);
        }
    }


    /// <summary>
    /// Editor Reset fills key from the TMP_Text's current text.
    /// </summary>
    private void Reset()
    {
        if (GetComponent<TMP_Text>() != null)
        {
            key = GetComponent<TMP_Text>().text;
        }
    }

}
