/*
 * Plays a click sound at 0.3 volume, moves to the mouse's world point, then fades its sprite out
 * over 3 seconds and destroys itself.
 */
using UnityEngine;
using DG.Tweening;

public class ClickedNull : MonoBehaviour
{
    public AudioClip audioClipClick;
    public SpriteRenderer spriteRenderer;

    private void Start()
    {
        AudioManager.Instance.audioSource.PlayOneShot(audioClipClick, 0.3f);
        transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        spriteRenderer.DOFade(0, 3).SetEase(Ease.InBounce).onComplete = () => { DestroyImmediate(gameObject); };
    }
}
