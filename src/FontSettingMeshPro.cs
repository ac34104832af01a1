/*
 * TextMesh Pro version of the font swap. It loads the ja-jp SDF and zh-cn2 SDF assets, replacing
 * any assigned in the inspector, and picks the Japanese one only when the saved Language
 * preference is ja-JP.json. It subscribes in OnEnable and unsubscribes in OnDisable, so it reacts
 * to language changes only while active.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 改变字体类型 中文默认字体 日文 日文字体 不改变不切换语言 使用未操作
/// </summary>
[DisallowMultipleComponent]
public class FontSettingMeshPro : MonoBehaviour
{
    public TMP_FontAsset zh_CN; //日语中文默认同一个字体
    public TMP_FontAsset ja_JP; //日语字体
    private TMP_Text m_text;

    private void Awake()
    {
        zh_CN = Resources.Load<TMP_FontAsset>("zh-cn2 SDF");
        ja_JP = Resources.Load<TMP_FontAsset>("ja-jp SDF");
        m_text = GetComponent<TMP_Text>();
        ReSetText();
    }

    private void OnEnable()
    {
        // Reading Ins here creates the manager if it does not exist yet.
        LanguageManager.Ins.ReSetLanguage += ReSetText;
    }

    private void OnDisable()
    {
        if (LanguageManager.Ins != null)
            LanguageManager.Ins.ReSetLanguage -= ReSetText;
    }

    public void ReSetText()
    {
        if (m_text != null)
        {
            if (PlayerPref.GetString("Language") == "ja-JP.json")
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
