/*
 * Keeps a legacy Text showing the translation of key. Awake subscribes to ReSetLanguage, takes the
 * current text as key when key is null, and writes the translation. ReSetText repeats the write on
 * each language change, and its string overload also replaces the key. When key contains {0} and
 * args is not empty, args fills the placeholder, itself translated first if translationArgs is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 改变文本语言类
/// </summary>
public class TranslationText : MonoBehaviour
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
	private Text m_text;
    private string currentLanguage = "";
    private void Awake()
    {
        currentLanguage = PlayerPref.GetString("Language");
        LanguageManager.Ins.ReSetLanguage += ReSetText;
        if (key == null)
            key = GetComponent<Text>().text;
        if (key != null)
        {
            m_text = GetComponent<Text>();
            if (m_text != null)
            {
                // Example: key "Level {0}" with args "5" takes the two-argument path; key "Level",
                // or empty args, takes the plain path.
                if (key.Contains("{0}") && args.Length > 0)
                    m_text.text = CommonTools.SetTranslation(key, translationArgs ? CommonTools.SetTranslation(args) : args);
                else
                    m_text.text = CommonTools.SetTranslation(key);
            }
        }
    }
    private void OnDestroy()
    {
        // Ins returns null once the manager has been destroyed, so the unsubscribe is skipped
        // then.
        if (LanguageManager.Ins != null)
            LanguageManager.Ins.ReSetLanguage -= ReSetText;
    }

    public void ReSetText()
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

    public void ReSetText(string str)
    {
        key = str;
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
    /// Editor Reset: fills key with the component's current text when the component is added or
    /// reset in the inspector.
    /// </summary>
    private void Reset()
    {
        if (GetComponent<Text>() != null)
        {
            key = GetComponent<Text>().text;
        }
    }

}
