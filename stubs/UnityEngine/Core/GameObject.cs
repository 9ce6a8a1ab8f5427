// Stand-in for UnityEngine (engine stub): GameObject, its components, activation and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mIsPrefab;
		internal bool mDontDestroyOnLoad;
		internal Scene mScene;
		Transform mTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			mScene = Engine.SceneForNewObjects();
			mTransform = new Transform();
			AttachComponent(mTransform, false);
			Engine.Register(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		// A template that lives outside every scene: what Resources.Load hands out for a prefab.
		internal static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.mIsPrefab = true;
			return go;
		}

		public Transform transform
		{
			get { return mTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Scene scene
		{
			get { return mScene; }
		}

		public bool activeSelf
		{
			get { return mActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (mDestroyed || !mActiveSelf)
				{
					return false;
				}
				Transform parent = mTransform.parent;
				if (parent == null)
				{
					return !mIsPrefab;
				}
				return parent.gameObject.activeInHierarchy;
			}
		}

		public bool isStatic { get; set; }

		public void SetActive(bool value)
		{
			if (mActiveSelf == value)
			{
				return;
			}
			mActiveSelf = value;
			ActivateTree();
		}

		/// <summary>
		/// This stub only compares the strings, so an undefined tag simply gives false; Unity
		/// reports an error for a tag that is not defined.
		/// </summary>
		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>
		/// Unity refuses a second Transform, but this stub checks only that the type is a concrete
		/// Component, so AddComponent(typeof(Transform)) attaches another Transform here.
		/// </summary>
		public Component AddComponent(Type type)
		{
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent: cannot add " + type.Name);
				return null;
			}
			foreach (object attribute in type.GetCustomAttributes(true))
			{
				if (attribute.GetType().Name.StartsWith("RequireComponent"))
				{
					foreach (FieldInfo field in attribute.GetType().GetFields())
					{
						Type required = field.GetValue(attribute) as Type;
						if (required != null && GetComponent(required) == null)
						{
							AddComponent(required);
						}
					}
				}
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			AttachComponent(component, true);
			if (component is BoxCollider)
			{
				((BoxCollider)component).FitToRenderer();
			}
			return component;
		}

		internal void AttachComponent(Component component, bool activate)
		{
			component.mGameObject = this;
			mComponents.Add(component);
			Engine.Register(component);
			if (activate)
			{
				RefreshComponent(component);
			}
		}

		internal void DetachComponent(Component component)
		{
			mComponents.Remove(component);
		}

		// Brings a component's messages in line with its object's state: Awake once, then OnEnable/OnDisable.
		internal void RefreshComponent(Component component)
		{
			if (component.mDestroyed || Engine.IsBuilding(mScene))
			{
				// As in the engine, a scene's objects wake only once the whole scene is built.
				return;
			}
			bool active = activeInHierarchy;
			if (active && !component.mAwoken)
			{
				component.mAwoken = true;
				Engine.CallMessage(component, "Awake");
			}
			Behaviour behaviour = component as Behaviour;
			if (behaviour == null || !component.mAwoken)
			{
				return;
			}
			bool wantEnabled = active && behaviour.enabled;
			if (wantEnabled && !component.mEnableCalled)
			{
				component.mEnableCalled = true;
				Engine.CallMessage(component, "OnEnable");
			}
			else if (!wantEnabled && component.mEnableCalled)
			{
				component.mEnableCalled = false;
				Engine.CallMessage(component, "OnDisable");
			}
			if (!active)
			{
				Engine.StopCoroutines(component);
			}
		}

		internal void ActivateTree()
		{
			foreach (Component component in mComponents.ToArray())
			{
				RefreshComponent(component);
			}
			foreach (Transform child in mTransform.mChildren.ToArray())
			{
				child.gameObject.ActivateTree();
			}
		}

		public T GetComponent<T>()
		{
			foreach (Component c in mComponents)
			{
				if (c is T && !c.mDestroyed)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
			{
				if (type.IsInstanceOfType(c) && !c.mDestroyed)
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in mComponents)
			{
				for (Type t = c.GetType(); t != null; t = t.BaseType)
				{
					if (t.Name == type && !c.mDestroyed)
					{
						return c;
					}
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			return mComponents.Where(c => c is T && !c.mDestroyed).Cast<T>().ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return mComponents.Where(c => type.IsInstanceOfType(c) && !c.mDestroyed).ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponents<T>());
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentsInChildren(type, false).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			CollectInChildren(type, includeInactive, result);
			return result.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> result)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			result.AddRange(GetComponents(type));
			foreach (Transform child in mTransform.mChildren)
			{
				child.gameObject.CollectInChildren(type, includeInactive, result);
			}
		}

		/// <summary>
		/// This loop ignores whether objects are active; Unity's GetComponentInParent without
		/// includeInactive searches only active GameObjects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = mTransform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			return default(T);
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			for (Transform t = mTransform; t != null; t = t.parent)
			{
				if (includeInactive || t.gameObject.activeInHierarchy)
				{
					result.AddRange(t.gameObject.GetComponents<T>());
				}
			}
			return result.ToArray();
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in Engine.LiveObjects())
				{
					if (go.transform.parent == null && go.name == rootName)
					{
						Transform found = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
						if (found != null && found.gameObject.activeInHierarchy)
						{
							return found.gameObject;
						}
					}
				}
				return null;
			}
			return Engine.LiveObjects().FirstOrDefault(go => go.name == name);
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Engine.LiveObjects().FirstOrDefault(go => go.tag == tag);
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in mComponents.ToArray())
			{
				if (c is MonoBehaviour && !c.mDestroyed)
				{
					received |= Engine.CallMessage(c, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		/// <summary>
		/// The options argument is ignored in this stub: every object is sent with
		/// DontRequireReceiver, so no error is logged when nothing receives the message, unlike
		/// Unity with RequireReceiver.
		/// </summary>
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (Transform t = mTransform; t != null; t = t.parent)
			{
				t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>
		/// Each SendMessage here uses DontRequireReceiver, and options is only passed down to
		/// children, so no error is logged when nothing in the tree receives the message, unlike
		/// Unity with RequireReceiver.
		/// </summary>
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in mTransform.mChildren.ToArray())
			{
				child.gameObject.BroadcastMessage(methodName, parameter, options);
			}
		}

		internal override void DestroyNow()
		{
			if (mDestroyed)
			{
				return;
			}
			foreach (Transform child in mTransform.mChildren.ToArray())
			{
				child.gameObject.DestroyNow();
			}
			foreach (Component c in mComponents.ToArray())
			{
				c.DestroyComponent();
			}
			mTransform.SetParentSilently(null);
			mDestroyed = true;
			Engine.Unregister(this);
		}

		// Instantiate: copies a tree of objects; the map pairs every original with its copy.
		internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.mActiveSelf = source.mActiveSelf;
			copy.tag = source.tag;
			copy.layer = source.layer;
			Transform from = source.transform;
			Transform to = copy.transform;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			map[source] = copy;
			map[from] = to;
			foreach (Component c in source.mComponents)
			{
				if (c is Transform || c.mDestroyed)
				{
					continue;
				}
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.AttachComponent(cc, false);
				map[c] = cc;
			}
			foreach (Transform child in from.mChildren)
			{
				GameObject childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.SetParentSilently(to);
			}
			return copy;
		}

		internal static void CopyFields(Dictionary<Object, Object> map)
		{
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (!(pair.Key is Component) || pair.Key is Transform)
				{
					continue;
				}
				for (Type t = pair.Key.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				{
					bool engineType = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (engineType || IsSerialized(f))
						{
							f.SetValue(pair.Value, CloneValue(f.GetValue(pair.Key), map));
						}
					}
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
			{
				return false;
			}
			return f.IsPublic || f.GetCustomAttributes(true).Any(a => a.GetType().Name.StartsWith("SerializeField"));
		}

		static object CloneValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null)
			{
				return null;
			}
			Object obj = value as Object;
			if (!ReferenceEquals(obj, null))
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string)
			{
				return value;
			}
			if (type.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					copy.SetValue(CloneValue(source.GetValue(i), map), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					copy.Add(CloneValue(item, map));
				}
				return copy;
			}
			if (type.IsClass && type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type))
			{
				// As Unity's serializer, a class without a parameterless constructor is made without one.
				object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true)
					: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						f.SetValue(copy, IsSerialized(f) ? CloneValue(f.GetValue(value), map) : f.GetValue(value));
					}
				}
				return copy;
			}
			// Other reference types, such as a public Dictionary field, come back as the same
			// instance, so the original and its copy share it; Unity does not serialize such
			// fields, so its copy keeps its own initial value.
			return value;
		}
	}
}
