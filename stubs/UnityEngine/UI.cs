// Stand-in for the Unity engine: UnityEngine.UI (Text, Image, Slider keep their values and draw
// nothing), UnityEngine.Events and UnityEngine.EventSystems as the game uses them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>
	/// Imitates UnityEngine.Events, EventSystems and UI with only the members the game uses, and
	/// listeners are called in the order they were added.
	/// </summary>
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction a) { listeners.Add(a); }
		public void RemoveListener(UnityAction a) { listeners.Remove(a); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> a) { listeners.Add(a); }
		public void RemoveListener(UnityAction<T0> a) { listeners.Remove(a); }
		public void Invoke(T0 v) { foreach (UnityAction<T0> a in listeners.ToArray()) a(v); }
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData { }
	public interface IEventSystemHandler { }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

	/// The UI's current selection.
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;
		void OnEnable() { current = this; }
		GameObject selected;
		public GameObject currentSelectedGameObject { get { return selected; } }
		public void SetSelectedGameObject(GameObject go) { selected = go; }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public Material material;
	}

	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
		/// <summary>
		/// Does nothing in this stub, whereas Unity resizes the image to its sprite's native size.
		/// </summary>
		public void SetNativeSize() { }
	}

	public class Slider : Behaviour
	{
		public float minValue = 0f, maxValue = 1f;
		public bool wholeNumbers;
		public Events.UnityEvent<float> onValueChanged = new Events.UnityEvent<float>();
		[SerializeField] float m_Value;
		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue);
				if (v == m_Value) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
