/*
 * Scene-wide relay: Awake stores the latest instance, and Change raises undergroundModeChange for
 * every subscriber, doing nothing when there are none.
 */
using UnityEngine;

public class UndergroundMode : MonoBehaviour
{
    private static UndergroundMode instance;
    public static UndergroundMode Instance
    {
        get
        {
            return instance;
        }
    }
    private void Awake()
    {
        instance = this;
    }
    public System.Action undergroundModeChange;
    public void Change()
    {
        if (undergroundModeChange != null) undergroundModeChange();
    }
}
