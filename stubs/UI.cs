// Stand-ins for Unity's UI and TextMeshPro components: not Unity. They hold what the scripts set;
// a button holds the calls the scene binds, as Unity's inspector does.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.UI
{
	public class Button : Component
	{
		public bool interactable = true;
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent
		{
			internal List<(Object target, string method, object[] args)> calls = new List<(Object, string, object[])>();

			/// <summary>Binds a call as the inspector does: a target, a public method and its arguments.</summary>
			public void AddPersistent(Object target, string method, params object[] args) { calls.Add((target, method, args)); }

			public void Invoke()
			{
				foreach (var call in calls.ToList())
					Engine.Call(call.target, call.method, call.args);
			}
		}

		internal override void Remap(Dictionary<Object, Object> map)
		{
			var copy = new ButtonClickedEvent();
			foreach (var call in onClick.calls)
				copy.calls.Add((map.GetValueOrDefault(call.target, call.target), call.method, call.args));
			onClick = copy;
		}
	}

	public class Image : Component
	{
		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount = 1f;
	}
}

namespace TMPro
{
	public class TextMeshProUGUI : Component
	{
		public string text = "";
		public Color color = Color.white;
	}
}
