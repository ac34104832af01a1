/*
 * Persisted toggle: when saved preferences finish loading, it switches itself to match the value
 * under saveKey; every Switch saves the new state.
 */
using UnityEngine;

public class ButtonSwitch : MonoBehaviour
{
    public bool isOpen = true;
    public ButtonTrigger buttonTrigger;
    public string saveKey;

    private void Awake()
    {
        PlayerPref.loadSaveComplate += () => {
            if (isOpen != PlayerPref.GetBool(saveKey,isOpen)) {
                Switch();
            }
        };
    }

    public void Switch() {

        isOpen = !isOpen;

        PlayerPref.SetBool(saveKey, isOpen);

        buttonTrigger.Change();

    }

}
