/*
 * Shows one or more sprites on an icon and cross-fades between them with DOTween. LoadImage puts
 * the first queued sprite on Outside and the second on Inside. When firstOpen is true, Outside is
 * at alpha and Inside at 0; when it is false, the reverse. ChangeImage flips firstOpen and fades
 * the two renderers across, and preChangeImage then loads the next queued sprite into the now
 * hidden renderer, so three or more sprites cycle. TempSide holds a replaced picture so it can
 * fade out while the new one fades in, and SetWillFresh and SetVisible decide whether cycling
 * runs.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class IconRefresh : MonoBehaviour
{
	public Sprite defaultSprite;
	public SpriteRenderer Outside;
	public SpriteRenderer Inside;
	public SpriteRenderer TempSide;
	public POIObj pOIObj;

	/// <summary>
	/// Holds the sprites not on Outside or Inside. After LoadImage it is the caller's queue object
	/// itself, so every dequeue and enqueue here changes that queue.
	/// </summary>
	Queue<Sprite> ImageList = new Queue<Sprite>();
	[SerializeField] bool willFresh;
	public float changingTime = 0.5f;
	[SerializeField] bool firstOpen = true;//双图情况下，firstopen开始为真的话，第一次展示在外面图片。如果开始为假的话，第一张图为里面图片
	public float alpha = 1f;
	/// <summary>
	/// Number of sprites given to the last LoadImage, read before any dequeue. Cycling needs more
	/// than one.
	/// </summary>
	[SerializeField] int count;
	/// <summary>
	/// True only when three or more sprites were loaded, so preChangeImage has a third sprite to
	/// rotate in.
	/// </summary>
	bool useQueue;

	public void LoadImage(Queue<Sprite> list = null)
	{
		hasTempSide = false;
		// A null list counts as empty, so count 0 takes the reset branch at the end.
		count = list != null ? list.Count : 0;
		if (count != 0)
		{
			ImageList = list;
			//对第一张图片的处理
			OutsideKV = ImageList.Dequeue();          //取第一张图，其实这里就已经是第一张图了，直接取出
			if (Outside.sprite == defaultSprite)//如果outside是默认图片那就用第一张
			{
				Outside.sprite = OutsideKV; //那么设定第一张
				// Scales the longer side to 30 and keeps the aspect ratio. A 60x30 rect gives size
				// (30, 15), and a 20x40 rect gives (15, 30).
				if (Outside.sprite.rect.size.x > Outside.sprite.rect.size.y)//如果横图
				{
					Outside.size = new Vector2(30, 30 * Outside.sprite.rect.size.y / Outside.sprite.rect.size.x);
				}
				else//如果竖图
				{
					Outside.size = new Vector2(30 * Outside.sprite.rect.size.x / Outside.sprite.rect.size.y, 30);
				}
			}
			else if (Outside.sprite != OutsideKV)
			{
				// When Outside is the visible side, its old picture is copied to TempSide at the
				// visible colour and Outside is hidden, so the later fades hand over instead of
				// jumping.
				Outside.DOKill();
				if (firstOpen)
				{
					TempSide.sprite = Outside.sprite;
					TempSide.size = Outside.size;
					TempSide.color = operate;
					Outside.color = transparent;
					hasTempSide = true;
				}
				Outside.sprite = OutsideKV;
				if (Outside.sprite.rect.size.x > Outside.sprite.rect.size.y)//如果横图
				{
					Outside.size = new Vector2(30, 30 * Outside.sprite.rect.size.y / Outside.sprite.rect.size.x);
				}
				else//如果竖图
				{
					Outside.size = new Vector2(30 * Outside.sprite.rect.size.x / Outside.sprite.rect.size.y, 30);
				}
			}
			//对第二张图片的处理
			if (ImageList.Count > 0)
			{
				Inside.DOKill();                          //动画停止，应该指的是先前的动画
				InsideKV = ImageList.Dequeue();          //取第二张
				if (Inside.sprite != InsideKV)
				{
					if (!firstOpen)
					{
						// Inside is the visible side here. If the shared side is Outside and
						// Outside already shows the same picture, the colours swap at once;
						// otherwise Inside's old picture moves to TempSide to fade out.
						if (GameController.Instance.firstOpen && Outside.sprite == Inside.sprite)
						{
							Outside.color = operate;
							Inside.color = transparent;
						}
						else
						{
							TempSide.sprite = Inside.sprite;
							TempSide.size = Inside.size;
							TempSide.color = operate;
							Inside.color = transparent;
							hasTempSide = true;
						}
					}
					Inside.sprite = InsideKV;
					if (Inside.sprite.rect.size.x > Inside.sprite.rect.size.y)//如果横图
					{
						Inside.size = new Vector2(30, 30 * Inside.sprite.rect.size.y / Inside.sprite.rect.size.x);
					}
					else//如果竖图
					{
						Inside.size = new Vector2(30 * Inside.sprite.rect.size.x / Inside.sprite.rect.size.y, 30);
					}
				}

				useQueue = ImageList.Count > 0;//使用队列为真 那么多次执行循环改变图片
				// ChangeImage can now flip sides, but only while its argument differs from
				// firstOpen.
				willFresh = true;

				// Takes the shared side from GameController after the sprites are placed, so the
				// fades below move this icon to the same side as the others.
				firstOpen = GameController.Instance.firstOpen;

				if (hasTempSide)
				{
					// If Inside is to be shown and its new sprite matches the picture on TempSide,
					// fading would hide and reshow the same image, so the colours are set
					// directly.
					if (!firstOpen && Inside.sprite == TempSide.sprite)
					{
						Inside.color = operate;
						TempSide.color = transparent;
						Outside.color = transparent;
					}
					else
					{
						// No OnComplete is attached here, so the hidden side keeps its sprite
						// until a ChangeImage fade completes.
						TempSide.DOFade(0, changingTime);
						Outside.DOFade(firstOpen ? alpha : 0, changingTime);
						Inside.DOFade(firstOpen ? 0 : alpha, changingTime);
					}
				}
				else
				{
					Outside.DOFade(firstOpen ? alpha : 0, changingTime);
					// Once the fade ends, the hidden renderer gets the next queued sprite for the
					// following flip.
					Inside.DOFade(firstOpen ? 0 : alpha, changingTime).OnComplete(() => {
						preChangeImage();
					});
				}
			}
			else
			{
				// With a single sprite, cycling is off and Outside becomes the only visible side.
				willFresh = useQueue = false;

				if (hasTempSide)//有temp图片
				{
					TempSide.DOFade(0, changingTime);
					Outside.DOFade(alpha, changingTime);
					Inside.color = transparent;
				}
				else//没有临时图片
				{
					// If Inside was showing, the view moves back to Outside. When both renderers
					// hold the same sprite, the colours swap at once instead of fading.
					if (!firstOpen)
					{
						firstOpen = true;

						if (Outside.sprite == Inside.sprite)
						{
							Outside.color = operate;
							Inside.color = transparent;
						}
						else
						{
							Outside.DOFade(alpha, changingTime);
							Inside.DOFade(0, changingTime);
						}
					}
				}

				return;
			}
		}
		else
		{
			// Null or empty input stops the running fades and clears the old queue so
			// preChangeImage has nothing left. Outside then falls back to defaultSprite.
			Outside.DOKill();
			Inside.DOKill();
			willFresh = useQueue = false;

			ImageList.Clear();
			if (!firstOpen)
			{
				Outside.sprite = defaultSprite;
				firstOpen = true;
				Outside.DOFade(alpha, changingTime);
				Inside.DOFade(0, changingTime);
			}
			else
			{
				// Outside's current picture moves to TempSide and fades out while defaultSprite
				// fades in. Nothing changes if Outside already shows the default.
				if (Outside.sprite != defaultSprite)
				{
					TempSide.sprite = Outside.sprite;
					TempSide.size = Outside.size;
					TempSide.color = operate;
					Outside.color = transparent;
					Outside.sprite = defaultSprite;
					TempSide.DOFade(0, changingTime);
					Outside.DOFade(alpha, changingTime);
					Inside.color = transparent;
				}
			}
		}
	}

	/// <summary>
	/// Acts only while cycling is allowed and the side really changes, so repeated calls with the
	/// same value do nothing.
	/// </summary>
	public async void ChangeImage(bool first_open)
	{
		if (willFresh && firstOpen != first_open)
		{
			firstOpen = first_open;
			// A random 0–99 ms wait staggers icons that get the call together. Being async void,
			// the method returns before the fades start, and Outside is checked for null after the
			// wait.
			await Task.Delay(UnityEngine.Random.Range(0, 100));

			if (Outside != null)
			{
				Outside.DOFade(firstOpen ? alpha : 0, changingTime);
			}
			
			Inside.DOFade(firstOpen ? 0 : alpha, changingTime).OnComplete(() => {
				preChangeImage();
			});
		}
	}
	/// <summary>
	/// Last visibility passed to SetWillFresh. Both SetVisible overloads reuse it to recompute
	/// willFresh.
	/// </summary>
	bool onBecameVisible;
	/// <summary>
	/// Cycling turns on only when visible and count is above 1. Running fades then stop, and the
	/// colours snap to the shared side from GameController.
	/// </summary>
	public void SetWillFresh(bool b)
	{
		onBecameVisible = b;
		if (onBecameVisible && count > 1)
		{
			//如果可见且有多条图片
			willFresh = true;
			Outside.DOKill();
			Inside.DOKill();
			firstOpen = GameController.Instance.firstOpen;
			Outside.color = firstOpen ? operate : transparent;
			Inside.color = firstOpen ? transparent : operate;
		}
		else
		{
			//not visible or 图片不够
			willFresh = false;
		}
	}

	/// <summary>
	/// Stores the alpha for later fades, then fades both sides toward the current firstOpen over
	/// 0.33 s. For example, a = 0 fades both out, and a = 1 with firstOpen true shows Outside
	/// fully.
	/// </summary>
	public void SetVisible(float a)//0 or alpha
	{
		alpha = a;
		operate = new Color(1, 1, 1, a);
		if (onBecameVisible&&count>1)
		{
			willFresh = true;
		}
		else
		{
			willFresh = false;
		}
		Outside.DOKill();
		Inside.DOKill();
		Outside.DOFade(firstOpen ? alpha : 0, 0.33f);
		Inside.DOFade(firstOpen ? 0 : alpha, 0.33f);
	}

	/// <summary>
	/// Same willFresh rule as the float overload, but the whole colour is applied at once without a
	/// tween.
	/// </summary>
	public void SetVisible(Color a)//0 or alpha
	{
		alpha = a.a;
		operate = a;
		if (onBecameVisible && count > 1)
		{
			willFresh = true;
		}
		else
		{
			willFresh = false;
		}
		Outside.DOKill();
		Inside.DOKill();
		Outside.color = firstOpen ? a : new Color(1, 1, 1, 0);
		Inside.color = firstOpen ? new Color(1, 1, 1, 0) : a;
	}

	Sprite OutsideKV;
	Sprite InsideKV;
	/// <summary>
	/// transparent hides a renderer. operate is the visible colour, kept in step with alpha by
	/// SetVisible.
	/// </summary>
	Color transparent = new Color(1, 1, 1, 0);
	Color operate = new Color(1, 1, 1, 1);
	private bool hasTempSide;

	/// <summary>
	/// With sprites A, B, C loaded, Outside=A, Inside=B and the queue is [C]. After a flip to
	/// Inside, A goes to the back, C goes onto Outside, and the queue becomes [A].
	/// </summary>
	void preChangeImage()
	{
		if (useQueue)
		{
			if (!firstOpen)//双图的话 firstopen初始值为真 false代表第二张图片
			{
				ImageList.Enqueue(OutsideKV);   //这张图从Outside里弄出来那么先把这张图放到队列的最后
				OutsideKV = ImageList.Dequeue();
				Outside.sprite = OutsideKV;//将第一个队列中的图传到outside 这只是循环里面的一个值


				if (Outside.sprite.rect.size.x > Outside.sprite.rect.size.y)//如果横图
				{
					Outside.size = new Vector2(30, 30 * Outside.sprite.rect.size.y / Outside.sprite.rect.size.x);
				}
				else//如果竖图
				{
					Outside.size = new Vector2(30 * Outside.sprite.rect.size.x / Outside.sprite.rect.size.y, 30);
				}
			}
			else
			{
				ImageList.Enqueue(InsideKV);//如果开始里侧是图片 那么把里面的图拿出来 进对列 等待增加到外侧
				InsideKV = ImageList.Dequeue();
				Inside.sprite = InsideKV;       //重新传入新图片
				if (Inside.sprite.rect.size.x > Inside.sprite.rect.size.y)//如果横图
				{
					Inside.size = new Vector2(30, 30 * Inside.sprite.rect.size.y / Inside.sprite.rect.size.x);
				}
				else//如果竖图
				{
					Inside.size = new Vector2(30 * Inside.sprite.rect.size.x / Inside.sprite.rect.size.y, 30);
				}
			}
		}
	}
}
