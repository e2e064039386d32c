// A small working replacement for TextMesh Pro's UI text: a text with a colour and an alpha.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TextMeshProUGUI : Graphic
	{
		public string text = "";

		public float alpha
		{
			get => color.a;
			set => color = new Color(color.r, color.g, color.b, value);
		}

		public bool IsActive() => gameObject.activeInHierarchy;
	}
}
