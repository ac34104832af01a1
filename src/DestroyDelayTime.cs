/*
 * Fades out and destroys a UI object after a delay; calling Close again restarts the countdown.
 */
using UnityEngine;
using DG.Tweening;

public class DestroyDelayTime : MonoBehaviour
{
    TweenCallback killed;
    public void Close(float time) {
        CancelInvoke();
        Invoke("Destroy", time);
    }

    void Destroy() {
        // killed holds the assigned completion callback, so a repeated call starts no second fade.
        if (killed == null) {
            killed = GetComponent<CanvasGroup>().DOFade(0, 0.5f).onComplete = () =>
            {
                Destroy(gameObject);
            };
        }
    }

}
