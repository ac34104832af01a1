/*
 * Sits on the ToggleGroup of the underground layer toggles. CheckAll brings each switched-on layer
 * to the top and puts the others back: Hide (which follows AutoUnderLayer) when hide is true,
 * ShowForce otherwise.
 */
using UnityEngine;

public class UndergroundSwitchParent : MonoBehaviour
{
    public void CheckAll(bool hide)
    {
        foreach (var child in GetComponentsInChildren<UndergroundSwitchChild>())
        {
            if (child.toggle.isOn)
                child.Show();
            else if (hide)
                child.Hide();
            else
                child.ShowForce();
        }
    }
}
