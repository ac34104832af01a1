/*
 * Toggles the underground map layers the same way as the teleport switch, moving them to local Z 0
 * to show and Z 1000 to hide. It saves the state under UndergroundSwitch and asks GameController
 * to reset POI opacity. While AutoUnderDK is true (its default), showing on map 0 also selects
 * every unselected 山洞洞口 item, and hiding deselects the selected ones without their click sound.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UndergroundSwitch : MonoBehaviour
{
    public static UndergroundSwitch Instance;
    public RectTransform[] canvas;
    public ButtonTrigger buttonTrigger;
    public bool isOpen = true;

    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        if (!PlayerPref.HasKey("UndergroundSwitch"))
        {
            PlayerPref.SetBool("UndergroundSwitch", isOpen);
            return;
        }

        // Calls Switch when the saved value differs from isOpen; Switch inverts isOpen, so the
        // saved state is restored whichever value isOpen starts with.
        if (PlayerPref.GetBool("UndergroundSwitch") != isOpen)
            Switch();
    }

    public void Switch()
    {
        isOpen = !isOpen;
        buttonTrigger.Change();
        PlayerPref.SetBool("UndergroundSwitch", isOpen);
        GameController.Instance.ReSetPOIOpacity();
        if (isOpen)
        {
            foreach (var item in canvas)
            {
                item.DOLocalMoveZ(0, 0);
            }

            if (MapSelect.Instance.CurrentSelectMap == Map.提瓦特大陆 && PlayerPref.GetBool("AutoUnderDK", true))
            {
                foreach (var item in GameController.Instance.itemSelectObj)
                {
                    // Click toggles an item, so only items in the opposite state are clicked;
                    // ClickAudio is cleared first.
                    if (item.Value.item.layer_name == "山洞洞口" && !item.Value.isClcked)
                    {
                        item.Value.ClickAudio = false;
                        item.Value.Click();
                    }
                }
            }

        }
        else
        {
            foreach (var item in canvas)
            {
                item.DOLocalMoveZ(1000, 0);
            }

            // Unlike the show branch, this does not check which map is selected.
            if (PlayerPref.GetBool("AutoUnderDK", true))
            {
                foreach (var item in GameController.Instance.itemSelectObj)
                {
                    if (item.Value.item.layer_name == "山洞洞口" && item.Value.isClcked)
                    {
                        item.Value.ClickAudio = false;
                        item.Value.Click();
                    }
                }
            }

        }
    }
}
