/*
 * Shows one row for each cloud save in GitFunction.Instance.gitFileDatas, each row cloned from the
 * fileItem template and kept in saveFiles under its save ID. Refresh rebuilds all rows, then picks
 * the current one from the stored CurrentFileId. A row's click runs Select, and Select runs Mark
 * on every row to move the highlight and swap the button. OpenClose fades the window and registers
 * it in PopTipsManager's PopupList, which LateUpdate reads for Escape.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cloud-save manager window of the map scene, hidden until opened: one SaveFile row per cloud save.
/// The current save (web mode) is highlighted and its button copies instead of deleting. After a
/// rebuild outside web mode, the save used last (CurrentFileId) is resumed with SelectFileWithSync.
/// </summary>
public class SaveController : MonoBehaviour
{
    public static SaveController Instance;
    public Dictionary<string, SaveFile> saveFiles = new Dictionary<string, SaveFile>();
    public CanvasGroup canvasGroup;
    public Text userName;
    public Transform content;
    public SaveFile fileItem;
    public GameObject syncNow;
    public AudioClip audioOn;
    public AudioClip audioOff;
    private bool isOpen;

    private void Awake()
    {
        Instance = this;
    }

    public void SetText(string str)
    {
        userName.text = str;
    }

    public SaveFile AddFile(GitFileData data)
    {
        // fileItem is the template row: each clone is parented under content and switched active,
        // and a later row with the same data.ID replaces the earlier one in saveFiles.
        SaveFile file = Instantiate(fileItem, content);
        file.gameObject.SetActive(true);
        file.gitFileData = data;
        file.Init();
        file.action = Select;
        saveFiles[data.ID] = file;
        Mark(file, false);
        return file;
    }

    public void Refresh()
    {
        foreach (SaveFile file in saveFiles.Values)
        {
            // The bare test uses Unity's destroyed-object check, so a row already destroyed
            // elsewhere is skipped.
            if (file)
                Destroy(file.gameObject);
        }
        saveFiles.Clear();
        foreach (GitFileData data in GitFunction.Instance.gitFileDatas.Values)
        {
            AddFile(data);
        }
        // In web mode only the highlight moves; otherwise the row resumes its save through
        // SelectFileWithSync. An ID missing from the rebuilt rows leaves every row unmarked.
        if (saveFiles.TryGetValue(PlayerPref.GetString("CurrentFileId"), out SaveFile current))
        {
            if (GameController.Instance.webSaveMode)
                Select(current);
            else
                current.SelectFileWithSync();
        }
    }

    void Select(SaveFile selected)
    {
        foreach (SaveFile file in saveFiles.Values)
        {
            if (file)
                Mark(file, file == selected);
        }
    }

    void Mark(SaveFile file, bool current)
    {
        file.background2.gameObject.SetActive(current);
        file.deleteOrCopy.text = CommonTools.SetTranslation(current ? "复制" : "删除");
        // The same limit GitFunction applies when a save is added: no copy at 20 saves.
        CanvasGroup cg = file.deleteOrCopy.GetComponent<CanvasGroup>();
        // Example: with 20 saves the current row's copy button drops to alpha 0.3 and stops taking
        // clicks; with 19 saves, or on a non-current row, it stays at 1.
        cg.alpha = current && GitFunction.Instance.gitFileDatas.Count >= 20 ? 0.3f : 1;
        cg.interactable = cg.blocksRaycasts = cg.alpha == 1;
    }

    public void OpenClose(bool b, bool cb = false)
    {
        // A repeated call with the same state returns here, so the sound, the PopupList entry and
        // the fade happen once per change.
        if (isOpen == b)
            return;
        isOpen = b;
        if (b)
        {
            AudioManager.Instance.audioSource.PlayOneShot(audioOn);
            PopTipsManager.Instance.PopupList.Add(gameObject);
        }
        else
        {
            PopTipsManager.Instance.PopupList.Remove(gameObject);
            PopTipsManager.Instance.Cancle();
        }
        canvasGroup.interactable = canvasGroup.blocksRaycasts = b;
        canvasGroup.DOFade(b ? 1 : 0, 0.2f);
    }

    void LateUpdate()
    {
        // Input counts only while this window is the last entry of PopupList, and the close sound
        // plays here rather than in OpenClose.
        if (isOpen && PopTipsManager.Instance.canEsc && PopTipsManager.Instance.PopupList.LastIndexOf(gameObject) == PopTipsManager.Instance.PopupList.Count - 1)
        {
            if (!Input.GetMouseButton(0) && cameraController.Instance.canDo)
                cameraController.Instance.SetCanDo1(false);
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OpenClose(false);
                AudioManager.Instance.audioSource.PlayOneShot(audioOff);
            }
        }
    }
}
