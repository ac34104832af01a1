// Stand-in for TextMesh Pro (TMPro): text components and font assets. They keep their text, font and
// colour (through Graphic) and render nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_FontAsset : UnityEngine.Object
	{
	}

	public abstract class TMP_Text : Graphic
	{
		[SerializeField] protected string m_text = "";
		[SerializeField] protected TMP_FontAsset m_fontAsset;

		public string text { get => m_text; set => m_text = value; }
		public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }

		/// <summary>The alpha of the text's colour.</summary>
		public float alpha
		{
			get => color.a;
			set { var c = color; c.a = value; color = c; }
		}
	}

	/// <summary>TMP text on a UI canvas.</summary>
	public class TextMeshProUGUI : TMP_Text
	{
	}

	/// <summary>TMP text in world space.</summary>
	public class TextMeshPro : TMP_Text
	{
	}
}
