/*
 * Toggles automatic refresh of refreshable points through buttonSwitch after a confirmation;
 * turning it on also fetches the current time and then runs coolDownFlush once.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AutoRefresh : MonoBehaviour
{
    public ButtonSwitch buttonSwitch;

    public void SwitchRefresh()
    {
        if (buttonSwitch.isOpen)
        {
            Utils.DoubleTips("取消后所有可刷新的点位将不会自动刷新，请确认！", () =>
            {
                buttonSwitch.Switch();
            }, null);
        }
        else
        {
            Utils.DoubleTips("勾选后所有可刷新的点位将会自动刷新，且将立即刷新一次已经刷新的点位，请确认！", () =>
            {
                buttonSwitch.Switch();
                // coolDownFlush runs inside the time callback, which ignores its result.
                GitFunction.Instance.GetCurrentTime((res) =>
                {
                    GameController.Instance.coolDownFlush.Invoke();
                });
            }, null);
        }
    }
}
