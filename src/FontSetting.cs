/*
 * Swaps a legacy Text component's font by language. It uses the ja-jp font from Resources when the
 * saved Language preference is ja-JP.json, and the zh-cn font for every other language. It
 * subscribes to LanguageManager's ReSetLanguage in Awake and unsubscribes in OnDestroy, so the
 * font follows later language changes.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 改变字体类型 中文默认字体 日文 日文字体 不改变不切换语言 使用未操作
/// </summary>
[DisallowMultipleComponent]
public class FontSetting : MonoBehaviour
{
    private Font zh_CN; //日语中文默认同一个字体
    private Font ja_JP; //日语字体
    private Text m_text;
    private void Awake()
    {
        zh_CN = Resources.Load<Font>("zh-cn");
        ja_JP = Resources.Load<Font>("ja-jp");
        m_text = GetComponent<Text>();
        LanguageManager.Ins.ReSetLanguage += ReSetText;
        ReSetText();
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
        if (m_text != null)
        {
            if(PlayerPref.GetString("Language") == "ja-JP.json")
            {
                if (m_text.font != ja_JP) m_text.font = ja_JP;
            }
            else
            {
                if (m_text.font != zh_CN) m_text.font = zh_CN;
            }
        }
    }

}
