/*
 * Each LateUpdate drives an edge indicator for currentLoc. While the target is inside the
 * orthographic view, or currentLoc is inactive, the canvas group fades out. Otherwise it fades in,
 * LocPosition is pinned inside the canvas edge toward the target, and LocRotation points at it.
 * image copies currentRot's rotation, and Move pans the camera to the target through
 * cameraController.
 */
using DG.Tweening;
using UnityEngine;

public class userRotation : MonoBehaviour
{
    /// <summary>
    /// Inset from the canvas edge, in canvas units, where the indicator stops on x and y.
    /// </summary>
    public Vector2 screenDelta = new Vector2(80, 100);
    public Camera maincamera;
    public Transform mainCamera;
    public Transform currentLoc;
    public Transform currentRot;
    public RectTransform image, LocRotation, LocPosition;

    private Vector3 currentPos = Vector3.zero;

    /// <summary>
    /// Tracks visibility so a fade starts only on a change, not every frame.
    /// </summary>
    private bool isShow = true;

    public CanvasGroup canvasGroup;

    public RectTransform canvas;

    private void LateUpdate()
    {
        if (currentLoc.gameObject.activeSelf)
        {
            image.rotation = currentRot.rotation;

            var worldPosition = currentLoc.position - mainCamera.position;


            // Half-height of the view is orthographicSize, and half-width is that times the canvas
            // aspect; at size 1024 on a 1920×1080 canvas, half-width ≈ 1820.
            if (Mathf.Abs(worldPosition.x) <=
                ((canvas.sizeDelta.x / canvas.sizeDelta.y) * maincamera.orthographicSize)
                &&
                Mathf.Abs(worldPosition.y) <= (maincamera.orthographicSize))
            {
                if (isShow == true)
                {
                    isShow = false;
                    DOTween.To(
                        () => { return canvasGroup.alpha; },
                        x => { canvasGroup.alpha = x; },
                        0f, 0.33f);
                    canvasGroup.interactable = canvasGroup.blocksRaycasts = false;
                }

                return;
            }

            if (isShow == false)
            {
                isShow = true;
                DOTween.To(
                    () => { return canvasGroup.alpha; },
                    x => { canvasGroup.alpha = x; },
                    1f, 0.33f);
                canvasGroup.interactable = canvasGroup.blocksRaycasts = true;
            }


            if (Mathf.Abs(worldPosition.x) >
                ((canvas.sizeDelta.x / canvas.sizeDelta.y) * maincamera.orthographicSize))
            {
                // Beyond the horizontal view, x is pinned at the inset edge; 1920 wide with inset
                // 80 gives ±880.
                currentPos.x = ((canvas.sizeDelta.x / 2) - screenDelta.x) * Mathf.Sign(worldPosition.x);
            }
            else
            {
                // Otherwise the offset becomes a fraction of the half-width times half the canvas
                // width. That value is mapped from [-960, 960] onto [-880, 880], so the indicator
                // stays inside the inset.
                currentPos.x = MapRangeClamp((worldPosition.x /
                                              ((canvas.sizeDelta.x / canvas.sizeDelta.y) *
                                               maincamera.orthographicSize) * (canvas.sizeDelta.x / 2)),
                    (canvas.sizeDelta.x / 2) * -1, canvas.sizeDelta.x / 2, ((canvas.sizeDelta.x / 2) - screenDelta.x) * -1,
                    (canvas.sizeDelta.x / 2) - screenDelta.x);
            }


            if (Mathf.Abs(worldPosition.y) >
                maincamera.orthographicSize)
            {
                currentPos.y = ((canvas.sizeDelta.y / 2) - screenDelta.y) * Mathf.Sign(worldPosition.y);
            }
            else
            {
                // Same on y; 1080 tall with inset 100 maps [-540, 540] onto [-440, 440].
                currentPos.y = MapRangeClamp((worldPosition.y / maincamera.orthographicSize) * (canvas.sizeDelta.y / 2),
                    (canvas.sizeDelta.y / 2) * -1, canvas.sizeDelta.y / 2, ((canvas.sizeDelta.y / 2) - screenDelta.y) * -1,
                    (canvas.sizeDelta.y / 2) - screenDelta.y);
            }

            LocPosition.localPosition = currentPos;

            // Direction from the indicator's world point to the target, flattened to x/y, becomes
            // LocRotation's right axis.
            var target_posistion = currentLoc.position - UIScreenToWorldPoint(LocPosition.position);
            Vector3 direction = new Vector3(target_posistion.x, target_posistion.y, 0);
            LocRotation.right = direction;
        }
        else
        {
            if (isShow == true)
            {
                isShow = false;
                DOTween.To(
                    () => { return canvasGroup.alpha; },
                    x => { canvasGroup.alpha = x; },
                    0f, 0.33f);
                canvasGroup.interactable = canvasGroup.blocksRaycasts = false;
            }
        }
    }

    /// <summary>
    /// Clamps value into [InFrom, InEnd] and maps it linearly onto [OutFrom, OutEnd].
    /// </summary>
    private float MapRangeClamp(float value, float InFrom, float InEnd, float OutFrom, float OutEnd)
    {
        value = Mathf.Clamp(value, InFrom, InEnd);
        float inRangeA = Mathf.Abs(InEnd - InFrom);
        float inRangeB = Mathf.Abs(value - InFrom);
        float inRatio = inRangeB / inRangeA;

        float outRangeDelta = OutEnd - OutFrom;

        return OutFrom + outRangeDelta * inRatio;
    }

    /// <summary>
    /// Projects the position to the screen, then back into the world at depth 1 from maincamera.
    /// </summary>
    public Vector3 UIScreenToWorldPoint(Vector3 uiPostion)
    {
        uiPostion = maincamera.WorldToScreenPoint(uiPostion);
        uiPostion.z = 1;
        uiPostion = maincamera.ScreenToWorldPoint(uiPostion);
        return uiPostion;
    }

    public void Move()
    {
        // Pans through cameraController, which tweens to the target at z -400.
        mainCamera.GetComponent<cameraController>().MoveToPosition(currentLoc.position);
    }
}
