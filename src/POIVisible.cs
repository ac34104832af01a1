/*
 * Toggles POI marker visibility. It keeps the button label, the button and GameController in step,
 * and saves the state under the "poiVisible" pref.
 */
using UnityEngine;

public class POIVisible : MonoBehaviour
{
    public static POIVisible Instance;
    public bool isVisible = true;
    public ButtonTrigger buttonTrigger;
    private TranslationText text;

    private void Awake()
    {
        Instance = this;
        text = transform.GetComponentInChildren<TranslationText>();
    }

    // Start is called before the first frame update
    private void Start()
    {
        text.ReSetText(isVisible ? "显示标记" : "隐藏标记");
        GameController.Instance.SwitchPOIVisible(isVisible);

        // On first run, the default state is saved and used unchanged.
        if (!PlayerPref.HasKey("poiVisible"))
        {
            PlayerPref.SetBool("poiVisible", isVisible);
            return;
        }

        // A saved true flips the state once. With isVisible starting true, the result is false,
        // and false is saved.
        if (PlayerPref.GetBool("poiVisible"))
        {
            Switch();
        }
    }

    public void Switch()
    {
        isVisible = !isVisible;
        text.ReSetText(isVisible ? "显示标记" : "隐藏标记");
        buttonTrigger.Change();
        PlayerPref.SetBool("poiVisible", isVisible);
        GameController.Instance.SwitchPOIVisible(isVisible);
    }
}
