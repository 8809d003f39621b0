// Stand-in for Unity's UI (UnityEngine.UI) and event system (UnityEngine.EventSystems).
// UI has no screen rectangles here: a touch is never over UI, and buttons are pressed through the Player's click.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text;
	}

	public class RawImage : Behaviour {
		public Texture texture;
		public Rect uvRect = new Rect(0, 0, 1, 1);
	}

	public class InputField : Behaviour {
		public string text = "";
	}

	public class Button : Behaviour {
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent {
			readonly List<Action> calls = new List<Action>();
			public void AddListener(Action call) => calls.Add(call);
			public void Invoke() => calls.ToList().ForEach(call => call());
		}
	}
}

namespace UnityEngine.EventSystems {
	public class EventSystem : Behaviour {
		public static EventSystem current => FindObjectOfType<EventSystem>();
		public GameObject currentSelectedGameObject;
		public bool IsPointerOverGameObject(int pointerId) => false;
	}
}
