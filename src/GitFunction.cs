/*
 * Keeps a player's game data in Gitee gists through one scene component that logs in with the
 * OAuth password grant and then lists, reads, creates, patches and deletes gists. Data gists hold
 * Data_MELTEVEL and Time_MELTEVEL files; they are mirrored into gitFileDatas and the save panel,
 * with item keys converted through MonoController.GetID. One state gist holds Save_MELTEVEL, and
 * its id is kept under the gitSaveId preference. Login chains into user data and then the first
 * gist listing, which restores state and area. All request coroutines share account_token and a
 * client pool, and quitting is intercepted so uploads can finish first.
 */
using JEngine.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Unity component reached through the static Instance. Every request runs as a coroutine started
/// on this object, so the object has to stay alive and active until the callbacks arrive.
/// </summary>
public class GitFunction : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so an instance placed in the scene registers itself before anything calls
    /// the Instance getter.
    /// </summary>
    private static GitFunction instance = null;
    /// <summary>
    /// Pool of client pairs, each a two-element array of client id at index 0 and client secret at
    /// index 1. It is filled once in Start and never changed after that.
    /// </summary>
    private List<string[]> array_Client = new List<string[]>();
    /// <summary>
    /// Creates a bare GameObject carrying this component when nothing has registered yet.
    /// AddComponent runs Awake at once on the new active object, and Awake has already set instance
    /// before the getter assigns it. An object made this way has no UI references wired, so code
    /// that touches UserName, UserAvatar or Close needs the scene instance.
    /// </summary>
    public static GitFunction Instance
    {
        get
        {
            if (instance == null)
            {
                // 新建一个temp物体
                GameObject temp = new GameObject("GitFunction");
                instance = temp.AddComponent<GitFunction>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Keyed by gist id and holding only gists that contain a Data_MELTEVEL file. Content and Time
    /// are stored after their keys have gone through GetID. The two list coroutines clear and
    /// rebuild it, single fetches and updates overwrite entries, add inserts, and delete removes.
    /// </summary>
    public Dictionary<string, GitFileData> gitFileDatas = new Dictionary<string, GitFileData>();

    /// <summary>
    /// UI targets filled by _GetUserData after a successful login: the display name, the logout
    /// control that is switched on, and the avatar sprite.
    /// </summary>
    public Text UserName;
    public Text UserLogout;
    public Image UserAvatar;
    /// <summary>
    /// Switched on by the quit handler while a pending data upload holds the application open.
    /// </summary>
    public GameObject Close;

    /// <summary>
    /// OAuth access token, sent in each Gitee API request. An empty string means nobody is logged
    /// in, and SavePopup, SaveRevert and the quit and update paths branch on that.
    /// </summary>
    public string account_token = "";
    /// <summary>
    /// Set together with account_token from every successful token reply. RefreshToken only sends a
    /// refresh request while this is non-empty.
    /// </summary>
    public string refresh_token = "";
    /// <summary>
    /// Credentials from the last Login call, or from the stored ACCOUNT preference. They are reused
    /// when a rate-limited request logs in again, and they are written back encrypted once user
    /// data loads.
    /// </summary>
    string acont;
    string pswd;

    /// <summary>
    /// Working copy of the client pool. Login rebuilds it from array_Client, and each rate-limit
    /// reply removes the client in use. Retries started inside the coroutines do not rebuild it, so
    /// the pool only refills on the next explicit Login.
    /// </summary>
    List<string[]> array_Client_temp = new List<string[]>();

    /// <summary>
    /// Index into array_Client_temp of the client chosen by the latest _Login. The rate-limit
    /// handlers in every request read it to decide which pair to drop.
    /// </summary>
    int clientIndex = 0;
    /// <summary>
    /// Downloads an image from url into a readable texture and turns it into a sprite on
    /// UserAvatar, covering the full texture with its pivot at the centre.
    /// </summary>
    IEnumerator GetUserAvatar(string url)
    {
        using var www = new UnityWebRequest(url);
        DownloadHandlerTexture textureHandler = new DownloadHandlerTexture(true);
        www.downloadHandler = textureHandler;
        yield return www.SendWebRequest();
        try
        {
            // Unity's object truth test skips the step when no texture was produced, for example
            // after a failed download. The surrounding empty catch swallows any other exception,
            // such as a missing avatar Image.
            if (textureHandler.texture)
            {
                Texture2D texture = textureHandler.texture;

                UserAvatar.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }
        catch { }

    }
    /// <summary>
    /// Registers this object as the singleton and hooks the quit request. Returning false from a
    /// wantsToQuit handler cancels that quit, which AutoUpdateGistContentWithExit uses to finish an
    /// upload first.
    /// </summary>
    private void Awake()
    {
        instance = this;
        Application.wantsToQuit += AutoUpdateGistContentWithExit;
    }
    /// <summary>
    /// Builds the client pool. Login, and every retry after a rate-limit reply, draws from this
    /// list, so Start must have run before the first Login. With an empty pool, _Login would index
    /// into an empty list.
    /// </summary>
    private void Start()
    {
        // Two hundred pairs are added in total, 001 through 200. UnityEngine.Random.Range(0,
        // Count) with integers excludes the upper bound, so with a full pool the indices drawn are
        // 0 to 199.
        array_Client.Add(new string[] { "CLIENT_ID_001", "CLIENT_SECRET_001" });
        array_Client.Add(new string[] { "CLIENT_ID_002", "CLIENT_SECRET_002" });
        array_Client.Add(new string[] { "CLIENT_ID_003", "CLIENT_SECRET_003" });
        array_Client.Add(new string[] { "CLIENT_ID_004", "CLIENT_SECRET_004" });
        array_Client.Add(new string[] { "CLIENT_ID_005", "CLIENT_SECRET_005" });
        array_Client.Add(new string[] { "CLIENT_ID_006", "CLIENT_SECRET_006" });
        array_Client.Add(new string[] { "CLIENT_ID_007", "CLIENT_SECRET_007" });
        array_Client.Add(new string[] { "CLIENT_ID_008", "CLIENT_SECRET_008" });
        array_Client.Add(new string[] { "CLIENT_ID_009", "CLIENT_SECRET_009" });
        array_Client.Add(new string[] { "CLIENT_ID_010", "CLIENT_SECRET_010" });
        array_Client.Add(new string[] { "CLIENT_ID_011", "CLIENT_SECRET_011" });
        array_Client.Add(new string[] { "CLIENT_ID_012", "CLIENT_SECRET_012" });
        array_Client.Add(new string[] { "CLIENT_ID_013", "CLIENT_SECRET_013" });
        array_Client.Add(new string[] { "CLIENT_ID_014", "CLIENT_SECRET_014" });
        array_Client.Add(new string[] { "CLIENT_ID_015", "CLIENT_SECRET_015" });
        array_Client.Add(new string[] { "CLIENT_ID_016", "CLIENT_SECRET_016" });
        array_Client.Add(new string[] { "CLIENT_ID_017", "CLIENT_SECRET_017" });
        array_Client.Add(new string[] { "CLIENT_ID_018", "CLIENT_SECRET_018" });
        array_Client.Add(new string[] { "CLIENT_ID_019", "CLIENT_SECRET_019" });
        array_Client.Add(new string[] { "CLIENT_ID_020", "CLIENT_SECRET_020" });
        array_Client.Add(new string[] { "CLIENT_ID_021", "CLIENT_SECRET_021" });
        array_Client.Add(new string[] { "CLIENT_ID_022", "CLIENT_SECRET_022" });
        array_Client.Add(new string[] { "CLIENT_ID_023", "CLIENT_SECRET_023" });
        array_Client.Add(new string[] { "CLIENT_ID_024", "CLIENT_SECRET_024" });
        array_Client.Add(new string[] { "CLIENT_ID_025", "CLIENT_SECRET_025" });
        array_Client.Add(new string[] { "CLIENT_ID_026", "CLIENT_SECRET_026" });
        array_Client.Add(new string[] { "CLIENT_ID_027", "CLIENT_SECRET_027" });
        array_Client.Add(new string[] { "CLIENT_ID_028", "CLIENT_SECRET_028" });
        array_Client.Add(new string[] { "CLIENT_ID_029", "CLIENT_SECRET_029" });
        array_Client.Add(new string[] { "CLIENT_ID_030", "CLIENT_SECRET_030" });
        array_Client.Add(new string[] { "CLIENT_ID_031", "CLIENT_SECRET_031" });
        array_Client.Add(new string[] { "CLIENT_ID_032", "CLIENT_SECRET_032" });
        array_Client.Add(new string[] { "CLIENT_ID_033", "CLIENT_SECRET_033" });
        array_Client.Add(new string[] { "CLIENT_ID_034", "CLIENT_SECRET_034" });
        array_Client.Add(new string[] { "CLIENT_ID_035", "CLIENT_SECRET_035" });
        array_Client.Add(new string[] { "CLIENT_ID_036", "CLIENT_SECRET_036" });
        array_Client.Add(new string[] { "CLIENT_ID_037", "CLIENT_SECRET_037" });
        array_Client.Add(new string[] { "CLIENT_ID_038", "CLIENT_SECRET_038" });
        array_Client.Add(new string[] { "CLIENT_ID_039", "CLIENT_SECRET_039" });
        array_Client.Add(new string[] { "CLIENT_ID_040", "CLIENT_SECRET_040" });
        array_Client.Add(new string[] { "CLIENT_ID_041", "CLIENT_SECRET_041" });
        array_Client.Add(new string[] { "CLIENT_ID_042", "CLIENT_SECRET_042" });
        array_Client.Add(new string[] { "CLIENT_ID_043", "CLIENT_SECRET_043" });
        array_Client.Add(new string[] { "CLIENT_ID_044", "CLIENT_SECRET_044" });

        array_Client.Add(new string[] { "CLIENT_ID_045", "CLIENT_SECRET_045" });
        array_Client.Add(new string[] { "CLIENT_ID_046", "CLIENT_SECRET_046" });

        array_Client.Add(new string[] { "CLIENT_ID_047", "CLIENT_SECRET_047" });
        array_Client.Add(new string[] { "CLIENT_ID_048", "CLIENT_SECRET_048" });
        array_Client.Add(new string[] { "CLIENT_ID_049", "CLIENT_SECRET_049" });

        array_Client.Add(new string[] { "CLIENT_ID_050", "CLIENT_SECRET_050" });
        array_Client.Add(new string[] { "CLIENT_ID_051", "CLIENT_SECRET_051" });
        array_Client.Add(new string[] { "CLIENT_ID_052", "CLIENT_SECRET_052" });

        array_Client.Add(new string[] { "CLIENT_ID_053", "CLIENT_SECRET_053" });
        array_Client.Add(new string[] { "CLIENT_ID_054", "CLIENT_SECRET_054" });
        array_Client.Add(new string[] { "CLIENT_ID_055", "CLIENT_SECRET_055" });
        array_Client.Add(new string[] { "CLIENT_ID_056", "CLIENT_SECRET_056" });
        array_Client.Add(new string[] { "CLIENT_ID_057", "CLIENT_SECRET_057" });

        array_Client.Add(new string[] { "CLIENT_ID_058", "CLIENT_SECRET_058" });
        array_Client.Add(new string[] { "CLIENT_ID_059", "CLIENT_SECRET_059" });
        array_Client.Add(new string[] { "CLIENT_ID_060", "CLIENT_SECRET_060" });
        array_Client.Add(new string[] { "CLIENT_ID_061", "CLIENT_SECRET_061" });
        array_Client.Add(new string[] { "CLIENT_ID_062", "CLIENT_SECRET_062" });
        array_Client.Add(new string[] { "CLIENT_ID_063", "CLIENT_SECRET_063" });
        array_Client.Add(new string[] { "CLIENT_ID_064", "CLIENT_SECRET_064" });
        array_Client.Add(new string[] { "CLIENT_ID_065", "CLIENT_SECRET_065" });
        array_Client.Add(new string[] { "CLIENT_ID_066", "CLIENT_SECRET_066" });
        array_Client.Add(new string[] { "CLIENT_ID_067", "CLIENT_SECRET_067" });

        array_Client.Add(new string[] { "CLIENT_ID_068", "CLIENT_SECRET_068" });
        array_Client.Add(new string[] { "CLIENT_ID_069", "CLIENT_SECRET_069" });
        array_Client.Add(new string[] { "CLIENT_ID_070", "CLIENT_SECRET_070" });
        array_Client.Add(new string[] { "CLIENT_ID_071", "CLIENT_SECRET_071" });
        array_Client.Add(new string[] { "CLIENT_ID_072", "CLIENT_SECRET_072" });
        array_Client.Add(new string[] { "CLIENT_ID_073", "CLIENT_SECRET_073" });
        array_Client.Add(new string[] { "CLIENT_ID_074", "CLIENT_SECRET_074" });

        array_Client.Add(new string[] { "CLIENT_ID_075", "CLIENT_SECRET_075" });
        array_Client.Add(new string[] { "CLIENT_ID_076", "CLIENT_SECRET_076" });
        array_Client.Add(new string[] { "CLIENT_ID_077", "CLIENT_SECRET_077" });

        array_Client.Add(new string[] { "CLIENT_ID_078", "CLIENT_SECRET_078" });
        array_Client.Add(new string[] { "CLIENT_ID_079", "CLIENT_SECRET_079" });
        array_Client.Add(new string[] { "CLIENT_ID_080", "CLIENT_SECRET_080" });
        array_Client.Add(new string[] { "CLIENT_ID_081", "CLIENT_SECRET_081" });
        array_Client.Add(new string[] { "CLIENT_ID_082", "CLIENT_SECRET_082" });
        array_Client.Add(new string[] { "CLIENT_ID_083", "CLIENT_SECRET_083" });
        array_Client.Add(new string[] { "CLIENT_ID_084", "CLIENT_SECRET_084" });
        array_Client.Add(new string[] { "CLIENT_ID_085", "CLIENT_SECRET_085" });
        array_Client.Add(new string[] { "CLIENT_ID_086", "CLIENT_SECRET_086" });
        array_Client.Add(new string[] { "CLIENT_ID_087", "CLIENT_SECRET_087" });
        array_Client.Add(new string[] { "CLIENT_ID_088", "CLIENT_SECRET_088" });
        array_Client.Add(new string[] { "CLIENT_ID_089", "CLIENT_SECRET_089" });
        array_Client.Add(new string[] { "CLIENT_ID_090", "CLIENT_SECRET_090" });
        array_Client.Add(new string[] { "CLIENT_ID_091", "CLIENT_SECRET_091" });
        array_Client.Add(new string[] { "CLIENT_ID_092", "CLIENT_SECRET_092" });
        array_Client.Add(new string[] { "CLIENT_ID_093", "CLIENT_SECRET_093" });
        array_Client.Add(new string[] { "CLIENT_ID_094", "CLIENT_SECRET_094" });
        array_Client.Add(new string[] { "CLIENT_ID_095", "CLIENT_SECRET_095" });
        array_Client.Add(new string[] { "CLIENT_ID_096", "CLIENT_SECRET_096" });
        array_Client.Add(new string[] { "CLIENT_ID_097", "CLIENT_SECRET_097" });
        array_Client.Add(new string[] { "CLIENT_ID_098", "CLIENT_SECRET_098" });
        array_Client.Add(new string[] { "CLIENT_ID_099", "CLIENT_SECRET_099" });
        array_Client.Add(new string[] { "CLIENT_ID_100", "CLIENT_SECRET_100" });
        array_Client.Add(new string[] { "CLIENT_ID_101", "CLIENT_SECRET_101" });
        array_Client.Add(new string[] { "CLIENT_ID_102", "CLIENT_SECRET_102" });
        array_Client.Add(new string[] { "CLIENT_ID_103", "CLIENT_SECRET_103" });
        array_Client.Add(new string[] { "CLIENT_ID_104", "CLIENT_SECRET_104" });
        array_Client.Add(new string[] { "CLIENT_ID_105", "CLIENT_SECRET_105" });
        array_Client.Add(new string[] { "CLIENT_ID_106", "CLIENT_SECRET_106" });
        array_Client.Add(new string[] { "CLIENT_ID_107", "CLIENT_SECRET_107" });
        array_Client.Add(new string[] { "CLIENT_ID_108", "CLIENT_SECRET_108" });
        array_Client.Add(new string[] { "CLIENT_ID_109", "CLIENT_SECRET_109" });
        array_Client.Add(new string[] { "CLIENT_ID_110", "CLIENT_SECRET_110" });
        array_Client.Add(new string[] { "CLIENT_ID_111", "CLIENT_SECRET_111" });
        array_Client.Add(new string[] { "CLIENT_ID_112", "CLIENT_SECRET_112" });
        array_Client.Add(new string[] { "CLIENT_ID_113", "CLIENT_SECRET_113" });
        array_Client.Add(new string[] { "CLIENT_ID_114", "CLIENT_SECRET_114" });

        array_Client.Add(new string[] { "CLIENT_ID_115", "CLIENT_SECRET_115" });
        array_Client.Add(new string[] { "CLIENT_ID_116", "CLIENT_SECRET_116" });
        array_Client.Add(new string[] { "CLIENT_ID_117", "CLIENT_SECRET_117" });
        array_Client.Add(new string[] { "CLIENT_ID_118", "CLIENT_SECRET_118" });
        array_Client.Add(new string[] { "CLIENT_ID_119", "CLIENT_SECRET_119" });
        array_Client.Add(new string[] { "CLIENT_ID_120", "CLIENT_SECRET_120" });
        array_Client.Add(new string[] { "CLIENT_ID_121", "CLIENT_SECRET_121" });
        array_Client.Add(new string[] { "CLIENT_ID_122", "CLIENT_SECRET_122" });
        array_Client.Add(new string[] { "CLIENT_ID_123", "CLIENT_SECRET_123" });
        array_Client.Add(new string[] { "CLIENT_ID_124", "CLIENT_SECRET_124" });
        array_Client.Add(new string[] { "CLIENT_ID_125", "CLIENT_SECRET_125" });
        array_Client.Add(new string[] { "CLIENT_ID_126", "CLIENT_SECRET_126" });
        array_Client.Add(new string[] { "CLIENT_ID_127", "CLIENT_SECRET_127" });
        array_Client.Add(new string[] { "CLIENT_ID_128", "CLIENT_SECRET_128" });
        array_Client.Add(new string[] { "CLIENT_ID_129", "CLIENT_SECRET_129" });
        array_Client.Add(new string[] { "CLIENT_ID_130", "CLIENT_SECRET_130" });
        array_Client.Add(new string[] { "CLIENT_ID_131", "CLIENT_SECRET_131" });
        array_Client.Add(new string[] { "CLIENT_ID_132", "CLIENT_SECRET_132" });
        array_Client.Add(new string[] { "CLIENT_ID_133", "CLIENT_SECRET_133" });
        array_Client.Add(new string[] { "CLIENT_ID_134", "CLIENT_SECRET_134" });
        array_Client.Add(new string[] { "CLIENT_ID_135", "CLIENT_SECRET_135" });
        array_Client.Add(new string[] { "CLIENT_ID_136", "CLIENT_SECRET_136" });
        array_Client.Add(new string[] { "CLIENT_ID_137", "CLIENT_SECRET_137" });
        array_Client.Add(new string[] { "CLIENT_ID_138", "CLIENT_SECRET_138" });
        array_Client.Add(new string[] { "CLIENT_ID_139", "CLIENT_SECRET_139" });
        array_Client.Add(new string[] { "CLIENT_ID_140", "CLIENT_SECRET_140" });
        array_Client.Add(new string[] { "CLIENT_ID_141", "CLIENT_SECRET_141" });
        array_Client.Add(new string[] { "CLIENT_ID_142", "CLIENT_SECRET_142" });
        array_Client.Add(new string[] { "CLIENT_ID_143", "CLIENT_SECRET_143" });

        array_Client.Add(new string[] { "CLIENT_ID_144", "CLIENT_SECRET_144" });
        array_Client.Add(new string[] { "CLIENT_ID_145", "CLIENT_SECRET_145" });
        array_Client.Add(new string[] { "CLIENT_ID_146", "CLIENT_SECRET_146" });
        array_Client.Add(new string[] { "CLIENT_ID_147", "CLIENT_SECRET_147" });
        array_Client.Add(new string[] { "CLIENT_ID_148", "CLIENT_SECRET_148" });
        array_Client.Add(new string[] { "CLIENT_ID_149", "CLIENT_SECRET_149" });
        array_Client.Add(new string[] { "CLIENT_ID_150", "CLIENT_SECRET_150" });

        array_Client.Add(new string[] { "CLIENT_ID_151", "CLIENT_SECRET_151" });
        array_Client.Add(new string[] { "CLIENT_ID_152", "CLIENT_SECRET_152" });
        array_Client.Add(new string[] { "CLIENT_ID_153", "CLIENT_SECRET_153" });
        array_Client.Add(new string[] { "CLIENT_ID_154", "CLIENT_SECRET_154" });
        array_Client.Add(new string[] { "CLIENT_ID_155", "CLIENT_SECRET_155" });
        array_Client.Add(new string[] { "CLIENT_ID_156", "CLIENT_SECRET_156" });
        array_Client.Add(new string[] { "CLIENT_ID_157", "CLIENT_SECRET_157" });
        array_Client.Add(new string[] { "CLIENT_ID_158", "CLIENT_SECRET_158" });
        array_Client.Add(new string[] { "CLIENT_ID_159", "CLIENT_SECRET_159" });
        array_Client.Add(new string[] { "CLIENT_ID_160", "CLIENT_SECRET_160" });
        array_Client.Add(new string[] { "CLIENT_ID_161", "CLIENT_SECRET_161" });

        array_Client.Add(new string[] { "CLIENT_ID_162", "CLIENT_SECRET_162" });
        array_Client.Add(new string[] { "CLIENT_ID_163", "CLIENT_SECRET_163" });
        array_Client.Add(new string[] { "CLIENT_ID_164", "CLIENT_SECRET_164" });
        array_Client.Add(new string[] { "CLIENT_ID_165", "CLIENT_SECRET_165" });
        array_Client.Add(new string[] { "CLIENT_ID_166", "CLIENT_SECRET_166" });
        array_Client.Add(new string[] { "CLIENT_ID_167", "CLIENT_SECRET_167" });

        array_Client.Add(new string[] { "CLIENT_ID_168", "CLIENT_SECRET_168" });
        array_Client.Add(new string[] { "CLIENT_ID_169", "CLIENT_SECRET_169" });
        array_Client.Add(new string[] { "CLIENT_ID_170", "CLIENT_SECRET_170" });
        array_Client.Add(new string[] { "CLIENT_ID_171", "CLIENT_SECRET_171" });
        array_Client.Add(new string[] { "CLIENT_ID_172", "CLIENT_SECRET_172" });
        array_Client.Add(new string[] { "CLIENT_ID_173", "CLIENT_SECRET_173" });
        array_Client.Add(new string[] { "CLIENT_ID_174", "CLIENT_SECRET_174" });
        array_Client.Add(new string[] { "CLIENT_ID_175", "CLIENT_SECRET_175" });
        array_Client.Add(new string[] { "CLIENT_ID_176", "CLIENT_SECRET_176" });
        array_Client.Add(new string[] { "CLIENT_ID_177", "CLIENT_SECRET_177" });
        array_Client.Add(new string[] { "CLIENT_ID_178", "CLIENT_SECRET_178" });
        array_Client.Add(new string[] { "CLIENT_ID_179", "CLIENT_SECRET_179" });
        array_Client.Add(new string[] { "CLIENT_ID_180", "CLIENT_SECRET_180" });
        array_Client.Add(new string[] { "CLIENT_ID_181", "CLIENT_SECRET_181" });
        array_Client.Add(new string[] { "CLIENT_ID_182", "CLIENT_SECRET_182" });
        array_Client.Add(new string[] { "CLIENT_ID_183", "CLIENT_SECRET_183" });
        array_Client.Add(new string[] { "CLIENT_ID_184", "CLIENT_SECRET_184" });
        array_Client.Add(new string[] { "CLIENT_ID_185", "CLIENT_SECRET_185" });
        array_Client.Add(new string[] { "CLIENT_ID_186", "CLIENT_SECRET_186" });
        array_Client.Add(new string[] { "CLIENT_ID_187", "CLIENT_SECRET_187" });
        array_Client.Add(new string[] { "CLIENT_ID_188", "CLIENT_SECRET_188" });
        array_Client.Add(new string[] { "CLIENT_ID_189", "CLIENT_SECRET_189" });
        array_Client.Add(new string[] { "CLIENT_ID_190", "CLIENT_SECRET_190" });
        array_Client.Add(new string[] { "CLIENT_ID_191", "CLIENT_SECRET_191" });
        array_Client.Add(new string[] { "CLIENT_ID_192", "CLIENT_SECRET_192" });
        array_Client.Add(new string[] { "CLIENT_ID_193", "CLIENT_SECRET_193" });
        array_Client.Add(new string[] { "CLIENT_ID_194", "CLIENT_SECRET_194" });
        array_Client.Add(new string[] { "CLIENT_ID_195", "CLIENT_SECRET_195" });
        array_Client.Add(new string[] { "CLIENT_ID_196", "CLIENT_SECRET_196" });
        array_Client.Add(new string[] { "CLIENT_ID_197", "CLIENT_SECRET_197" });
        array_Client.Add(new string[] { "CLIENT_ID_198", "CLIENT_SECRET_198" });
        array_Client.Add(new string[] { "CLIENT_ID_199", "CLIENT_SECRET_199" });
        array_Client.Add(new string[] { "CLIENT_ID_200", "CLIENT_SECRET_200" });
    }
    /// <summary>
    /// Entry point after loading. It loads local preferences, then fetches a time stamp. Once the
    /// time arrives, it either logs in with the saved account or, with no saved account, restores
    /// the last area and default counts offline.
    /// </summary>
    public void LoadingComplete()
    {
        PlayerPref.LoadLocal();
        // The callback runs only when _GetCurrentTime finishes, and that request times out after
        // one second. The InvokeRepeating below does not wait for it and is scheduled straight
        // away.
        GetCurrentTime((str) =>
        {
            PlayerPref.SetString("CurrentTime", str);
            if (PlayerPref.HasKey("ACCOUNT"))
            {
                // ACCOUNT holds "account,password" encrypted. It is written only by _GetUserData
                // after a login has fetched user data successfully.
                string account = EncryptHelper.Decrypt(PlayerPref.GetString("ACCOUNT"));
                // Splits at the first comma only. For example, "user,pa,ss" gives acont "user",
                // and Substring(4 + 1) gives pswd "pa,ss", so a password may contain commas but an
                // account name may not.
                acont = account.Split(',')[0];
                pswd = account.Substring(acont.Length + 1);
                Login(acont, pswd);
            }
            else
            {
                // Area is stored as an enum name. An empty value means none was saved, so MD is
                // written and loaded as the default.
                if (PlayerPref.GetString("Area") != "")
                {
                    ItemAreaController.Instance.ReloadArea((Area)Enum.Parse(typeof(Area), PlayerPref.GetString("Area")));
                }
                else
                {
                    PlayerPref.SetString("Area", Area.MD.ToString());
                    ItemAreaController.Instance.ReloadArea(Area.MD);
                }
                GameController.Instance.initDefaultCount();
            }
        });
        // Schedules AutoUpdateGistContent to run for the first time after 300 seconds and then
        // every 300 seconds. InvokeRepeating looks the method up by name, so renaming
        // AutoUpdateGistContent breaks this silently.
        InvokeRepeating("AutoUpdateGistContent", 300, 300);
    }

    /// <summary>
    /// Instantiates the Tips prefab, sets its text and returns the controller, so callers can
    /// attach a callback to the dialog's confirm action.
    /// </summary>
    TipsController ShowTips(string text)
    {
        TipsController tips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
        tips.SetText(text);
        return tips;
    }

    /// <summary>
    /// Button handler that only shows a translated notice.
    /// </summary>
    public void nullFunction()
    {
        ShowTips(CommonTools.SetTranslation("功能开发中，敬请期待！"));
    }
    /// <summary>
    /// Each link button shows a confirmation through Utils.DoubleTips and opens the browser only
    /// from its confirm delegate.
    /// </summary>
    public void OpenWeb(string url)
    {
        Utils.DoubleTips("将打开浏览器访问，确认吗？", delegate { Application.OpenURL(url); });
    }
    public void MainHtml()
    {
        Utils.DoubleTips("将打开浏览器访问，确认吗？", delegate { Application.OpenURL("https://map.example/main.html"); });
    }
    public void Feedback()
    {
        Utils.DoubleTips("将打开浏览器访问，确认吗？", delegate { Application.OpenURL("https://feedback.example/products/000000/"); });
    }
    public void Course()
    {
        Utils.DoubleTips("将打开浏览器访问，确认吗？", delegate { Application.OpenURL("https://feedback.example/products/000000/faqs-more/?id=1001"); });
    }
    public void MaskMode()
    {
        Utils.DoubleTips("将打开浏览器访问，确认吗？", delegate { Application.OpenURL("https://feedback.example/products/000000/faqs-more/?id=1002"); });
    }
    public void AutoMode()
    {
        Utils.DoubleTips("将打开浏览器访问，确认吗？", delegate { Application.OpenURL("https://feedback.example/products/000000/faqs-more/?id=1003"); });
    }
    /// <summary>
    /// Opens the Gitee sign-up page after the same confirmation.
    /// </summary>
    public void Register()
    {
        Utils.DoubleTips("将打开浏览器访问，确认吗？", delegate { Application.OpenURL("https://gitee.com/signup"); });
    }

    /// <summary>
    /// Set by the quit handler once it has started the state upload. When the Application.Quit in
    /// the upload callback re-enters the handler, this flag lets the quit through instead of
    /// starting another upload.
    /// </summary>
    bool CanExit = false;

    /// <summary>
    /// Not logged in opens the Login prefab. Logged in refreshes the gist list first, so the save
    /// panel opens with current entries.
    /// </summary>
    public void SavePopup()
    {
        if (account_token.Length == 0)
        {
            Instantiate(JResource.LoadRes<GameObject>("Login.prefab", JResource.MatchMode.AutoMatch));
        }
        else
        {
            GetGistList((res) =>
            {
                SaveController.Instance.OpenClose(true, false);
            });
        }
    }
    /// <summary>
    /// Without a token, or when b is true, the revert UI opens at once. Otherwise the gist list is
    /// fetched, and the save panel and then the revert UI open only after the list arrives.
    /// </summary>
    public void SaveRevert(bool b)
    {
        if (account_token.Length == 0)
        {
            Instantiate(JResource.LoadRes<GameObject>("存档回溯UI.prefab", JResource.MatchMode.AutoMatch));
            return;
        }
        if (b)
        {
            Instantiate(JResource.LoadRes<GameObject>("存档回溯UI.prefab", JResource.MatchMode.AutoMatch));
        }
        else
        {
            GetGistList((res) =>
            {
                SaveController.Instance.OpenClose(true, false);
                Instantiate(JResource.LoadRes<GameObject>("存档回溯UI.prefab", JResource.MatchMode.AutoMatch));
            });
        }
    }

    /// <summary>
    /// Stores the credentials for later re-login, resets the client pool to all entries and starts
    /// the token request. The success and error callbacks reach only _Login's own outcome, not the
    /// later user data or gist list steps.
    /// </summary>
    public void Login(string account, string password, Action success = null, Action<string> error = null)
    {
        this.acont = account;
        this.pswd = password;
        // A fresh copy, so removals during retries never touch array_Client.
        array_Client_temp = new List<string[]>(array_Client);
        StartCoroutine(_Login(account, password, success, error));
    }
    /// <summary>
    /// Called by the Timerr interval set in _Login. Without a refresh token there is nothing to
    /// renew, so any recorded timer is cleared and the id reset to 0.
    /// </summary>
    public void RefreshToken()
    {
        if (refresh_token != "")
        {
            StartCoroutine(_RefreshToken());
        }
        else
        {
            // 无需登录禁止Timer
            if (RefreshTokenTimer != 0)
            {
                Timerr.ClearTimers();
                RefreshTokenTimer = 0;
            }
        }
    }
    /// <summary>
    /// Timer id returned by Timerr.SetInterval. 0 means no refresh timer is recorded, which is the
    /// value RefreshToken and _Login check before clearing timers.
    /// </summary>
    public int RefreshTokenTimer = 0;


    /// <summary>
    /// Password-grant token request. It picks a random client from the working pool and posts the
    /// form. Success stores both tokens, sets up periodic refresh and continues into _GetUserData.
    /// A rate-limit reply drops that client and starts this coroutine again with the same
    /// credentials, until one client is left.
    /// </summary>
    IEnumerator _Login(string account, string password, Action success, Action<string> error)
    {
        // Random.Range(0, n) yields 0 to n-1. With 3 clients left it picks 0, 1 or 2, and the
        // choice is kept in clientIndex for the rate-limit handlers.
        clientIndex = UnityEngine.Random.Range(0, array_Client_temp.Count);
        string clientId = array_Client_temp[clientIndex][0];
        string clientSecret = array_Client_temp[clientIndex][1];
        // Body in application/x-www-form-urlencoded form. Account and password are
        // percent-escaped, and null becomes an empty string. Client id, secret and scope go in as
        // they are.
        var formData = "grant_type=password&username=" + Uri.EscapeDataString(account ?? "") + "&password="
              + Uri.EscapeDataString(password ?? "") + "&client_id=" + clientId + "&client_secret=" + clientSecret + "&scope=user_info issues gists";
        byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(formData);
        using var request = new UnityWebRequest("https://gitee.com/oauth/token", "POST");
        request.uploadHandler = new UploadHandlerRaw(postBytes);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        // A loading overlay stays on screen while the request is in flight. It is destroyed as
        // soon as the response arrives, before any branch runs.
        GameObject loading = Instantiate(JResource.LoadRes<GameObject>("Loading.prefab", JResource.MatchMode.AutoMatch));
        yield return request.SendWebRequest();
        Destroy(loading);
        // ConnectionError, DataProcessingError and InProgress are all treated as a network
        // failure. The auto-save overlay is ended, a tip is shown, and the MD area is loaded so
        // play can continue offline.
        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.DataProcessingError || request.result == UnityWebRequest.Result.InProgress)
        {
            AutoLoadingController.Instance.ForceEnd();
            ShowTips(CommonTools.SetTranslation("登录失败，网络连接失败"));
            ItemAreaController.Instance.ReloadArea(Area.MD);
        }
        else if (request.result == UnityWebRequest.Result.ProtocolError)
        {
            ItemAreaController.Instance.ReloadArea(Area.MD);
            // An HTTP error status with a JSON body. Some replies carry "message" and others
            // "error_description". The JObject indexer returns null for a missing key, so ToString
            // throws there and the catch falls back to the other field.
            JObject userInfo = JObject.Parse(request.downloadHandler.text);
            string tip;
            try
            {
                tip = userInfo["message"].ToString();
            }
            catch
            {
                tip = userInfo["error_description"].ToString();
            }
            // Exact text match on the rate-limit reply. Any other wording takes the general error
            // branch below.
            if (tip == "401 Unauthorized: Application has exceeded the rate limit")
            {
                string[] temp = array_Client_temp[clientIndex];
                if (array_Client_temp.Count > 1)
                {
                    // The array taken from clientIndex is the same instance held in the list, so
                    // Remove deletes exactly that client. With 5 clients left, this leaves 4, and
                    // the new _Login draws from those 4.
                    array_Client_temp.Remove(temp);
                    StartCoroutine(_Login(acont,pswd,success,error));
                }
                else
                {
                    // With one client left, no retry is made. A tip says every client is
                    // exhausted, and the login ends without reaching success or error.
                    ShowTips(CommonTools.SetTranslation("当前所有客户端连接数均已超额，请联系管理员添加客户端QQ123456789"));
                }
            }
            else
            {
                // A caller-supplied error handler gets the raw response body. Otherwise a tip
                // shows the extracted message.
                if (error != null)
                {
                    error(request.downloadHandler.text);
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("登录失败，错误：\n{0}", new object[] { tip }));
                }
            }
        }
        else
        {
            // Both tokens are replaced from the reply. From here on every API call uses the new
            // account_token.
            JObject userInfo = JObject.Parse(request.downloadHandler.text);
            account_token = userInfo["access_token"].ToString();
            refresh_token = userInfo["refresh_token"].ToString();

            // Drops any Invoke scheduled under the name RefreshToken and any recorded Timerr timer
            // before a new interval is set, so a repeated login leaves one refresh timer running.
            CancelInvoke("RefreshToken");
            if (RefreshTokenTimer != 0)
            {
                Timerr.ClearTimers();
                RefreshTokenTimer = 0;
            }
            // Interval value 6 * 60 * 60 = 21600, passed to Timerr with RefreshToken as the
            // callback. The returned id is kept for later clearing.
            RefreshTokenTimer = Timerr.SetInterval(6 * 60 * 60, RefreshToken);
            // Called with no callbacks, so _GetUserData ends by calling FirstGetGistList. That
            // chain restores the saved state and area after login. success below is called without
            // waiting for it.
            GetUserData();
            if (success != null)
            {
                success();
            }
        }
    }

    /// <summary>
    /// Renews the access token with refresh_token, using the same client bookkeeping as _Login for
    /// rate-limit replies. On success only the two tokens change, and user data and gists are not
    /// reloaded.
    /// </summary>
    IEnumerator _RefreshToken(Action success = null, Action<string> error = null)
    {
        // The refresh token travels in the query string of a POST with no body. The form
        // content-type header is set even though nothing is uploaded.
        using var request = new UnityWebRequest("https://gitee.com/oauth/token?grant_type=refresh_token&refresh_token=" + refresh_token, "POST");
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        GameObject loading = Instantiate(JResource.LoadRes<GameObject>("Loading.prefab", JResource.MatchMode.AutoMatch));
        yield return request.SendWebRequest();
        Destroy(loading);

        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.DataProcessingError || request.result == UnityWebRequest.Result.InProgress)
        {
            AutoLoadingController.Instance.ForceEnd();
            ShowTips(CommonTools.SetTranslation("登录失败，网络连接失败"));
            ItemAreaController.Instance.ReloadArea(Area.MD);
        }
        else if (request.result == UnityWebRequest.Result.ProtocolError)
        {
            ItemAreaController.Instance.ReloadArea(Area.MD);
            JObject userInfo = JObject.Parse(request.downloadHandler.text);
            string tip;
            try
            {
                tip = userInfo["message"].ToString();
            }
            catch
            {
                tip = userInfo["error_description"].ToString();
            }
            // A rate-limited refresh falls back to a full password login with the stored acont and
            // pswd on a different client, passing through this call's callbacks.
            if (tip == "401 Unauthorized: Application has exceeded the rate limit")
            {
                string[] temp = array_Client_temp[clientIndex];
                if (array_Client_temp.Count > 1)
                {
                    array_Client_temp.Remove(temp);
                    StartCoroutine(_Login(acont, pswd, success, error));
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("当前所有客户端连接数均已超额，请联系管理员添加客户端QQ123456789"));
                }
            }
            else
            {
                if (error != null)
                {
                    error(request.downloadHandler.text);
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("登录失败，错误：\n{0}", new object[] { tip }));
                }
            }
        }
        else
        {
            JObject userInfo = JObject.Parse(request.downloadHandler.text);
            account_token = userInfo["access_token"].ToString();
            refresh_token = userInfo["refresh_token"].ToString();
            if (success != null)
            {
                success();
            }
            UnityEngine.Debug.Log("refresh_token updated");
        }
    }
    /// <summary>
    /// Starts _GetUserData. When success is null, the login chain continues into FirstGetGistList.
    /// </summary>
    public void GetUserData(Action<JObject> success = null, Action<string> error = null)
    {
        StartCoroutine(_GetUserData(success, error));
    }
    /// <summary>
    /// Fetches the authenticated user's profile. On success it saves the encrypted credentials,
    /// fills name, logout control, avatar and save panel title, then hands the profile to success
    /// or continues with FirstGetGistList. Failures load the MD area and end the auto-save overlay.
    /// </summary>
    IEnumerator _GetUserData(Action<JObject> success, Action<string> error)
    {
        using var request = new UnityWebRequest("https://gitee.com/api/v5/user?access_token=" + account_token, "GET");
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json;charset=UTF-8");
        GameObject loading = Instantiate(JResource.LoadRes<GameObject>("Loading.prefab", JResource.MatchMode.AutoMatch));
        yield return request.SendWebRequest();
        Destroy(loading);

        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.DataProcessingError || request.result == UnityWebRequest.Result.InProgress)
        {
            ItemAreaController.Instance.ReloadArea(Area.MD);
            AutoLoadingController.Instance.ForceEnd();
            ShowTips(CommonTools.SetTranslation("获取用户数据失败，网络连接失败"));
        }
        else if (request.result == UnityWebRequest.Result.ProtocolError)
        {
            ItemAreaController.Instance.ReloadArea(Area.MD);
            AutoLoadingController.Instance.ForceEnd();
            JObject userInfo = JObject.Parse(request.downloadHandler.text);
            string tip;
            try
            {
                tip = userInfo["message"].ToString();
            }
            catch
            {
                tip = userInfo["error_description"].ToString();
            }
            // Rate-limited here too: the current client is dropped and a password login starts,
            // forwarding only the error handler.
            if (tip == "401 Unauthorized: Application has exceeded the rate limit")
            {
                string[] temp = array_Client_temp[clientIndex];
                if (array_Client_temp.Count > 1)
                {
                    array_Client_temp.Remove(temp);
                    StartCoroutine(_Login(acont, pswd, null, error));
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("当前所有客户端连接数均已超额，请联系管理员添加客户端QQ123456789"));
                }
            }
            else
            {
                if (error != null)
                {
                    error(request.downloadHandler.text);
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("获取用户数据失败，错误：\n{0}", new object[] { request.downloadHandler.text }));
                }
            }
        }
        else
        {
            // Credentials are persisted only at this point, so a login whose user data never loads
            // is not remembered for LoadingComplete.
            PlayerPref.SetString("ACCOUNT", EncryptHelper.Encrypt(acont + "," + pswd));
            JObject userInfo = JObject.Parse(request.downloadHandler.text);
            // Gitee's placeholder portrait URL is skipped, so no download starts and the avatar
            // Image keeps whatever sprite it had.
            if (userInfo["avatar_url"].ToString() != "https://gitee.com/assets/no_portrait.png")
            {
                StartCoroutine(GetUserAvatar(userInfo["avatar_url"].ToString()));
            }
            UserName.text = userInfo["name"].ToString();
            UserLogout.gameObject.SetActive(true);
            SaveController.Instance.SetText(userInfo["name"].ToString());
            // A caller that supplies success takes over the next step. Without one, this is the
            // login path, and the first gist listing runs next.
            if (success != null)
            {
                success(userInfo);
            }
            else
            {
                FirstGetGistList();
            }
        }
    }
    /// <summary>
    /// Starts _GetGistList. success receives the full raw gist array, not the filtered dictionary.
    /// </summary>
    public void GetGistList(Action<JArray> success = null, Action<string> error = null)
    {
        StartCoroutine(_GetGistList(success, error));
    }
    /// <summary>
    /// Re-reads every gist of the user and rebuilds gitFileDatas from those with a Data_MELTEVEL
    /// file, then refreshes the save panel. Unlike _FirstGetGistList, it never reads or applies the
    /// Save_MELTEVEL state gist.
    /// </summary>
    IEnumerator _GetGistList(Action<JArray> success, Action<string> error)
    {
        using var request = new UnityWebRequest("https://gitee.com/api/v5/gists?access_token=" + account_token, "GET");
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json;charset=UTF-8");
        GameObject loading = Instantiate(JResource.LoadRes<GameObject>("Loading.prefab", JResource.MatchMode.AutoMatch));
        yield return request.SendWebRequest();
        Destroy(loading);

        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.DataProcessingError || request.result == UnityWebRequest.Result.InProgress)
        {
            AutoLoadingController.Instance.ForceEnd();
            ShowTips(CommonTools.SetTranslation("同步失败，网络连接失败"));
        }
        else if (request.result == UnityWebRequest.Result.ProtocolError)
        {
            JObject userInfo = JObject.Parse(request.downloadHandler.text);
            string tip;
            try
            {
                tip = userInfo["message"].ToString();
            }
            catch
            {
                tip = userInfo["error_description"].ToString();
            }
            if (tip == "401 Unauthorized: Application has exceeded the rate limit")
            {
                string[] temp = array_Client_temp[clientIndex];
                if (array_Client_temp.Count > 1)
                {
                    array_Client_temp.Remove(temp);
                    StartCoroutine(_Login(acont, pswd, null, error));
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("当前所有客户端连接数均已超额，请联系管理员添加客户端QQ123456789"));
                }
            }
            else
            {
                if (error != null)
                {
                    error(request.downloadHandler.text);
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("同步失败，错误：\n{0}", new object[] { request.downloadHandler.text }));
                }
            }
        }
        else
        {
            // The dictionary is cleared only after a successful parse, so a failed request leaves
            // the old entries in place.
            JArray gitFileTotal = JArray.Parse(request.downloadHandler.text);
            gitFileDatas.Clear();
            foreach (JToken file in gitFileTotal)
            {
                // Gists without a Data_MELTEVEL file, including the state gist, are ignored here.
                if (file["files"].ToObject<JObject>().ContainsKey("Data_MELTEVEL"))
                {
                    GitFileData temp = new GitFileData();
                    try
                    {
                        temp.ID = file["id"].ToString();
                        temp.Description = file["description"].ToString();
                        temp.Content = file["files"]["Data_MELTEVEL"]["content"].ToString();
                        // updated_at is kept as text. Later date comparisons parse it with
                        // Convert.ToDateTime.
                        temp.Date = string.Format(file["updated_at"].ToString());
                        try
                        {
                            // Time_MELTEVEL holds a JSON object of key to time string. Each key is
                            // mapped through GetID, and keys that map to -1 are dropped. A missing
                            // file, bad JSON or two keys mapping to the same id throws, and the
                            // catch leaves an empty object.
                            temp.Time = file["files"]["Time_MELTEVEL"]["content"].ToString();
                            Dictionary<string, string> timesByKey = JsonConvert.DeserializeObject<Dictionary<string, string>>(temp.Time);
                            Dictionary<string, string> timesById = new Dictionary<string, string>();
                            foreach (KeyValuePair<string, string> item in timesByKey)
                            {
                                int result = MonoController.Instance.GetID(item.Key);
                                if (result != -1)
                                {
                                    timesById.Add(result.ToString(), item.Value);
                                }
                            }
                            temp.Time = JsonConvert.SerializeObject(timesById);
                        }

                        catch
                        {
                            temp.Time = "{}";
                        }
                        // Data_MELTEVEL holds a JSON string array. Each entry is replaced by its
                        // GetID result and -1 results are removed. For example, ["a","b","c"] with
                        // b unknown: i=1 is removed and i-- makes the loop check "c" at index 1
                        // next.
                        List<string> ids = JsonConvert.DeserializeObject<List<string>>(temp.Content);
                        for (int i = 0; i < ids.Count; i++)
                        {
                            ids[i] = MonoController.Instance.GetID(ids[i]).ToString();
                            if (ids[i] == "-1")
                            {
                                ids.RemoveAt(i);
                                i--;
                            }
                        }
                        temp.Content = JsonConvert.SerializeObject(ids);
                        // Dictionary.Add throws on a repeated id. That exception, like a content
                        // parse failure, lands in the catch below, and the gist is left out with
                        // an error log.
                        gitFileDatas.Add(file["id"].ToString(), temp);
                    }
                    catch
                    {
                        UnityEngine.Debug.LogError("GitFileLoadError:" + file["files"]["Data_MELTEVEL"]["content"].ToString());
                    }
                }
            }
            // The save panel is refreshed from the rebuilt dictionary before success runs.
            SaveController.Instance.Refresh();
            if (success != null)
            {
                success(gitFileTotal);
            }
        }
    }

    // 验证游戏开始的地方
    public void FirstGetGistList(Action<JArray> success = null, Action<string> error = null)
    {
        StartCoroutine(_FirstGetGistList(success, error));
    }
    /// <summary>
    /// Failures here load the MD area and end the auto-save overlay, because this is the last step
    /// of login and the game must still start.
    /// </summary>
    IEnumerator _FirstGetGistList(Action<JArray> success, Action<string> error)
    {
        using var request = new UnityWebRequest("https://gitee.com/api/v5/gists?access_token=" + account_token, "GET");
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json;charset=UTF-8");
        GameObject loading = Instantiate(JResource.LoadRes<GameObject>("Loading.prefab", JResource.MatchMode.AutoMatch));
        yield return request.SendWebRequest();
        Destroy(loading);

        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.DataProcessingError || request.result == UnityWebRequest.Result.InProgress)
        {
            ItemAreaController.Instance.ReloadArea(Area.MD);
            AutoLoadingController.Instance.ForceEnd();
            ShowTips(CommonTools.SetTranslation("同步失败，网络连接失败"));
        }
        else if (request.result == UnityWebRequest.Result.ProtocolError)
        {
            ItemAreaController.Instance.ReloadArea(Area.MD);
            AutoLoadingController.Instance.ForceEnd();
            JObject userInfo = JObject.Parse(request.downloadHandler.text);
            string tip;
            try
            {
                tip = userInfo["message"].ToString();
            }
            catch
            {
                tip = userInfo["error_description"].ToString();
            }
            if (tip == "401 Unauthorized: Application has exceeded the rate limit")
            {
                string[] temp = array_Client_temp[clientIndex];
                if (array_Client_temp.Count > 1)
                {
                    array_Client_temp.Remove(temp);
                    StartCoroutine(_Login(acont, pswd, null, error));
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("当前所有客户端连接数均已超额，请联系管理员添加客户端QQ123456789"));
                }
            }
            else
            {
                if (error != null)
                {
                    error(request.downloadHandler.text);
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("同步失败，错误：\n{0}", new object[] { request.downloadHandler.text }));
                }
            }
        }
        else
        {
            JArray gitFileTotal = JArray.Parse(request.downloadHandler.text);
            gitFileDatas.Clear();
            // Stays true until a state gist has been applied successfully. Once false, later state
            // gists are skipped, so only the first readable one counts.
            bool noSaveGist = true;
            foreach (JToken file in gitFileTotal)
            {
                // The else-if means a gist carrying both Data_MELTEVEL and Save_MELTEVEL is
                // handled only as a data gist.
                if (file["files"].ToObject<JObject>().ContainsKey("Data_MELTEVEL"))
                {
                    try
                    {
                        GitFileData temp = new GitFileData();
                        temp.ID = file["id"].ToString();
                        temp.Description = file["description"].ToString();
                        temp.Content = file["files"]["Data_MELTEVEL"]["content"].ToString();
                        temp.Date = string.Format(file["updated_at"].ToString());
                        try
                        {
                            // Same key-to-id conversion as in _GetGistList. On failure a warning
                            // is logged and the time map becomes an empty object.
                            temp.Time = file["files"]["Time_MELTEVEL"]["content"].ToString();
                            Dictionary<string, string> timesByKey = JsonConvert.DeserializeObject<Dictionary<string, string>>(temp.Time);
                            Dictionary<string, string> timesById = new Dictionary<string, string>();
                            foreach (KeyValuePair<string, string> item in timesByKey)
                            {
                                int result = MonoController.Instance.GetID(item.Key);
                                if (result != -1)
                                {
                                    timesById.Add(result.ToString(), item.Value);
                                }
                            }
                            temp.Time = JsonConvert.SerializeObject(timesById);
                        }

                        catch
                        {
                            UnityEngine.Debug.LogWarning("save_time notdefine");
                            temp.Time = "{}";
                        }
                        // Content failures are caught separately here, so a gist with bad item
                        // data is skipped with a warning while the outer catch handles failures
                        // while reading the gist's fields.
                        try
                        {
                            List<string> ids = JsonConvert.DeserializeObject<List<string>>(temp.Content);
                            for (int i = 0; i < ids.Count; i++)
                            {
                                ids[i] = MonoController.Instance.GetID(ids[i]).ToString();
                                if (ids[i] == "-1")
                                {
                                    ids.RemoveAt(i);
                                    i--;
                                }
                            }
                            temp.Content = JsonConvert.SerializeObject(ids);
                            gitFileDatas.Add(file["id"].ToString(), temp);
                        }
                        catch
                        {
                            UnityEngine.Debug.LogWarning("save_content notdefine where id is: " + file["id"]);
                        }
                    }
                    catch
                    {
                        UnityEngine.Debug.LogError("FirstGitFileLoadError:" + file["files"]["Data_MELTEVEL"]["content"].ToString());
                    }
                }
                else if (noSaveGist && file["files"].ToObject<JObject>().ContainsKey("Save_MELTEVEL"))
                {
                    // Before the remote state is loaded, the current map's idle list is rebuilt
                    // from the ItemCancel children as "area_showName" strings; for example area MD
                    // and showName Foo give "MD_Foo". The switch, type and map list preferences
                    // are written from live objects at the same point.
                    try
                    {
                        MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Clear();
                        foreach (ItemCancel item in MapSelect.Instance.CancelContent.GetComponentsInChildren<ItemCancel>())
                        {
                            MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Add(item.area.ToString() + "_" + item.showName);
                        }
                        PlayerPref.SetAreaString("BXSwitch", BXSwitch.Instance.AreaOpen);
                        PlayerPref.SetAreaString("TypeChoose", TypeChoose.Instance.AreaType);
                        PlayerPref.SetMapListString("MapList", MapSelect.Instance.IdleSave);
                        // Applies the remote state content through PlayerPref.LoadByGit, then
                        // records this gist's id, which UpdateGistSave later patches.
                        PlayerPref.LoadByGit(file["files"]["Save_MELTEVEL"]["content"].ToString());
                        PlayerPref.SetString("gitSaveId", file["id"].ToString());
                        // Reached only when loading did not throw, so a broken state gist leaves
                        // the flag true and the next state gist in the list is tried.
                        noSaveGist = false;
                    }
                    catch
                    {
                        UnityEngine.Debug.LogError("GitSaveLoadError:" + file["files"]["Save_MELTEVEL"]["content"].ToString());
                    }
                }
            }
            // No state gist was applied, so a new one is created from the local preferences file
            // and its id is stored as gitSaveId.
            if (noSaveGist)
            {
                UnityEngine.Debug.Log("没有存档记录刷新一次");
                // AddGistSave runs asynchronously. The panel refresh and initDefaultCount2 below
                // run before either callback, and the area is restored only when the upload
                // finishes or fails. Both callbacks do the same thing.
                AddGistSave((res2) => {
                    if (PlayerPref.GetString("Area") != "")
                    {
                        ItemAreaController.Instance.ReloadArea((Area)Enum.Parse(typeof(Area), PlayerPref.GetString("Area")));
                    }
                    else
                    {
                        // With no saved area, the area the controller currently shows is written
                        // to preferences and then reloaded from that stored name.
                        PlayerPref.SetString("Area", ItemAreaController.Instance.area.ToString());
                        ItemAreaController.Instance.ReloadArea((Area)Enum.Parse(typeof(Area), PlayerPref.GetString("Area")));
                    }
                },(res2) => {
                    if (PlayerPref.GetString("Area") != "")
                    {
                        ItemAreaController.Instance.ReloadArea((Area)Enum.Parse(typeof(Area), PlayerPref.GetString("Area")));
                    }
                    else
                    {
                        PlayerPref.SetString("Area", ItemAreaController.Instance.area.ToString());
                        ItemAreaController.Instance.ReloadArea((Area)Enum.Parse(typeof(Area), PlayerPref.GetString("Area")));
                    }
                });
            }
            else
            {
                // With a state gist applied, the area stored in preferences, possibly just loaded
                // from the gist, is restored at once.
                if (PlayerPref.GetString("Area") != "")
                {
                    ItemAreaController.Instance.ReloadArea((Area)Enum.Parse(typeof(Area), PlayerPref.GetString("Area")));
                }
                else
                {
                    PlayerPref.SetString("Area", ItemAreaController.Instance.area.ToString());
                    ItemAreaController.Instance.ReloadArea((Area)Enum.Parse(typeof(Area), PlayerPref.GetString("Area")));
                }
            }
            // The save panel and default counts are refreshed after the loop. In the no-state-gist
            // branch this happens before the area reload.
            SaveController.Instance.Refresh();
            GameController.Instance.initDefaultCount2();
            if (success != null)
            {
                success(gitFileTotal);
            }
        }
    }
    /// <summary>
    /// Starts _GetGistSingle. Passing an error handler also suppresses the loading overlay, which
    /// the periodic and exit paths use to run quietly.
    /// </summary>
    public void GetGistSingle(string ID, Action<GitFileData> success = null, Action<string> error = null)
    {
        StartCoroutine(_GetGistSingle(ID, success, error));
    }
    /// <summary>
    /// Fetches one gist, converts its items and times through GetID, and writes the result into
    /// gitFileDatas and into the matching save panel entry. That lookup uses
    /// SaveController.Instance.saveFiles[ID], so the panel must already hold this gist.
    /// </summary>
    IEnumerator _GetGistSingle(string ID, Action<GitFileData> success, Action<string> error)
    {
        using var request = new UnityWebRequest("https://gitee.com/api/v5/gists/" + ID + "?access_token=" + account_token, "GET");
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json;charset=UTF-8");
        // The overlay exists only when no error handler was given. The destroy step below checks
        // the same condition.
        GameObject loading = null;
        if (error == null)
        {
            loading = Instantiate(JResource.LoadRes<GameObject>("Loading.prefab", JResource.MatchMode.AutoMatch));
        }
        yield return request.SendWebRequest();
        if (error == null)
        {
            Destroy(loading);
        }
        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.DataProcessingError || request.result == UnityWebRequest.Result.InProgress)
        {
            AutoLoadingController.Instance.ForceEnd();
            ShowTips(CommonTools.SetTranslation("同步失败，网络连接失败"));
        }
        else if (request.result == UnityWebRequest.Result.ProtocolError)
        {
            JObject userInfo = JObject.Parse(request.downloadHandler.text);
            string tip;
            try
            {
                tip = userInfo["message"].ToString();
            }
            catch
            {
                tip = userInfo["error_description"].ToString();
            }
            if (tip == "401 Unauthorized: Application has exceeded the rate limit")
            {
                string[] temp = array_Client_temp[clientIndex];
                if (array_Client_temp.Count > 1)
                {
                    array_Client_temp.Remove(temp);
                    StartCoroutine(_Login(acont, pswd, null, error));
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("当前所有客户端连接数均已超额，请联系管理员添加客户端QQ123456789"));
                }
            }
            else
            {
                if (error != null)
                {
                    error(request.downloadHandler.text);
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("同步失败，错误：\n{0}", new object[] { request.downloadHandler.text }));
                }
            }
        }
        else
        {
            JObject file = JObject.Parse(request.downloadHandler.text);
            GitFileData temp = new GitFileData();
            temp.ID = file["id"].ToString();
            temp.Description = file["description"].ToString();
            // Data_MELTEVEL is read without a guard, unlike the time file below.
            temp.Content = file["files"]["Data_MELTEVEL"]["content"].ToString();
            temp.Date = string.Format(file["updated_at"].ToString());
            try
            {
                // The raw time file is kept when present; an absent file becomes an empty object
                // and skips the conversion further down.
                temp.Time = file["files"]["Time_MELTEVEL"]["content"].ToString();
            }
            catch
            {
                temp.Time = "{}";
            }

            List<string> ids = new List<string>();
            // 如果文件损坏
            try
            {
                // When the content is not a JSON string array, a tip shows the raw content, an
                // error is logged and the coroutine stops. Neither gitFileDatas nor the save panel
                // is touched, and success is not called.
                ids = JsonConvert.DeserializeObject<List<string>>(temp.Content);
            }
            catch
            {
                ShowTips(CommonTools.SetTranslation("读取存档失败，当前存档可能已损坏:" + temp.Content));
                UnityEngine.Debug.LogError("SingleLoadGistFiled:" + temp.Content);
                yield break;
            }
            // Same in-place conversion as in the list methods: unknown items map to -1 and are
            // removed, with i-- so the shifted next element is not skipped.
            for (int i = 0; i < ids.Count; i++)
            {
                ids[i] = MonoController.Instance.GetID(ids[i]).ToString();
                if (ids[i] == "-1")
                {
                    ids.RemoveAt(i);
                    i--;
                }
            }
            temp.Content = JsonConvert.SerializeObject(ids);
            // Time keys are converted only when the file existed. The empty-object placeholder
            // passes through unchanged.
            if (temp.Time != "{}")
            {
                Dictionary<string, string> timesByKey = JsonConvert.DeserializeObject<Dictionary<string, string>>(temp.Time);
                Dictionary<string, string> timesById = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> item in timesByKey)
                {
                    int result = MonoController.Instance.GetID(item.Key);
                    if (result != -1)
                    {
                        timesById.Add(result.ToString(), item.Value);
                    }
                }
                temp.Time = JsonConvert.SerializeObject(timesById);
            }
            // The indexer inserts or replaces, so a gist missing from gitFileDatas is added here.
            gitFileDatas[ID] = temp;
            SaveController.Instance.saveFiles[ID].gitFileData = temp;
            SaveController.Instance.saveFiles[ID].Init();
            if (success != null)
            {
                success(temp);
            }
        }
    }

    /// <summary>
    /// Multiset equality: true when both lists hold the same elements with the same counts, in any
    /// order. Null lists or lists of different length give false. For example, [x,x,y] against
    /// [y,x,x] counts {x:2, y:1}, and the three decrements empty the dictionary, so the result is
    /// true.
    /// </summary>
    public static bool CompareLists<T>(List<T> aListA, List<T> aListB)
    {
        if (aListA == null || aListB == null || aListA.Count != aListB.Count)
        {
            return false;
        }
        // Two empty lists are equal without building the counts.
        if (aListA.Count == 0 && aListB.Count == 0)
        {
            return true;
        }
        // First pass counts each element of A; a repeated element raises its count instead of
        // adding a new key.
        Dictionary<T, int> aCachedDictionnary = new Dictionary<T, int>();
        for (int i = 0; i < aListA.Count; i++)
        {
            int aCurrentCount = 0;
            if (!aCachedDictionnary.TryGetValue(aListA[i], out aCurrentCount))
            {
                aCachedDictionnary.Add(aListA[i], 1);
            }
            else
            {
                aCachedDictionnary[aListA[i]] = aCurrentCount + 1;
            }
        }
        // Second pass consumes the counts with B. An element that is absent, or already used up,
        // ends the check with false. For example, A=[x,y] and B=[x,x]: the second x finds no key.
        for (int i = 0; i < aListB.Count; i++)
        {
            int aCurrentCount = 0;
            if (!aCachedDictionnary.TryGetValue(aListB[i], out aCurrentCount))
            {
                return false;
            }
            else
            {
                aCurrentCount -= 1;
                if (aCurrentCount <= 0)
                {
                    aCachedDictionnary.Remove(aListB[i]);
                }
                else
                {
                    aCachedDictionnary[aListB[i]] = aCurrentCount;
                }
            }
        }
        // The lengths match, so any count left over would mean a mismatch. An empty dictionary
        // confirms the lists match.
        return aCachedDictionnary.Count == 0;
    }
    /// <summary>
    /// wantsToQuit handler. A false return cancels the quit while uploads run, and their callbacks
    /// call Application.Quit, which re-enters this handler. In web save mode with changed items,
    /// the current data gist is uploaded first. Otherwise the local state is saved to the state
    /// gist once, with CanExit marking that this has happened.
    /// </summary>
    bool AutoUpdateGistContentWithExit()
    {
        if (GameController.Instance.webSaveMode)
        {
            // Compares the live selection with the cached content of the current file. It reads
            // gitFileDatas["CurrentFileId"] and the cached, GetID-converted content.
            if (!CompareLists(GameController.Instance.itemSelected, JsonConvert.DeserializeObject<List<string>>(gitFileDatas[PlayerPref.GetString("CurrentFileId")].Content)))
            {
                // The auto-save overlay and the Close object are shown while the exit upload is
                // pending.
                AutoLoadingController.Instance.Open();
                Close.SetActive(true);
                // Re-reads the gist so the comparison and the date check use the server's current
                // content. The error handler passed here also hides the loading overlay.
                GetGistSingle(PlayerPref.GetString("CurrentFileId"), (res) =>
                {
                    AutoLoadingController.Instance.Half();
                    // Upload is considered only when either the item multiset or the time map
                    // differs from the fresh remote copy.
                    if (!CompareLists(GameController.Instance.itemSelected, JsonConvert.DeserializeObject<List<string>>(res.Content)) || !EqualityComparerHelper.DictionaryEqual(GameController.Instance.itemTime, JsonConvert.DeserializeObject<Dictionary<string, string>>(res.Time)))
                    {
                        // Both stamps are converted to UTC before comparing. time1 is the gist's
                        // updated_at, and time2 is the stored CurrentDate preference.
                        DateTime time1 = Convert.ToDateTime(res.Date).ToUniversalTime();
                        DateTime time2 = Convert.ToDateTime(PlayerPref.GetString("CurrentDate")).ToUniversalTime();
                        // Compare ≤ 0 means the remote copy is not newer than CurrentDate, so
                        // local data is pushed. A newer remote copy is left alone and the
                        // application simply quits.
                        if (DateTime.Compare(time1, time2) <= 0)
                        {
                            StartCoroutine(_UpdateGistContent(res.ID, (res2) =>
                            {
                                AutoLoadingController.Instance.End();
                                Application.Quit();
                            }, (res2) =>
                            {
                                AutoLoadingController.Instance.ForceEnd();
                                Application.Quit();

                            }));
                        }
                        else
                        {
                            AutoLoadingController.Instance.End();
                            Application.Quit();
                        }
                    }
                    else
                    {
                        // Nothing changed remotely or locally, so the overlay ends and the
                        // application quits.
                        AutoLoadingController.Instance.ForceEnd();
                        Application.Quit();
                    }
                },(res) =>
                {
                    // If the single fetch fails, web save mode is switched off before quitting.
                    // When the quit re-enters the handler, it then takes the non-web branch and
                    // saves the local state.
                    AutoLoadingController.Instance.ForceEnd();
                    GameController.Instance.webSaveMode = false;
                    Application.Quit();
                });
                // Cancels this quit. Application.Quit from the callbacks above starts the next
                // pass.
                return false;
            }
            else
            {
                // Items match. The first pass snapshots the map state into preferences and uploads
                // it, and the pass triggered by the upload's Application.Quit finds CanExit true
                // and allows the exit.
                if (!CanExit)
                {
                    CanExit = true;
                    MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Clear();
                    foreach (ItemCancel item in MapSelect.Instance.CancelContent.GetComponentsInChildren<ItemCancel>())
                    {
                        MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Add(item.area.ToString() + "_" + item.showName);
                    }
                    PlayerPref.SetAreaString("BXSwitch", BXSwitch.Instance.AreaOpen);
                    PlayerPref.SetAreaString("TypeChoose", TypeChoose.Instance.AreaType);
                    PlayerPref.SetMapListString("MapList", MapSelect.Instance.IdleSave);
                    // An existing state gist is patched. Without a recorded id, a new state gist
                    // is created and its id stored.
                    if (PlayerPref.HasKey("gitSaveId"))
                    {
                        UpdateGistSave(PlayerPref.GetString("gitSaveId"), (res2) =>
                        {
                            Application.Quit();

                        }, (res2) =>
                        {
                            Application.Quit();
                        });
                    }
                    else
                    {
                        AddGistSave((res2) =>
                        {
                            Application.Quit();
                        }, (res2) =>
                        {
                            Application.Quit();
                        });
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        else
        {
            // Outside web save mode, the same one-time snapshot runs, but the upload happens only
            // for a logged-in user.
            if (!CanExit)
            {
                CanExit = true;
                MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Clear();
                foreach (ItemCancel item in MapSelect.Instance.CancelContent.GetComponentsInChildren<ItemCancel>())
                {
                    MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Add(item.area.ToString() + "_" + item.showName);
                }
                PlayerPref.SetAreaString("BXSwitch", BXSwitch.Instance.AreaOpen);
                PlayerPref.SetAreaString("TypeChoose", TypeChoose.Instance.AreaType);
                PlayerPref.SetMapListString("MapList", MapSelect.Instance.IdleSave);
                // Logged in: upload and hold the quit. Logged out: the snapshot is kept in
                // preferences and the quit proceeds straight away.
                if (account_token != "")
                {
                    if (PlayerPref.HasKey("gitSaveId"))
                    {
                        UpdateGistSave(PlayerPref.GetString("gitSaveId"), (res2) =>
                        {
                            Application.Quit();

                        }, (res2) =>
                        {
                            Application.Quit();
                        });
                    }
                    else
                    {
                        AddGistSave((res2) =>
                        {
                            Application.Quit();
                        }, (res2) =>
                        {
                            Application.Quit();
                        });
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }
    }
    /// <summary>
    /// Same decision logic as the periodic update, but it ends by saving the map state and
    /// uploading the state gist, then calling callback. Every outcome calls callback exactly once
    /// when it is non-null, including failures, and when nobody is logged in it is called at once.
    /// </summary>
    public void AutoUpdateGistContentWithCallBack(Action callback)
    {
        if (GameController.Instance.webSaveMode)
        {
            AutoLoadingController.Instance.Open();
            // The current file is re-read first. In web save mode callback waits for this fetch,
            // the optional data upload and the state upload.
            GetGistSingle(PlayerPref.GetString("CurrentFileId"), (res) =>
            {
                AutoLoadingController.Instance.Half();
                // A difference in either items or times leads to the date check. Identical data
                // skips the data upload but still saves the state.
                if (!CompareLists(GameController.Instance.itemSelected, JsonConvert.DeserializeObject<List<string>>(res.Content)) || !EqualityComparerHelper.DictionaryEqual(GameController.Instance.itemTime, JsonConvert.DeserializeObject<Dictionary<string, string>>(res.Time)))
                {
                    DateTime time1 = Convert.ToDateTime(res.Date).ToUniversalTime();
                    DateTime time2 = Convert.ToDateTime(PlayerPref.GetString("CurrentDate")).ToUniversalTime();
                    if (DateTime.Compare(time1, time2) <= 0)
                    {
                        // The local remote copy is not newer, so the live selection and times are
                        // patched into the gist. The state upload follows whether that patch
                        // succeeds or fails.
                        StartCoroutine(_UpdateGistContent(res.ID, (res2) =>
                        {
                            AutoLoadingController.Instance.End();
                            // The map-state snapshot, repeated in each branch: the idle list is
                            // rebuilt from the ItemCancel children and the switch, type and map
                            // list preferences are written before the state file is uploaded.
                            MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Clear();
                            foreach (ItemCancel item in MapSelect.Instance.CancelContent.GetComponentsInChildren<ItemCancel>())
                            {
                                MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Add(item.area.ToString() + "_" + item.showName);
                            }
                            PlayerPref.SetAreaString("BXSwitch", BXSwitch.Instance.AreaOpen);
                            PlayerPref.SetAreaString("TypeChoose", TypeChoose.Instance.AreaType);
                            PlayerPref.SetMapListString("MapList", MapSelect.Instance.IdleSave);
                            if (PlayerPref.HasKey("gitSaveId"))
                            {
                                UpdateGistSave(PlayerPref.GetString("gitSaveId"), (res3) =>
                                {
                                    if (callback != null)
                                    {
                                        callback();
                                    }
                                }, (res3) =>
                                {
                                    if (callback != null)
                                    {
                                        callback();
                                    }
                                });
                            }
                            else
                            {
                                AddGistSave((res3) =>
                                {
                                    if (callback != null)
                                    {
                                        callback();
                                    }
                                }, (res3) =>
                                {
                                    if (callback != null)
                                    {
                                        callback();
                                    }
                                });
                            }
                        }, (res2) =>
                        {
                            AutoLoadingController.Instance.ForceEnd();
                            MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Clear();
                            foreach (ItemCancel item in MapSelect.Instance.CancelContent.GetComponentsInChildren<ItemCancel>())
                            {
                                MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Add(item.area.ToString() + "_" + item.showName);
                            }
                            PlayerPref.SetAreaString("BXSwitch", BXSwitch.Instance.AreaOpen);
                            PlayerPref.SetAreaString("TypeChoose", TypeChoose.Instance.AreaType);
                            PlayerPref.SetMapListString("MapList", MapSelect.Instance.IdleSave);
                            if (PlayerPref.HasKey("gitSaveId"))
                            {
                                UpdateGistSave(PlayerPref.GetString("gitSaveId"), (res3) =>
                                {
                                    if (callback != null)
                                    {
                                        callback();
                                    }
                                }, (res3) =>
                                {
                                    if (callback != null)
                                    {
                                        callback();
                                    }
                                });
                            }
                            else
                            {
                                AddGistSave((res3) =>
                                {
                                    if (callback != null)
                                    {
                                        callback();
                                    }
                                }, (res3) =>
                                {
                                    if (callback != null)
                                    {
                                        callback();
                                    }
                                });
                            }
                        }));
                    }
                    else
                    {
                        // The remote copy is newer, so no data is pushed. Only the state upload
                        // runs.
                        AutoLoadingController.Instance.End();
                        MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Clear();
                        foreach (ItemCancel item in MapSelect.Instance.CancelContent.GetComponentsInChildren<ItemCancel>())
                        {
                            MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Add(item.area.ToString() + "_" + item.showName);
                        }
                        PlayerPref.SetAreaString("BXSwitch", BXSwitch.Instance.AreaOpen);
                        PlayerPref.SetAreaString("TypeChoose", TypeChoose.Instance.AreaType);
                        PlayerPref.SetMapListString("MapList", MapSelect.Instance.IdleSave);
                        if (PlayerPref.HasKey("gitSaveId"))
                        {
                            UpdateGistSave(PlayerPref.GetString("gitSaveId"), (res2) =>
                            {
                                if (callback != null)
                                {
                                    callback();
                                }
                            }, (res2) =>
                            {
                                if (callback != null)
                                {
                                    callback();
                                }
                            });
                        }
                        else
                        {
                            AddGistSave((res2) =>
                            {
                                if (callback != null)
                                {
                                    callback();
                                }
                            }, (res2) =>
                            {
                                if (callback != null)
                                {
                                    callback();
                                }
                            });
                        }
                    }
                }
                else
                {
                    // The data already matches the gist, so the overlay ends and only the state is
                    // uploaded.
                    AutoLoadingController.Instance.ForceEnd();
                    MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Clear();
                    foreach (ItemCancel item in MapSelect.Instance.CancelContent.GetComponentsInChildren<ItemCancel>())
                    {
                        MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Add(item.area.ToString() + "_" + item.showName);
                    }
                    PlayerPref.SetAreaString("BXSwitch", BXSwitch.Instance.AreaOpen);
                    PlayerPref.SetAreaString("TypeChoose", TypeChoose.Instance.AreaType);
                    PlayerPref.SetMapListString("MapList", MapSelect.Instance.IdleSave);
                    if (PlayerPref.HasKey("gitSaveId"))
                    {
                        UpdateGistSave(PlayerPref.GetString("gitSaveId"), (res2) =>
                        {
                            if (callback != null)
                            {
                                callback();
                            }
                        }, (res2) =>
                        {
                            if (callback != null)
                            {
                                callback();
                            }
                        });
                    }
                    else
                    {
                        AddGistSave((res2) =>
                        {
                            if (callback != null)
                            {
                                callback();
                            }
                        }, (res2) =>
                        {
                            if (callback != null)
                            {
                                callback();
                            }
                        });
                    }
                }
            }, (res) =>
            {
                // The fetch failed, so web save mode is turned off before the state upload, and
                // later exit or update passes take the non-web branches.
                AutoLoadingController.Instance.ForceEnd();
                GameController.Instance.webSaveMode = false;
                MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Clear();
                foreach (ItemCancel item in MapSelect.Instance.CancelContent.GetComponentsInChildren<ItemCancel>())
                {
                    MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Add(item.area.ToString() + "_" + item.showName);
                }
                PlayerPref.SetAreaString("BXSwitch", BXSwitch.Instance.AreaOpen);
                PlayerPref.SetAreaString("TypeChoose", TypeChoose.Instance.AreaType);
                PlayerPref.SetMapListString("MapList", MapSelect.Instance.IdleSave);
                if (PlayerPref.HasKey("gitSaveId"))
                {
                    UpdateGistSave(PlayerPref.GetString("gitSaveId"), (res2) =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                    }, (res2) =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                    });
                }
                else
                {
                    AddGistSave((res2) =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                    }, (res2) =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                    });
                }
            });
        }
        else
        {
            // Outside web save mode, the snapshot is written locally and uploaded only when a
            // token exists.
            MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Clear();
            foreach (ItemCancel item in MapSelect.Instance.CancelContent.GetComponentsInChildren<ItemCancel>())
            {
                MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Add(item.area.ToString() + "_" + item.showName);
            }
            PlayerPref.SetAreaString("BXSwitch", BXSwitch.Instance.AreaOpen);
            PlayerPref.SetAreaString("TypeChoose", TypeChoose.Instance.AreaType);
            PlayerPref.SetMapListString("MapList", MapSelect.Instance.IdleSave);
            if (account_token != "")
            {
                if (PlayerPref.HasKey("gitSaveId"))
                {
                    UpdateGistSave(PlayerPref.GetString("gitSaveId"), (res2) =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                    }, (res2) =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                    });
                }
                else
                {
                    AddGistSave((res2) =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                    }, (res2) =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                    });
                }
            }
            else
            {
                // No login: callback runs synchronously, with the snapshot saved only to
                // preferences.
                if (callback != null)
                {
                    callback();
                }
            }
        }
    }
    /// <summary>
    /// Periodic sync run by InvokeRepeating every 300 seconds. It stores the server time, then, in
    /// web save mode, compares local data with the current gist. Local data is pushed when the
    /// remote copy is not newer, and the remote file is selected when it is. coolDownFlush runs on
    /// every path except the one that selects the newer remote file.
    /// </summary>
    public void AutoUpdateGistContent()
    {
        // Uses the variant with no timeout set. UnityWebRequest's default timeout of 0 means no
        // limit, so this sync waits as long as the request takes.
        GetCurrentWebTime((str) =>
        {
            PlayerPref.SetString("CurrentTime", str);
            if (GameController.Instance.webSaveMode)
            {
                AutoLoadingController.Instance.Open();
                GetGistSingle(PlayerPref.GetString("CurrentFileId"), (res) =>
                {
                    AutoLoadingController.Instance.Half();
                    if (!CompareLists(GameController.Instance.itemSelected, JsonConvert.DeserializeObject<List<string>>(res.Content)) || !EqualityComparerHelper.DictionaryEqual(GameController.Instance.itemTime, JsonConvert.DeserializeObject<Dictionary<string, string>>(res.Time)))
                    {
                        DateTime time1 = Convert.ToDateTime(res.Date).ToUniversalTime();
                        DateTime time2 = Convert.ToDateTime(PlayerPref.GetString("CurrentDate")).ToUniversalTime();
                        // Compare ≤ 0 means the remote gist is not newer than CurrentDate, so the
                        // local state wins.
                        if (DateTime.Compare(time1, time2) <= 0)
                        {
                            // coolDownFlush runs before the upload starts, and not in its
                            // callbacks.
                            GameController.Instance.coolDownFlush();
                            StartCoroutine(_UpdateGistContent(res.ID, (res2) =>
                            {
                                AutoLoadingController.Instance.End();
                            }, (res2) =>
                            {
                                AutoLoadingController.Instance.ForceEnd();
                            }));
                        }
                        else
                        {
                            // The remote copy is newer, so the save panel entry for that gist is
                            // selected instead of overwriting it.
                            SaveController.Instance.saveFiles[res.ID].SelectFile();
                            AutoLoadingController.Instance.End();
                        }
                    }
                    else
                    {
                        // Data is identical, so only the cooldown is flushed and the overlay ends.
                        GameController.Instance.coolDownFlush();
                        AutoLoadingController.Instance.ForceEnd();
                    }
                }, (res) =>
                {
                    AutoLoadingController.Instance.ForceEnd();
                    GameController.Instance.coolDownFlush();
                });
            }
            else
            {
                GameController.Instance.coolDownFlush();
            }
        });
    }
    /// <summary>
    /// Starts _UpdateGistContent. Supplying error keeps the loading overlay hidden and lets network
    /// failures reach the caller.
    /// </summary>
    public void UpdateGistContent(string ID, Action<GitFileData> success = null, Action<string> error = null)
    {
        StartCoroutine(_UpdateGistContent(ID, success, error));
    }
    /// <summary>
    /// Overwrites a data gist's two files with GameController's live selection and time map. On
    /// success it updates the cached content, then re-fetches the gist so the save panel entry is
    /// rebuilt from converted data before success runs.
    /// </summary>
    IEnumerator _UpdateGistContent(string ID, Action<GitFileData> success, Action<string> error)
    {
        JObject itemSelect = new JObject();
        // Each gist file is an object whose "content" is itself a JSON string. The list is
        // serialized first and then embedded, so the body holds JSON text inside JSON.
        itemSelect["content"] = JsonConvert.SerializeObject(GameController.Instance.itemSelected);
        JObject itemTime = new JObject();
        itemTime["content"] = JsonConvert.SerializeObject(GameController.Instance.itemTime);
        // The token sits in the JSON body rather than the URL. Only the two file entries are sent,
        // and a PATCH leaves the gist's description untouched.
        var formData = "{\"access_token\":\"" + account_token + "\",\"files\":" + "{\"Data_MELTEVEL\":" + JsonConvert.SerializeObject(itemSelect) + ",\"Time_MELTEVEL\":" + JsonConvert.SerializeObject(itemTime) + "}}";
        byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(formData);
        using var request = new UnityWebRequest("https://gitee.com/api/v5/gists/" + ID, "PATCH");
        request.uploadHandler = new UploadHandlerRaw(postBytes);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json;charset=UTF-8");
        GameObject loading = null;
        // The overlay only appears for calls without an error handler, which are interactive ones.
        if (error == null)
        {
            loading = Instantiate(JResource.LoadRes<GameObject>("Loading.prefab", JResource.MatchMode.AutoMatch));
        }
        yield return request.SendWebRequest();
        if (error == null)
        {
            Destroy(loading);
        }
        // Unlike most methods here, a network failure also calls error, so the exit and callback
        // paths can continue after it.
        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.DataProcessingError || request.result == UnityWebRequest.Result.InProgress)
        {
            AutoLoadingController.Instance.ForceEnd();
            ShowTips(CommonTools.SetTranslation("同步失败，网络连接失败"));
            if (error != null)
            {
                error(request.downloadHandler.text);
            }
        }
        else if (request.result == UnityWebRequest.Result.ProtocolError)
        {
            JObject userInfo = JObject.Parse(request.downloadHandler.text);
            string tip;
            try
            {
                tip = userInfo["message"].ToString();
            }
            catch
            {
                tip = userInfo["error_description"].ToString();
            }
            if (tip == "401 Unauthorized: Application has exceeded the rate limit")
            {
                string[] temp = array_Client_temp[clientIndex];
                if (array_Client_temp.Count > 1)
                {
                    array_Client_temp.Remove(temp);
                    StartCoroutine(_Login(acont, pswd, null, error));
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("当前所有客户端连接数均已超额，请联系管理员添加客户端QQ123456789"));
                }
            }
            else
            {
                if (error != null)
                {
                    error(request.downloadHandler.text);
                }
                else
                {
                    // The general failure tip reloads the gist list when its callback fires, so
                    // the panel resynchronises with the server.
                    TipsController temp = ShowTips(CommonTools.SetTranslation("同步失败，错误：\n{0}", new object[] { request.downloadHandler.text }));
                    temp.callback = () =>
                    {
                        GetGistList();
                    };
                }
            }
        }
        else
        {
            // The response is the updated gist. If the time file is missing, the catch rebuilds
            // the record without Time.
            JObject file = JObject.Parse(request.downloadHandler.text);
            GitFileData temp = new GitFileData();
            try
            {
                temp.ID = file["id"].ToString();
                temp.Description = file["description"].ToString();
                temp.Content = file["files"]["Data_MELTEVEL"]["content"].ToString();
                temp.Time = file["files"]["Time_MELTEVEL"]["content"].ToString();
                temp.Date = string.Format(file["updated_at"].ToString());
            }
            catch
            {
                temp.ID = file["id"].ToString();
                temp.Description = file["description"].ToString();
                temp.Content = file["files"]["Data_MELTEVEL"]["content"].ToString();
                temp.Date = string.Format(file["updated_at"].ToString());
            }
            // The cache takes the raw content the server echoed back. The GetGistSingle call below
            // replaces the whole entry with converted data.
            gitFileDatas[ID].Content = temp.Content;
            // An empty error handler is passed on purpose. It hides the loading overlay and
            // silences protocol errors on the re-fetch, while a network failure still shows a tip.
            GetGistSingle(temp.ID, (res2) =>
            {
                SaveController.Instance.saveFiles[ID].gitFileData = res2;
                SaveController.Instance.saveFiles[ID].Init();
                if (success != null)
                {
                    // success receives the unconverted record from the PATCH reply, not the
                    // converted res2.
                    success(temp);
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("同步成功"));
                }
            }, (res2) =>
            {
            });
        }
    }
    /// <summary>
    /// Like UpdateGistContent, but the caller may supply the item list and time map. A null
    /// argument falls back to GameController's live value.
    /// </summary>
    public void UpdateGistContentWithContent(string ID, List<string> SelectedContent = null, Dictionary<string, string> TimeContent = null, Action<GitFileData> success = null, Action<string> error = null)
    {
        StartCoroutine(_UpdateGistContentWithContent(ID, SelectedContent, TimeContent, success, error));
    }
    /// <summary>
    /// Shares its flow with _UpdateGistContent. A network failure only shows a tip here and does
    /// not call error, and a reply without the time file records an empty time object.
    /// </summary>
    IEnumerator _UpdateGistContentWithContent(string ID, List<string> SelectedContent, Dictionary<string, string> TimeContent, Action<GitFileData> success, Action<string> error)
    {
        JObject itemSelect = new JObject();
        // Each argument is checked separately, so a caller can override items only, times only, or
        // both.
        if (SelectedContent == null)
        {
            itemSelect["content"] = JsonConvert.SerializeObject(GameController.Instance.itemSelected);
        }
        else
        {
            itemSelect["content"] = JsonConvert.SerializeObject(SelectedContent);
        }
        JObject itemTime = new JObject();
        if (TimeContent == null)
        {
            itemTime["content"] = JsonConvert.SerializeObject(GameController.Instance.itemTime);
        }
        else
        {
            itemTime["content"] = JsonConvert.SerializeObject(TimeContent);
        }
        var formData = "{\"access_token\":\"" + account_token + "\",\"files\":" + "{\"Data_MELTEVEL\":" + JsonConvert.SerializeObject(itemSelect) + ",\"Time_MELTEVEL\":" + JsonConvert.SerializeObject(itemTime) + "}}";
        byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(formData);
        using var request = new UnityWebRequest("https://gitee.com/api/v5/gists/" + ID, "PATCH");
        request.uploadHandler = new UploadHandlerRaw(postBytes);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json;charset=UTF-8");
        GameObject loading = null;
        if (error == null)
        {
            loading = Instantiate(JResource.LoadRes<GameObject>("Loading.prefab", JResource.MatchMode.AutoMatch));
        }
        yield return request.SendWebRequest();
        if (error == null)
        {
            Destroy(loading);
        }
        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.DataProcessingError || request.result == UnityWebRequest.Result.InProgress)
        {
            AutoLoadingController.Instance.ForceEnd();
            ShowTips(CommonTools.SetTranslation("同步失败，网络连接失败"));
        }
        else if (request.result == UnityWebRequest.Result.ProtocolError)
        {
            JObject userInfo = JObject.Parse(request.downloadHandler.text);
            string tip;
            try
            {
                tip = userInfo["message"].ToString();
            }
            catch
            {
                tip = userInfo["error_description"].ToString();
            }
            if (tip == "401 Unauthorized: Application has exceeded the rate limit")
            {
                string[] temp = array_Client_temp[clientIndex];
                if (array_Client_temp.Count > 1)
                {
                    array_Client_temp.Remove(temp);
                    StartCoroutine(_Login(acont, pswd, null, error));
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("当前所有客户端连接数均已超额，请联系管理员添加客户端QQ123456789"));
                }
            }
            else
            {
                if (error != null)
                {
                    error(request.downloadHandler.text);
                }
                else
                {
                    TipsController temp = ShowTips(CommonTools.SetTranslation("同步失败，错误：\n{0}", new object[] { request.downloadHandler.text }));
                    temp.callback = () =>
                    {
                        GetGistList();
                    };
                }
            }
        }
        else
        {
            JObject file = JObject.Parse(request.downloadHandler.text);
            GitFileData temp = new GitFileData();
            try
            {
                temp.ID = file["id"].ToString();
                temp.Description = file["description"].ToString();
                temp.Content = file["files"]["Data_MELTEVEL"]["content"].ToString();
                temp.Time = file["files"]["Time_MELTEVEL"]["content"].ToString();
                temp.Date = string.Format(file["updated_at"].ToString());
            }
            catch
            {
                temp.ID = file["id"].ToString();
                temp.Description = file["description"].ToString();
                temp.Content = file["files"]["Data_MELTEVEL"]["content"].ToString();
                temp.Time = "{}";
                temp.Date = string.Format(file["updated_at"].ToString());
            }
            gitFileDatas[ID].Content = temp.Content;
            GetGistSingle(temp.ID, (res2) =>
            {
                SaveController.Instance.saveFiles[ID].gitFileData = res2;
                SaveController.Instance.saveFiles[ID].Init();
                if (success != null)
                {
                    success(temp);
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("同步成功"));
                }
            }, (res2) =>
            {
            });
        }
    }
    /// <summary>
    /// Starts _UpdateGistSave, which patches the state gist's Save_MELTEVEL file.
    /// </summary>
    public void UpdateGistSave(string ID, Action<string> success = null, Action<string> error = null)
    {
        StartCoroutine(_UpdateGistSave(ID, success, error));
    }
    /// <summary>
    /// Uploads the local preferences file into an existing state gist. Success passes the raw reply
    /// text. Any failure, including a rate-limit reply, just ends the auto-save overlay and calls
    /// error, with no tips and no retry.
    /// </summary>
    IEnumerator _UpdateGistSave(string ID, Action<string> success, Action<string> error)
    {
        // PlayerPref.Save runs first, so whatever it writes is on disk before the file below is
        // read.
        PlayerPref.Save();
        // Reads webPlayerPrefs.json under persistentDataPath. _AddGistSave reads PlayerPrefs.json
        // instead.
        string localSave = File.ReadAllText(Application.persistentDataPath + "/webPlayerPrefs.json");
        JObject itemSelect = new JObject();
        itemSelect["content"] = localSave;
        // The file text becomes the content string of Save_MELTEVEL. JsonConvert escapes it, so
        // the saved JSON survives as a string inside the body.
        var formData = "{\"access_token\":\"" + account_token + "\",\"files\":" + "{\"Save_MELTEVEL\":" + JsonConvert.SerializeObject(itemSelect) + "}}";
        byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(formData);
        using var request = new UnityWebRequest("https://gitee.com/api/v5/gists/" + ID, "PATCH");
        request.uploadHandler = new UploadHandlerRaw(postBytes);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json;charset=UTF-8");
        GameObject loading = null;
        if (error == null)
        {
            loading = Instantiate(JResource.LoadRes<GameObject>("Loading.prefab", JResource.MatchMode.AutoMatch));
        }
        yield return request.SendWebRequest();
        if (error == null)
        {
            Destroy(loading);
        }
        // A network failure and an HTTP error status are handled alike: overlay ended, error
        // called if present.
        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.DataProcessingError || request.result == UnityWebRequest.Result.InProgress)
        {
            AutoLoadingController.Instance.ForceEnd();
            if (error != null)
            {
                error(request.downloadHandler.text);
            }
        }
        else if (request.result == UnityWebRequest.Result.ProtocolError)
        {
            AutoLoadingController.Instance.ForceEnd();
            if (error != null)
            {
                error(request.downloadHandler.text);
            }
        }
        else
        {
            if (success != null)
            {
                success(request.downloadHandler.text);
            }
        }
    }

    /// <summary>
    /// Starts _UpdateGistDescription, which renames one gist.
    /// </summary>
    public void UpdateGistDescription(string ID, string description, Action<GitFileData> success = null, Action<string> error = null)
    {
        StartCoroutine(_UpdateGistDescription(ID, description, success, error));
    }
    /// <summary>
    /// Changes only the gist's description via PATCH. On success the cached entry takes the
    /// requested text, not the server's echo.
    /// </summary>
    IEnumerator _UpdateGistDescription(string ID, string description, Action<GitFileData> success, Action<string> error)
    {
        // Token and description travel in the query string. The description is percent-escaped,
        // with null sent as empty.
        using var request = new UnityWebRequest("https://gitee.com/api/v5/gists/" + ID + "?access_token=" + account_token + "&description=" + Uri.EscapeDataString(description ?? ""), "PATCH");
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json;charset=UTF-8");
        GameObject loading = Instantiate(JResource.LoadRes<GameObject>("Loading.prefab", JResource.MatchMode.AutoMatch));
        yield return request.SendWebRequest();
        Destroy(loading);

        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.DataProcessingError || request.result == UnityWebRequest.Result.InProgress)
        {
            AutoLoadingController.Instance.ForceEnd();
            ShowTips(CommonTools.SetTranslation("修改备注失败，网络连接失败"));
        }
        else if (request.result == UnityWebRequest.Result.ProtocolError)
        {
            JObject userInfo = JObject.Parse(request.downloadHandler.text);
            string tip;
            try
            {
                tip = userInfo["message"].ToString();
            }
            catch
            {
                tip = userInfo["error_description"].ToString();
            }
            if (tip == "401 Unauthorized: Application has exceeded the rate limit")
            {
                string[] temp = array_Client_temp[clientIndex];
                if (array_Client_temp.Count > 1)
                {
                    array_Client_temp.Remove(temp);
                    StartCoroutine(_Login(acont, pswd, null, error));
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("当前所有客户端连接数均已超额，请联系管理员添加客户端QQ123456789"));
                }
            }
            else
            {
                if (error != null)
                {
                    error(request.downloadHandler.text);
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("修改备注失败，错误：\n{0}", new object[] { request.downloadHandler.text }));
                }
            }
        }
        else
        {
            // The reply is turned into a GitFileData for the success callback. Without a time
            // file, the catch rebuilds it without Time.
            JObject file = JObject.Parse(request.downloadHandler.text);
            GitFileData temp = new GitFileData();
            try
            {
                temp.ID = file["id"].ToString();
                temp.Description = file["description"].ToString();
                temp.Content = file["files"]["Data_MELTEVEL"]["content"].ToString();
                temp.Time = file["files"]["Time_MELTEVEL"]["content"].ToString();
                temp.Date = string.Format(file["updated_at"].ToString());
            }
            catch
            {
                temp.ID = file["id"].ToString();
                temp.Description = file["description"].ToString();
                temp.Content = file["files"]["Data_MELTEVEL"]["content"].ToString();
                temp.Date = string.Format(file["updated_at"].ToString());
            }
            // Requires the gist to be in gitFileDatas already, because the indexer reads an
            // existing entry before setting its Description.
            gitFileDatas[ID].Description = description;
            ShowTips(CommonTools.SetTranslation("修改备注成功"));
            if (success != null)
            {
                success(temp);
            }
        }
    }

    /// <summary>
    /// Starts _DeleteGistFile.
    /// </summary>
    public void DeleteGistFile(string ID, Action success = null, Action<string> error = null)
    {
        StartCoroutine(_DeleteGistFile(ID, success, error));
    }
    /// <summary>
    /// Deletes a gist on the server and, on success, removes it from gitFileDatas. The save panel
    /// is not touched here; callers refresh it through success.
    /// </summary>
    IEnumerator _DeleteGistFile(string ID, Action success, Action<string> error)
    {
        using var request = new UnityWebRequest("https://gitee.com/api/v5/gists/" + ID + "?access_token=" + account_token, "DELETE");
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json;charset=UTF-8");
        GameObject loading = Instantiate(JResource.LoadRes<GameObject>("Loading.prefab", JResource.MatchMode.AutoMatch));
        yield return request.SendWebRequest();
        Destroy(loading);

        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.DataProcessingError || request.result == UnityWebRequest.Result.InProgress)
        {
            AutoLoadingController.Instance.ForceEnd();
            ShowTips(CommonTools.SetTranslation("删除存档失败，网络连接失败"));
        }
        else if (request.result == UnityWebRequest.Result.ProtocolError)
        {
            JObject userInfo = JObject.Parse(request.downloadHandler.text);
            string tip;
            try
            {
                tip = userInfo["message"].ToString();
            }
            catch
            {
                tip = userInfo["error_description"].ToString();
            }
            if (tip == "401 Unauthorized: Application has exceeded the rate limit")
            {
                string[] temp = array_Client_temp[clientIndex];
                if (array_Client_temp.Count > 1)
                {
                    array_Client_temp.Remove(temp);
                    StartCoroutine(_Login(acont, pswd, null, error));
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("当前所有客户端连接数均已超额，请联系管理员添加客户端QQ123456789"));
                }
            }
            else
            {
                if (error != null)
                {
                    error(request.downloadHandler.text);
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("删除存档失败，错误：\n{0}", new object[] { request.downloadHandler.text }));
                }
            }
        }
        else
        {
            // Dictionary.Remove returns false for an absent id rather than throwing, so deleting a
            // gist that was never cached still succeeds locally.
            gitFileDatas.Remove(ID);
            ShowTips(CommonTools.SetTranslation("删除存档成功"));
            if (success != null)
            {
                success();
            }
        }
    }
    /// <summary>
    /// Creates a new data gist. With copy false, a dialog first asks whether to copy the local
    /// offline data or start empty. With copy true, the live GameController data is used straight
    /// away.
    /// </summary>
    public void AddGistFile(string description = "新的存档", bool copy = false, Action<GitFileData> success = null, Action<string> error = null, bool autoSave = false)
    {
        List<string> a_content = new List<string>();
        Dictionary<string, string> b_content = new Dictionary<string, string>();
        if (!copy)
        {
            // Confirm copies the local data, cancel creates an empty save. Neither button is
            // pressed until the player chooses, so nothing is sent before then.
            DoubleTipsController to = Instantiate(JResource.LoadRes<GameObject>("DoubleTips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<DoubleTipsController>();
            to.SetText(CommonTools.SetTranslation("请选择存档类型\n【本地存档为未登录时包含标记数据的存档】\n【空存档为不包含标记数据的空白存档】"));
            to.SetComfirmText("复制本地存档");
            to.SetCancelText("新建空的存档");
            to.callback = () =>
            {
                // Local data comes from LoginOrLogout.ParseJson. Either parse may fail on its own,
                // leaving that part empty while the other is still copied.
                try
                {
                    a_content =new List<string>( LoginOrLogout.ParseJson<List<string>>("item_selected"));
                }
                catch { }
                try
                {
                    b_content = new Dictionary<string, string>( LoginOrLogout.ParseJson<Dictionary<string, string>>("item_time_selected"));
                }
                catch { }
                StartCoroutine(_AddGistFile(description, copy, success, error, a_content, b_content, autoSave));
            };
            // The empty lists built above are sent unchanged.
            to.CancelCallback = () =>
            {
                StartCoroutine(_AddGistFile(description, copy, success, error, a_content, b_content, autoSave));
            };
        }
        else
        {
            // With copy set, _AddGistFile ignores a_content and b_content and serializes
            // GameController's live values.
            StartCoroutine(_AddGistFile(description, copy, success, error, a_content, b_content, autoSave));
        }
    }
    /// <summary>
    /// Creates a data gist from supplied lists, without the choice dialog. With copy false and a
    /// null list, JsonConvert serializes it as the JSON literal null.
    /// </summary>
    public void AddHistoryGistFile(string description = "新的存档", bool copy = false, Action<GitFileData> success = null, Action<string> error = null, List<string> a_content = null, Dictionary<string, string> b_content = null, bool autoSave = false)
    {
        StartCoroutine(_AddGistFile(description, copy, success, error, a_content, b_content, autoSave));
    }

    /// <summary>
    /// Posts a new gist with Data_MELTEVEL and Time_MELTEVEL files and a generated description,
    /// then adds it to gitFileDatas. Without a success callback, it also adds it to the save panel
    /// and applies the 20-save limit.
    /// </summary>
    IEnumerator _AddGistFile(string description, bool copy, Action<GitFileData> success, Action<string> error, List<string> a_content, Dictionary<string, string> b_content, bool autoSave = false)
    {
        JObject itemSelect = new JObject();
        JObject itemTime = new JObject();
        // copy selects the live game data. Otherwise the supplied lists are used.
        itemSelect["content"] = JsonConvert.SerializeObject(copy ? GameController.Instance.itemSelected : a_content);
        itemTime["content"] = JsonConvert.SerializeObject(copy ? GameController.Instance.itemTime : b_content);
        // Description rule: autoSave keeps it as given; copy appends a space and the translated
        // copy word; otherwise a space and the next number. For example, with 3 cached gists and
        // description "X", the result is "X 4".
        var formData = "{\"access_token\":\"" + account_token + "\",\"files\":" + "{\"Data_MELTEVEL\":" + JsonConvert.SerializeObject(itemSelect) + ",\"Time_MELTEVEL\":" + JsonConvert.SerializeObject(itemTime) + "},\"description\":" + JsonConvert.SerializeObject(autoSave ? description : copy ? description + " " + CommonTools.SetTranslation("复制") : description + " " + (gitFileDatas.Count + 1)) + "}";
        byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(formData);
        // A POST to the gists collection creates a new gist. The token is inside the JSON body.
        using var request = new UnityWebRequest("https://gitee.com/api/v5/gists/", "POST");
        request.uploadHandler = new UploadHandlerRaw(postBytes);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json;charset=UTF-8");
        GameObject loading = Instantiate(JResource.LoadRes<GameObject>("Loading.prefab", JResource.MatchMode.AutoMatch));
        yield return request.SendWebRequest();
        Destroy(loading);

        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.DataProcessingError || request.result == UnityWebRequest.Result.InProgress)
        {
            AutoLoadingController.Instance.ForceEnd();
            ShowTips(CommonTools.SetTranslation((copy ? "复制" : "新建") + "存档失败，网络连接失败"));
        }
        else if (request.result == UnityWebRequest.Result.ProtocolError)
        {
            JObject userInfo = JObject.Parse(request.downloadHandler.text);
            string tip;
            try
            {
                tip = userInfo["message"].ToString();
            }
            catch
            {
                tip = userInfo["error_description"].ToString();
            }
            if (tip == "401 Unauthorized: Application has exceeded the rate limit")
            {
                string[] temp = array_Client_temp[clientIndex];
                if (array_Client_temp.Count > 1)
                {
                    array_Client_temp.Remove(temp);
                    StartCoroutine(_Login(acont, pswd, null, error));
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("当前所有客户端连接数均已超额，请联系管理员添加客户端QQ123456789"));
                }
            }
            else
            {
                if (error != null)
                {
                    error(request.downloadHandler.text);
                }
                else
                {
                    TipsController to = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
                    // Two fixed server messages, in two languages, about phone binding get a
                    // dedicated tip whose callback opens the account page. Other errors show the
                    // raw reply.
                    if (userInfo["message"].ToString() == "您尚未认证身份，根据国家相关法律法规的要求，请绑定手机后再操作" || userInfo["message"].ToString() == "You have not authenticated identity. According to legal regulation, please bind phone number")
                    {
                        to.SetText(CommonTools.SetTranslation("使用云存档必须绑定手机, 要立刻绑定吗?"));
                        to.callback = () =>
                        {
                            Application.OpenURL("https://gitee.com/profile/account_information");
                        };
                    }
                    else
                    {
                        to.SetText(CommonTools.SetTranslation((copy ? "复制" : "新建") + "存档失败，错误：\n{0}", new object[] { request.downloadHandler.text }));
                    }
                }
            }
        }
        else
        {
            // The created gist comes back in the reply. Without a time file, the catch rebuilds
            // the record without Time.
            JObject file = JObject.Parse(request.downloadHandler.text);
            GitFileData temp = new GitFileData();
            try
            {
                temp.ID = file["id"].ToString();
                temp.Description = file["description"].ToString();
                temp.Content = file["files"]["Data_MELTEVEL"]["content"].ToString();
                temp.Time = file["files"]["Time_MELTEVEL"]["content"].ToString();
                temp.Date = string.Format(file["updated_at"].ToString());
            }
            catch
            {
                temp.ID = file["id"].ToString();
                temp.Description = file["description"].ToString();
                temp.Content = file["files"]["Data_MELTEVEL"]["content"].ToString();
                temp.Date = string.Format(file["updated_at"].ToString());
            }
            // The new gist is cached with its raw, unconverted content.
            gitFileDatas.Add(temp.ID, temp);
            // A caller-supplied success takes over. Otherwise the save panel gets the new entry,
            // the 20-save check runs and a success tip is shown.
            if (success != null)
            {
                success(temp);
            }
            else
            {
                SaveController.Instance.AddFile(temp);
                // At 20 or more cached gists, further creation controls are dimmed and made
                // non-interactive: the current file's delete-or-copy group in web save mode, or
                // the sync button otherwise.
                if (Instance.gitFileDatas.Count >= 20)
                {
                    if (GameController.Instance.webSaveMode)
                    {
                        // Looks up the save panel entry of the current file. That entry has to
                        // exist for the group to be dimmed.
                        CanvasGroup tempG = SaveController.Instance.saveFiles[PlayerPref.GetString("CurrentFileId")].deleteOrCopy.GetComponent<CanvasGroup>();
                        tempG.alpha = 0.3f;
                        tempG.interactable = false;
                        tempG.blocksRaycasts = false;
                    }
                    else
                    {
                        CanvasGroup tempG = SaveController.Instance.syncNow.GetComponent<CanvasGroup>();
                        tempG.alpha = 0.5f;
                        tempG.interactable = false;
                        tempG.blocksRaycasts = false;
                        DoubleTipsController to = Instantiate(JResource.LoadRes<GameObject>("DoubleTips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<DoubleTipsController>();
                        to.SetText(CommonTools.SetTranslation("您要将当前存档上传并同步吗？"));
                        // Confirming uploads the live data into the just-created gist and then
                        // selects it in the panel.
                        to.callback = () =>
                        {
                            UpdateGistContent(temp.ID, (res2) =>
                            {
                                SaveController.Instance.saveFiles[temp.ID].SelectFile();
                                ShowTips(CommonTools.SetTranslation("上传并同步成功"));
                            });
                        };
                    }
                }
                // This tip shows even when the 20-save branch above also opened a dialog.
                ShowTips(CommonTools.SetTranslation((copy ? "复制" : "新建") + "存档成功"));
            }
        }
    }
    /// <summary>
    /// Starts _GetCurrentTime, a quick clock read used at startup.
    /// </summary>
    public void GetCurrentTime(Action<string> success = null)
    {
        StartCoroutine(_GetCurrentTime(success));
    }
    /// <summary>
    /// Requests a Gitee page only to read the HTTP Date response header. Only a Success result uses
    /// the header. Any other result, including an HTTP error status or the timeout, falls back to
    /// the local clock.
    /// </summary>
    IEnumerator _GetCurrentTime( Action<string> success)
    {
        using var request = new UnityWebRequest("https://gitee.com/404.html", "GET");
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json;charset=UTF-8");
        //超时时间1s
        request.timeout = 1;
        yield return request.SendWebRequest();
        if (request.result != UnityWebRequest.Result.Success)
        {
            // 如果没有获取到，返回本地时间
            if (success != null)
            {
                // The local fallback uses DateTime.ToString in the current culture, while the
                // header uses HTTP date format. Consumers of CurrentTime receive either format.
                success(DateTime.Now.ToString());
            }
        }
        else
        {
            if (success != null)
            {
                success(request.GetResponseHeader("Date"));
            }
        }
    }


    /// <summary>
    /// Starts _GetCurrentWebTime, the clock read used by the periodic sync.
    /// </summary>
    public void GetCurrentWebTime(Action<string> success = null)
    {
        StartCoroutine(_GetCurrentWebTime(success));
    }
    /// <summary>
    /// Same as _GetCurrentTime, but without a timeout. The default UnityWebRequest timeout of 0
    /// lets the request wait without limit.
    /// </summary>
    IEnumerator _GetCurrentWebTime(Action<string> success)
    {
        using var request = new UnityWebRequest("https://gitee.com/404.html", "GET");
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json;charset=UTF-8");
        yield return request.SendWebRequest();
        if (request.result != UnityWebRequest.Result.Success)
        {
            // 如果没有获取到，返回本地时间
            if (success != null)
            {
                success(DateTime.Now.ToString());
            }
        }
        else
        {
            if (success != null)
            {
                success(request.GetResponseHeader("Date"));
            }
        }
    }



    /// <summary>
    /// Starts _AddGistSave, which creates a new state gist and stores its id.
    /// </summary>
    public void AddGistSave(Action<string> success = null, Action<string> error = null)
    {
        StartCoroutine(_AddGistSave(success, error));
    }
    /// <summary>
    /// Creates a state gist from the local preferences file. On success its id is stored under
    /// gitSaveId, so later saves patch it through UpdateGistSave rather than creating more. Success
    /// receives the raw reply text.
    /// </summary>
    IEnumerator _AddGistSave(Action<string> success, Action<string> error)
    {
        // The save runs before the read, the same ordering as in _UpdateGistSave.
        PlayerPref.Save();
        string localSave = File.ReadAllText(Application.persistentDataPath + "/PlayerPrefs.json");
        JObject itemSelect = new JObject();
        itemSelect["content"] = localSave;
        // The description is the fixed text Save_MELTEVEL, which makes state gists easy to tell
        // apart in the gist list.
        var formData = "{\"access_token\":\"" + account_token + "\",\"files\":" + "{\"Save_MELTEVEL\":" + JsonConvert.SerializeObject(itemSelect) + "},\"description\":" + "\"Save_MELTEVEL\"" + "}";
        byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(formData);
        using var request = new UnityWebRequest("https://gitee.com/api/v5/gists/", "POST");
        request.uploadHandler = new UploadHandlerRaw(postBytes);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json;charset=UTF-8");
        GameObject loading = Instantiate(JResource.LoadRes<GameObject>("Loading.prefab", JResource.MatchMode.AutoMatch));
        yield return request.SendWebRequest();
        Destroy(loading);

        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.DataProcessingError || request.result == UnityWebRequest.Result.InProgress)
        {
            AutoLoadingController.Instance.ForceEnd();
            if (error != null)
            {
                error(request.downloadHandler.text);
            }
        }
        else if (request.result == UnityWebRequest.Result.ProtocolError)
        {
            AutoLoadingController.Instance.ForceEnd();
            JObject userInfo = JObject.Parse(request.downloadHandler.text);
            string tip;
            try
            {
                tip = userInfo["message"].ToString();
            }
            catch
            {
                tip = userInfo["error_description"].ToString();
            }
            // A rate-limit reply drops the current client and logs in again. This upload is not
            // repeated afterwards.
            if (tip == "401 Unauthorized: Application has exceeded the rate limit")
            {
                string[] temp = array_Client_temp[clientIndex];
                if (array_Client_temp.Count > 1)
                {
                    array_Client_temp.Remove(temp);
                    StartCoroutine(_Login(acont, pswd, null, error));
                }
                else
                {
                    ShowTips(CommonTools.SetTranslation("当前所有客户端连接数均已超额，请联系管理员添加客户端QQ123456789"));
                }
            }
            else
            {
                if (error != null)
                {
                    error(request.downloadHandler.text);
                }
                else
                {
                    TipsController to = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
                    if (userInfo["message"].ToString() == "您尚未认证身份，根据国家相关法律法规的要求，请绑定手机后再操作" || userInfo["message"].ToString() == "You have not authenticated identity. According to legal regulation, please bind phone number")
                    {
                        to.SetText(CommonTools.SetTranslation("使用云存档必须绑定手机, 要立刻绑定吗?"));
                        to.callback = () =>
                        {
                            Application.OpenURL("https://gitee.com/profile/account_information");
                        };
                    }
                    else
                    {
                        to.SetText(CommonTools.SetTranslation("新建云端状态失败失败，错误：\n{0}", new object[] { request.downloadHandler.text }));
                    }
                }
            }
        }
        else
        {
            JObject file = JObject.Parse(request.downloadHandler.text);
            // Recording the id is what lets the quit and callback paths choose UpdateGistSave next
            // time instead of AddGistSave.
            PlayerPref.SetString("gitSaveId", file["id"].ToString());
            if (success != null)
            {
                success(request.downloadHandler.text);
            }
        }
    }
}
