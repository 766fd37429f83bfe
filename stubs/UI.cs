// Stand-in for Unity's UI and event system: the images, the slider and the pointer events that
// the scripts use; nothing is drawn.
namespace UnityEngine.UI {
	public class Image : Behaviour {
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
		public override string ToString() => $"sprite {sprite} alpha {color.a:F2}";
	}

	public class RawImage : Behaviour {
		public Color color = new Color(1, 1, 1, 1);
		public override string ToString() => $"alpha {color.a:F2}";
	}

	public class Slider : Behaviour {
		float v;
		public float maxValue = 1;
		public float value {
			get { return Mathf.Clamp(v, 0, maxValue); }
			set { v = Mathf.Clamp(value, 0, maxValue); }
		}
		public override string ToString() => $"value {value:F0} of {maxValue:F0}";
	}
}

namespace UnityEngine.EventSystems {
	public class PointerEventData {
		public Vector2 position, delta;
	}

	public interface IPointerDownHandler {
		void OnPointerDown(PointerEventData data);
	}

	public interface IPointerUpHandler {
		void OnPointerUp(PointerEventData data);
	}

	public interface IDragHandler {
		void OnDrag(PointerEventData data);
	}
}
