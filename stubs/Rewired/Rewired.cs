// Stand-in for Rewired, the input system: actions by name, players 0 to 3, a keyboard, a mouse and
// joysticks whose elements the host sets, each player's controller maps binding elements to actions,
// polling, and the player's buttons and axes worked out through those maps.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public enum ControllerType { Keyboard, Mouse, Joystick, Custom }
	public enum Pole { Positive, Negative }
	public enum ControllerElementType { Axis, Button }

	public class InputAction
	{
		public int id;
		public string name;
	}

	/// The game's input settings: its actions and the default maps, one row an element.
	public static class InputSettings
	{
		public static readonly string[] actions = { "Horizontal", "Vertical", "Accept", "Cancel", "Pause", "Jump", "Shoot", "Dash", "Granade", "Box", "Weapon1", "Weapon2" };

		public static readonly string[] joystickElements = { "Left Stick X", "Left Stick Y", "Right Stick X", "Right Stick Y", "Left Trigger", "Right Trigger",
			"A", "B", "X", "Y", "Left Shoulder", "Right Shoulder", "Back", "Start", "Left Stick Button", "Right Stick Button",
			"D-Pad Up", "D-Pad Right", "D-Pad Down", "D-Pad Left" };
		/// Joystick elements below this id are axes; the rest are buttons.
		public const int joystickAxes = 6;

		/// Controller type, action, element id, pole, and whether the element is a whole axis.
		public static readonly object[][] defaults =
		{
			new object[] { ControllerType.Keyboard, "Horizontal", (int)KeyCode.RightArrow, Pole.Positive, false },
			new object[] { ControllerType.Keyboard, "Horizontal", (int)KeyCode.LeftArrow, Pole.Negative, false },
			new object[] { ControllerType.Keyboard, "Vertical", (int)KeyCode.UpArrow, Pole.Positive, false },
			new object[] { ControllerType.Keyboard, "Vertical", (int)KeyCode.DownArrow, Pole.Negative, false },
			new object[] { ControllerType.Keyboard, "Accept", (int)KeyCode.Return, Pole.Positive, false },
			new object[] { ControllerType.Keyboard, "Cancel", (int)KeyCode.Backspace, Pole.Positive, false },
			new object[] { ControllerType.Keyboard, "Pause", (int)KeyCode.Escape, Pole.Positive, false },
			new object[] { ControllerType.Keyboard, "Jump", (int)KeyCode.Space, Pole.Positive, false },
			new object[] { ControllerType.Keyboard, "Shoot", (int)KeyCode.X, Pole.Positive, false },
			new object[] { ControllerType.Keyboard, "Dash", (int)KeyCode.C, Pole.Positive, false },
			new object[] { ControllerType.Keyboard, "Granade", (int)KeyCode.G, Pole.Positive, false },
			new object[] { ControllerType.Keyboard, "Box", (int)KeyCode.B, Pole.Positive, false },
			new object[] { ControllerType.Keyboard, "Weapon1", (int)KeyCode.Alpha1, Pole.Positive, false },
			new object[] { ControllerType.Keyboard, "Weapon2", (int)KeyCode.Alpha2, Pole.Positive, false },
			new object[] { ControllerType.Joystick, "Horizontal", 0, Pole.Positive, true },
			new object[] { ControllerType.Joystick, "Vertical", 1, Pole.Positive, true },
			new object[] { ControllerType.Joystick, "Horizontal", 17, Pole.Positive, false },
			new object[] { ControllerType.Joystick, "Horizontal", 19, Pole.Negative, false },
			new object[] { ControllerType.Joystick, "Vertical", 16, Pole.Positive, false },
			new object[] { ControllerType.Joystick, "Vertical", 18, Pole.Negative, false },
			new object[] { ControllerType.Joystick, "Accept", 6, Pole.Positive, false },
			new object[] { ControllerType.Joystick, "Cancel", 7, Pole.Positive, false },
			new object[] { ControllerType.Joystick, "Pause", 13, Pole.Positive, false },
			new object[] { ControllerType.Joystick, "Jump", 6, Pole.Positive, false },
			new object[] { ControllerType.Joystick, "Shoot", 8, Pole.Positive, false },
			new object[] { ControllerType.Joystick, "Dash", 11, Pole.Positive, false },
			new object[] { ControllerType.Joystick, "Granade", 9, Pole.Positive, false },
			new object[] { ControllerType.Joystick, "Box", 10, Pole.Positive, false },
			new object[] { ControllerType.Joystick, "Weapon1", 4, Pole.Positive, false },
			new object[] { ControllerType.Joystick, "Weapon2", 5, Pole.Positive, false },
		};
	}

	public static class ReInput
	{
		static PlayerHelper playerHelper;
		static MappingHelper mappingHelper;
		static ControllerHelper controllerHelper;
		public static PlayerHelper players { get { Init(); return playerHelper; } }
		public static MappingHelper mapping { get { Init(); return mappingHelper; } }
		public static ControllerHelper controllers { get { Init(); return controllerHelper; } }

		static void Init()
		{
			if (playerHelper != null) return;
			mappingHelper = new MappingHelper();
			controllerHelper = new ControllerHelper();
			playerHelper = new PlayerHelper();
			playerHelper.players[0].controllers.AddController(controllerHelper.Keyboard, false);
			playerHelper.players[0].controllers.AddController(controllerHelper.Mouse, false);
		}

		/// A new input system: players with no joysticks, the keyboard and mouse on player 0.
		public static void Reset() { playerHelper = null; Init(); }

		public class PlayerHelper
		{
			internal readonly List<Player> players = new List<Player>();
			internal PlayerHelper() { for (int i = 0; i < 4; i++) players.Add(new Player(i)); }
			public int playerCount { get { return players.Count; } }
			public Player GetPlayer(int id) { return id >= 0 && id < players.Count ? players[id] : null; }
			public IList<Player> GetPlayers() { return players.AsReadOnly(); }
			public IList<Player> AllPlayers { get { return players.AsReadOnly(); } }
		}

		public class MappingHelper
		{
			internal readonly List<InputAction> actions = new List<InputAction>();
			internal MappingHelper()
			{
				for (int i = 0; i < InputSettings.actions.Length; i++) actions.Add(new InputAction { id = i, name = InputSettings.actions[i] });
			}
			public InputAction GetAction(string name) { return actions.Find(a => a.name == name); }
			public InputAction GetAction(int id) { return actions.Find(a => a.id == id); }
			public IList<InputAction> Actions { get { return actions.AsReadOnly(); } }
		}

		public class ControllerHelper
		{
			readonly List<Controller> all = new List<Controller>();
			public readonly Keyboard Keyboard;
			public readonly Mouse Mouse;
			internal ControllerHelper()
			{
				Keyboard = new Keyboard();
				Mouse = new Mouse();
				all.Add(Keyboard);
				all.Add(Mouse);
			}
			public IList<Controller> Controllers { get { return all.AsReadOnly(); } }
			public IList<Joystick> Joysticks { get { return all.FindAll(c => c is Joystick).ConvertAll(c => (Joystick)c).AsReadOnly(); } }
			public int joystickCount { get { return Joysticks.Count; } }

			/// Plugs in a joystick, given to the first player without one when assign is set.
			public Joystick AddJoystick(bool assign = true)
			{
				Joystick j = new Joystick(Joysticks.Count);
				all.Add(j);
				if (assign)
					foreach (Player p in players.players)
						if (p.controllers.joystickCount == 0) { p.controllers.AddController(j, true); break; }
				return j;
			}
		}
	}

	/// A device: its elements' values, set by the host, and when each went down.
	public abstract class Controller
	{
		public readonly int id;
		public readonly ControllerType type;
		public string name;
		readonly Dictionary<int, float> values = new Dictionary<int, float>();
		readonly Dictionary<int, int> downFrame = new Dictionary<int, int>();

		protected Controller(int id, ControllerType type, string name) { this.id = id; this.type = type; this.name = name; }

		public abstract int elementCount { get; }
		public abstract string ElementName(int elementId);
		public abstract bool IsAxis(int elementId);

		/// The host presses or releases a button.
		public void SetButton(int elementId, bool pressed) { SetAxis(elementId, pressed ? 1f : 0f); }
		/// The host moves an axis (-1 to 1).
		public void SetAxis(int elementId, float value)
		{
			bool was = GetButton(elementId);
			values[elementId] = value;
			if (!was && GetButton(elementId)) downFrame[elementId] = Host.Frame + 1;
		}
		public float GetAxis(int elementId) { float v; return values.TryGetValue(elementId, out v) ? v : 0f; }
		public bool GetButton(int elementId) { return Math.Abs(GetAxis(elementId)) >= 0.5f; }
		/// Pressed in this frame and not in the one before.
		public bool GetButtonDown(int elementId) { int f; return GetButton(elementId) && downFrame.TryGetValue(elementId, out f) && f == Host.Frame; }
		public bool GetAnyButtonDown()
		{
			for (int i = 0; i < elementCount; i++)
				if (!IsAxis(i) && GetButtonDown(i)) return true;
			return false;
		}
		public override string ToString() { return type + " " + id; }
	}

	public class Keyboard : Controller
	{
		internal Keyboard() : base(0, ControllerType.Keyboard, "Keyboard") { }
		public override int elementCount { get { return Enum.GetValues(typeof(KeyCode)).Length; } }
		public override string ElementName(int elementId) { return ((KeyCode)elementId).ToString(); }
		public override bool IsAxis(int elementId) { return false; }
		public void SetKey(KeyCode key, bool pressed) { SetButton((int)key, pressed); }
	}

	public class Mouse : Controller
	{
		internal Mouse() : base(0, ControllerType.Mouse, "Mouse") { }
		public override int elementCount { get { return 5; } }
		public override string ElementName(int elementId) { return elementId < 2 ? (elementId == 0 ? "Mouse Horizontal" : "Mouse Vertical") : "Mouse Button " + (elementId - 2); }
		public override bool IsAxis(int elementId) { return elementId < 2; }
	}

	public class Joystick : Controller
	{
		internal Joystick(int id) : base(id, ControllerType.Joystick, "Gamepad " + id) { }
		public override int elementCount { get { return InputSettings.joystickElements.Length; } }
		public override string ElementName(int elementId) { return elementId >= 0 && elementId < elementCount ? InputSettings.joystickElements[elementId] : ""; }
		public override bool IsAxis(int elementId) { return elementId < InputSettings.joystickAxes; }
	}

	public class ActionElementMap
	{
		static int nextId;
		public readonly int id = ++nextId;
		public int actionId;
		public int elementIdentifierId;
		public string elementIdentifierName;
		public ControllerElementType elementType;
		public Pole axisContribution;
		public bool invert;
		/// A whole axis feeds the action; otherwise the element gives its pole when pressed.
		public bool fullAxis;
		public bool enabled = true;
		public string actionDescriptiveName { get { InputAction a = ReInput.mapping.GetAction(actionId); return a == null ? "" : a.name; } }

		internal float Value(Controller c)
		{
			if (!enabled) return 0f;
			if (fullAxis) return c.GetAxis(elementIdentifierId) * (invert ? -1f : 1f);
			if (!c.GetButton(elementIdentifierId)) return 0f;
			return axisContribution == Pole.Positive ? 1f : -1f;
		}
	}

	public struct ElementAssignment
	{
		public int elementIdentifierId, actionId, elementMapId;
		public Pole axisContribution;
		public bool invert, fullAxis;
		public static ElementAssignment ButtonAssignment(int elementIdentifierId, int actionId, Pole axisContribution)
		{
			return new ElementAssignment { elementIdentifierId = elementIdentifierId, actionId = actionId, axisContribution = axisContribution, elementMapId = -1 };
		}
		public static ElementAssignment FullAxisAssignment(int elementIdentifierId, int actionId, bool invert)
		{
			return new ElementAssignment { elementIdentifierId = elementIdentifierId, actionId = actionId, invert = invert, fullAxis = true, elementMapId = -1 };
		}
	}

	/// One player's bindings for one controller.
	public class ControllerMap
	{
		public readonly Controller controller;
		public int categoryId, layoutId;
		public bool enabled = true;
		readonly List<ActionElementMap> maps = new List<ActionElementMap>();

		internal ControllerMap(Controller controller)
		{
			this.controller = controller;
			foreach (object[] row in InputSettings.defaults)
				if ((ControllerType)row[0] == controller.type)
				{
					ElementAssignment a = (bool)row[4]
						? ElementAssignment.FullAxisAssignment((int)row[2], ReInput.mapping.GetAction((string)row[1]).id, false)
						: ElementAssignment.ButtonAssignment((int)row[2], ReInput.mapping.GetAction((string)row[1]).id, (Pole)row[3]);
					ReplaceOrCreateElementMap(a);
				}
		}
		public ControllerType controllerType { get { return controller.type; } }
		public int controllerId { get { return controller.id; } }
		public IList<ActionElementMap> AllMaps { get { return maps.AsReadOnly(); } }

		public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId) { return maps.FindAll(m => m.actionId == actionId); }
		public IEnumerable<ActionElementMap> GetElementMapsWithAction(string action) { return WithAction(action, null); }
		public IEnumerable<ActionElementMap> GetButtonMapsWithAction(string action) { return WithAction(action, false); }
		public IEnumerable<ActionElementMap> GetAxisMapsWithAction(string action) { return WithAction(action, true); }
		List<ActionElementMap> WithAction(string action, bool? axis)
		{
			InputAction a = ReInput.mapping.GetAction(action);
			if (a == null) return new List<ActionElementMap>();
			return maps.FindAll(m => m.actionId == a.id && (axis == null || (m.elementType == ControllerElementType.Axis) == axis.Value));
		}
		public bool DeleteElementMap(int elementMapId) { return maps.RemoveAll(m => m.id == elementMapId) > 0; }
		/// Replaces the map with the assignment's id, or the one binding the same element and pole to the
		/// same action; creates one otherwise.
		public bool ReplaceOrCreateElementMap(ElementAssignment a)
		{
			ActionElementMap m = maps.Find(x => x.id == a.elementMapId)
				?? maps.Find(x => x.actionId == a.actionId && x.elementIdentifierId == a.elementIdentifierId && (a.fullAxis || x.axisContribution == a.axisContribution));
			if (m == null) { m = new ActionElementMap(); maps.Add(m); }
			m.actionId = a.actionId;
			m.elementIdentifierId = a.elementIdentifierId;
			m.elementIdentifierName = controller.ElementName(a.elementIdentifierId);
			m.elementType = controller.IsAxis(a.elementIdentifierId) ? ControllerElementType.Axis : ControllerElementType.Button;
			m.axisContribution = a.axisContribution;
			m.invert = a.invert;
			m.fullAxis = a.fullAxis;
			return true;
		}
	}

	public struct ControllerPollingInfo
	{
		public bool success;
		public int controllerId, elementIdentifierId;
		public string elementIdentifierName, controllerName;
		public ControllerType controllerType;
		public ControllerElementType elementType;
		public float axisValue;
		public Pole axisPole;
	}

	public class Player
	{
		public readonly int id;
		public string name;
		public readonly ControllerHelper controllers;

		internal Player(int id)
		{
			this.id = id;
			name = "Player" + id;
			controllers = new ControllerHelper(this);
		}

		/// <summary>
		/// The sum adds every element map of every controller the player holds but never checks
		/// ControllerMap.enabled. A disabled controller map still feeds the action here, while
		/// Rewired takes no input from a disabled map.
		/// </summary>
		float Sum(string action)
		{
			InputAction a = ReInput.mapping.GetAction(action);
			if (a == null) return 0f;
			float v = 0f;
			foreach (Controller c in controllers.Controllers)
				foreach (ActionElementMap m in controllers.maps.MapFor(c).ElementMapsWithAction(a.id))
					v += m.Value(c);
			return Mathf.Clamp(v, -1f, 1f);
		}
		public float GetAxis(string action) { return Sum(action); }
		public float GetAxisRaw(string action) { return Sum(action); }
		public bool GetButton(string action) { return Sum(action) > 0f; }
		/// True in the frame one of the action's positive elements went down.
		public bool GetButtonDown(string action)
		{
			// This method never checks ControllerMap.enabled either, so a button on a disabled map
			// still reports a press in this stub.
			InputAction a = ReInput.mapping.GetAction(action);
			if (a == null) return false;
			foreach (Controller c in controllers.Controllers)
				foreach (ActionElementMap m in controllers.maps.MapFor(c).ElementMapsWithAction(a.id))
					if (m.enabled && c.GetButtonDown(m.elementIdentifierId) && m.Value(c) > 0f) return true;
			return false;
		}

		public class ControllerHelper
		{
			readonly Player player;
			readonly List<Controller> list = new List<Controller>();
			public readonly MapHelper maps;
			public readonly PollingHelper polling;
			internal ControllerHelper(Player player) { this.player = player; maps = new MapHelper(this); polling = new PollingHelper(this); }

			public IList<Controller> Controllers { get { return list.AsReadOnly(); } }
			public IList<Joystick> Joysticks { get { return list.FindAll(c => c is Joystick).ConvertAll(c => (Joystick)c).AsReadOnly(); } }
			public int joystickCount { get { return Joysticks.Count; } }
			public bool hasKeyboard { get { return list.Exists(c => c is Keyboard); } }
			public bool ContainsController(Controller c) { return list.Contains(c); }
			public void AddController(Controller c, bool removeFromOtherPlayers)
			{
				if (removeFromOtherPlayers)
					foreach (Player p in ReInput.players.GetPlayers())
						if (p != player) p.controllers.RemoveController(c);
				if (!list.Contains(c)) list.Add(c);
			}
			public bool RemoveController(Controller c) { return list.Remove(c); }
			/// The player's controller of that type at that index among them.
			public Controller GetController(ControllerType type, int index)
			{
				List<Controller> ofType = list.FindAll(c => c.type == type);
				return index >= 0 && index < ofType.Count ? ofType[index] : null;
			}
		}

		public class MapHelper
		{
			readonly ControllerHelper owner;
			readonly Dictionary<Controller, ControllerMap> maps = new Dictionary<Controller, ControllerMap>();
			internal MapHelper(ControllerHelper owner) { this.owner = owner; }

			internal ControllerMap MapFor(Controller c)
			{
				ControllerMap m;
				if (!maps.TryGetValue(c, out m)) maps[c] = m = new ControllerMap(c);
				return m;
			}
			/// <summary>
			/// This stub ignores categoryId and layoutId and returns the map for the player's first
			/// controller with that type and id, creating one from the defaults if needed; Rewired
			/// looks the map up by its category and layout as well.
			/// </summary>
			public ControllerMap GetMap(ControllerType type, int controllerId, int categoryId, int layoutId)
			{
				foreach (Controller c in owner.Controllers)
					if (c.type == type && c.id == controllerId) return MapFor(c);
				return null;
			}
			/// <summary>
			/// skipDisabledMaps is ignored here, so maps with enabled set to false are still
			/// returned; in Rewired a true value leaves disabled maps out.
			/// </summary>
			public IEnumerable<ActionElementMap> ElementMapsWithAction(ControllerType type, string action, bool skipDisabledMaps)
			{
				List<ActionElementMap> found = new List<ActionElementMap>();
				foreach (Controller c in owner.Controllers)
					if (c.type == type) found.AddRange(MapFor(c).GetElementMapsWithAction(action));
				return found;
			}
			/// <summary>
			/// As in the overload above, skipDisabledMaps is ignored and disabled maps are still
			/// listed, unlike in Rewired.
			/// </summary>
			public IEnumerable<ActionElementMap> ElementMapsWithAction(string action, bool skipDisabledMaps)
			{
				List<ActionElementMap> found = new List<ActionElementMap>();
				foreach (Controller c in owner.Controllers) found.AddRange(MapFor(c).GetElementMapsWithAction(action));
				return found;
			}
		}

		public class PollingHelper
		{
			readonly ControllerHelper owner;
			internal PollingHelper(ControllerHelper owner) { this.owner = owner; }

			public IEnumerable<ControllerPollingInfo> PollControllerForAllButtonsDown(ControllerType type, int index)
			{
				return Poll(type, index, false);
			}
			public IEnumerable<ControllerPollingInfo> PollControllerForAllAxes(ControllerType type, int index)
			{
				return Poll(type, index, true);
			}
			List<ControllerPollingInfo> Poll(ControllerType type, int index, bool axes)
			{
				List<ControllerPollingInfo> found = new List<ControllerPollingInfo>();
				Controller c = owner.GetController(type, index);
				if (c == null) return found;
				for (int e = 0; e < c.elementCount; e++)
				{
					if (c.IsAxis(e) != axes) continue;
					if (axes ? !c.GetButton(e) : !c.GetButtonDown(e)) continue;
					float v = c.GetAxis(e);
					found.Add(new ControllerPollingInfo
					{
						success = true, controllerId = c.id, controllerName = c.name, controllerType = c.type,
						elementIdentifierId = e, elementIdentifierName = c.ElementName(e),
						elementType = axes ? ControllerElementType.Axis : ControllerElementType.Button,
						axisValue = v, axisPole = v >= 0 ? Pole.Positive : Pole.Negative
					});
				}
				return found;
			}
		}
	}
}
