using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toast from Tips.prefab. DestroyDelayTime fades it out after showTime (its button may close it at once);
/// callback runs when it is gone.
/// </summary>
public class TipsController : MonoBehaviour
{
	public Canvas canvas;

	public Text text;

	public float showTime = 3f;

	public System.Action callback;

	private void Awake()
	{
		Object.DontDestroyOnLoad(base.gameObject);
	}

	private void Start()
	{
		GetComponent<DestroyDelayTime>().Close(showTime);
	}

	public void SetSort(int order)
	{
		canvas.sortingOrder = order;
	}

	public void SetText(string str)
	{
		text.text = str;
	}

	private void OnDestroy()
	{
		if (callback != null)
		{
			callback();
		}
	}
}
