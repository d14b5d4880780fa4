// Stand-in for the Unity engine (UnityEngine): the object model. Objects, game objects with their
// components, Unity's null rules for destroyed objects, Instantiate with Unity's copy rules, messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		[NonSerialized] static int nextId;
		[NonSerialized] int instanceId = ++nextId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal bool destroyQueued;
		[NonSerialized] string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public int GetInstanceID() { return instanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return instanceId; }
		/// <summary>
		/// The string is just the object's name; Unity's ToString also adds the type in parentheses
		/// after the name.
		/// </summary>
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Instantiate(original, position, rotation, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, t => { t.position = position; t.rotation = rotation; });
		}
		public static Object Instantiate(Object original) { return Cloner.Clone(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate<Object>(original, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj) || obj.destroyQueued) return;
			if (t <= 0f) { obj.destroyQueued = true; Host.destroyQueue.Add(obj); }
			else Host.timedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
		}
		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			obj.DestroyNow();
		}
		internal virtual void DestroyNow() { destroyed = true; }
		/// <summary>
		/// Any child object or component marks its whole root hierarchy to be kept here; Unity only
		/// applies DontDestroyOnLoad to root game objects and their components, and warns for
		/// others.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}
		public static T FindObjectOfType<T>() where T : Object
		{
			T[] all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}
		/// <summary>
		/// Only components on active game objects are searched, so asking for GameObject or
		/// ScriptableObject gives an empty array here, while Unity also finds those objects.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T && !c.destroyed) found.Add((T)(object)c);
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool keepOnLoad, asset;
		[NonSerialized] bool active = true;
		public int layer;
		/// <summary>
		/// Any string can be set as the tag here; Unity throws when the tag is not defined in its
		/// tag list.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
			components.Add(new Transform { go = this });
		}
		public GameObject(string name, params Type[] types) : this(name)
		{
			foreach (Type t in types) AddComponent(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.active) return false;
				return true;
			}
		}
		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool before = activeInHierarchy;
			active = value;
			Host.HierarchyActivityChanged(this, before);
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			Cloner.FillDefaults(c);
			components.Add(c);
			if (activeInHierarchy && !Host.building && !asset) Host.Activate(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T && !c.destroyed) return (T)(object)c;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (c is T && !c.destroyed) list.Add((T)(object)c);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(transform, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			list.AddRange(t.gameObject.GetComponents<T>());
			foreach (Transform c in t.children.ToArray()) Collect(c, includeInactive, list);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		/// <summary>
		/// The whole name is compared, so a path such as "Parent/Child" matches nothing here, while
		/// Unity walks such a path down the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in all)
				if (go.name == name && go.activeInHierarchy && !go.destroyed) return go;
			return null;
		}
		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in all)
				if (go.tag == tag && go.activeInHierarchy && !go.destroyed) return go;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, method, value, true) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}
		public void BroadcastMessage(string method) { BroadcastMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string method, object value) { BroadcastMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string method, SendMessageOptions options) { BroadcastMessage(method, null, options); }
		public void BroadcastMessage(string method, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in Descendants(this))
				received |= Messages.Send(go, method, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + method + " has no receiver!");
		}
		internal static List<GameObject> Descendants(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			Stack<Transform> stack = new Stack<Transform>();
			stack.Push(root.transform);
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				list.Add(t.gameObject);
				for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
			}
			return list;
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			List<GameObject> tree = Descendants(this);
			foreach (GameObject go in tree)
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) Host.Deactivate(c);
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.components.ToArray()) Host.Destroyed(c);
				go.destroyed = true;
				all.Remove(go);
			}
			Transform t = transform;
			if (t.parent != null) t.parent.children.Remove(t);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken, started, enabledCalled;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.tag == t; }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
		public void SendMessage(string method) { go.SendMessage(method); }
		public void SendMessage(string method, object value) { go.SendMessage(method, value); }
		public void SendMessage(string method, SendMessageOptions options) { go.SendMessage(method, options); }
		public void SendMessage(string method, object value, SendMessageOptions options) { go.SendMessage(method, value, options); }
		public void BroadcastMessage(string method) { go.BroadcastMessage(method); }
		public void BroadcastMessage(string method, object value) { go.BroadcastMessage(method, value); }
		public void BroadcastMessage(string method, SendMessageOptions options) { go.BroadcastMessage(method, options); }
		public void BroadcastMessage(string method, object value, SendMessageOptions options) { go.BroadcastMessage(method, value, options); }

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (this is Transform) { go.DestroyNow(); return; }
			if (go.activeInHierarchy) Host.Deactivate(this);
			Host.Destroyed(this);
			go.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (go != null && go.activeInHierarchy && awoken)
				{
					if (value) Host.Enable(this); else Host.Disable(this);
				}
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && go.activeInHierarchy; } }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Messages.Call(so, "Awake");
			Messages.Call(so, "OnEnable");
			return so;
		}
	}

	/// Calls the game's message methods by name, as Unity does.
	internal static class Messages
	{
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static MethodInfo Find(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (cache.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethod) { m = mi; break; }
			cache[key] = m;
			return m;
		}

		/// Calls the method when the object has it; true when it had.
		internal static bool Call(object target, string name, object arg = null)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object result;
			try
			{
				result = m.Invoke(target, ps.Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				// As Unity does: the script's exception is logged and the frame goes on.
				Debug.LogException(e.InnerException);
				return true;
			}
			catch (ArgumentException)
			{
				Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": wrong parameter type");
				return true;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine(routine);
			return true;
		}

		internal static bool Send(GameObject go, string name, object arg, bool activeOnly)
		{
			if (go.destroyed || (activeOnly && !go.activeInHierarchy)) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) received |= Call(c, name, arg);
			return received;
		}
	}

	/// Instantiate's copy: the whole hierarchy, the fields Unity keeps, references inside the copy
	/// pointing at the copy.
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly stubs = typeof(Object).Assembly;

		internal static Object Clone(Object original, Transform parent, Action<Transform> place = null)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			bool wasBuilding = Host.building;
			Host.building = true;
			GameObject root = CopyTree(srcGo, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			root.name = srcGo.name + "(Clone)";
			Transform rt = root.transform;
			Transform st = srcGo.transform;
			// With a parent and no position given, the copy takes the original's world position
			// and rotation here; Unity's Instantiate(original, parent) keeps the original's local
			// values relative to the new parent instead.
			if (parent != null) rt.SetParent(parent, false);
			rt.position = st.position;
			rt.rotation = st.rotation;
			if (place != null) place(rt);
			Host.building = wasBuilding;
			if (!wasBuilding) Host.AwakeTree(root);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(src.name);
			copy.layer = src.layer;
			copy.tag = src.tag;
			if (!src.activeSelf) copy.SetActive(false);
			map[src] = copy;
			map[src.transform] = copy.transform;
			copy.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.go = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject cg = CopyTree(child.gameObject, map);
				cg.transform.SetParent(copy.transform, false);
				cg.transform.localPosition = child.localPosition;
				cg.transform.localRotation = child.localRotation;
			}
			return copy;
		}

		static bool Kept(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (f.DeclaringType.Assembly == stubs) return true;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		/// Unity's serializer leaves no kept array, list, string or serializable class field null:
		/// a new component has them empty, as the editor would save it.
		internal static void FillDefaults(object o, int depth = 0)
		{
			if (depth > 7) return;
			for (Type t = o.GetType(); t != null && t.Assembly != stubs && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (!Kept(f) || f.GetValue(o) != null) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(o, "");
					else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
					else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false)
						&& !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						object v = Activator.CreateInstance(ft);
						FillDefaults(v, depth + 1);
						f.SetValue(o, v);
					}
				}
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags))
					if (Kept(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Type type = v.GetType();
			if (type.IsArray)
			{
				Array a = (Array)v;
				Array c = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) c.SetValue(CopyValue(a.GetValue(i), map), i);
				return c;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList c = (IList)Activator.CreateInstance(type);
				foreach (object o in (IList)v) c.Add(CopyValue(o, map));
				return c;
			}
			if (type.IsValueType)
			{
				// the game's own structs: their references are mapped like a class's
				if (type.Assembly == stubs || type.Assembly == typeof(object).Assembly) return v;
				CopyFields(v, v, map);
				return v;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type))
			{
				object c = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type)
					: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(v, c, map);
				return c;
			}
			// A kept field of any other type, such as a Dictionary, is shared by reference between
			// original and copy here; Unity copies through its serializer, which does not carry
			// such values, so Unity's clone keeps its own field.
			return v;
		}
	}
}
