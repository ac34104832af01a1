/*
 * Scrolls a ScrollRect's content upward at a fixed speed every frame until the bottom of the
 * content reaches the bottom of the viewport.
 */
using UnityEngine;
using UnityEngine.UI;

namespace libx
{
	public class ScrollContent : MonoBehaviour
	{
		[SerializeField] private ScrollRect scroll;
		[SerializeField] private float speed;

		void LateUpdate()
		{
			var contentSize = scroll.content.rect.size;
			var viewportSize = scroll.viewport.rect.size;

			// If the content is shorter than the viewport, this is zero or less, so content
			// resting at y 0 never moves.
			var height = contentSize.y - viewportSize.y;

			var pos = scroll.content.anchoredPosition;
			if (pos.y >= height)
			{
				return;
			}

			pos.y += speed * Time.deltaTime;
			scroll.content.anchoredPosition = pos;
		}
	}
}
