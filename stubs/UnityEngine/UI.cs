// Stand-in for the Unity engine's UnityEngine.UI (plain stand-in: no layout or rendering): widgets that hold values.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		float _fillAmount = 1f;
		public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp(value, 0f, 1f); }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable { }

	public class Slider : Selectable
	{
		float _value;
		RectTransform fill;
		public float minValue { get; set; }
		public float maxValue { get; set; } = 1f;
		public float value { get => _value; set => _value = Mathf.Clamp(value, minValue, maxValue); }
		// A child "Fill" object with an Image, made on first use.
		public RectTransform fillRect
		{
			get
			{
				if (fill == null)
				{
					var g = new GameObject("Fill");
					g.transform.SetParent(transform, false);
					g.AddComponent<Image>();
					fill = (RectTransform)g.transform;
				}
				return fill;
			}
			set => fill = value;
		}
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
	}
}

// Only named in `using` lines: an internal type makes the namespace exist in the compiled assembly.
namespace UnityEngine.Purchasing { internal static class Marker { } }
