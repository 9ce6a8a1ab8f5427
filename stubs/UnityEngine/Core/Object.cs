// Stand-in for UnityEngine (engine stub): Object, the base of everything the engine owns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public partial class Object
	{
		static int sNextInstanceID = 1;

		int mInstanceID;
		string mName;
		internal bool mDestroyed;

		public HideFlags hideFlags { get; set; }

		public Object()
		{
			mInstanceID = sNextInstanceID++;
		}

		public virtual string name
		{
			get { return mName; }
			set { mName = value; }
		}

		public int GetInstanceID()
		{
			return mInstanceID;
		}

		public override string ToString()
		{
			return (name ?? "") + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (ReferenceEquals(o, null) && other != null)
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return mInstanceID;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.mDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		// Destruction happens at the end of the frame (or after t seconds), as in the engine.
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0.0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
			{
				return;
			}
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			obj.DestroyNow();
		}

		/// <summary>
		/// The allowDestroyingAssets argument is ignored in this stub, so prefabs and other assets
		/// are destroyed either way; Unity refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			DestroyImmediate(obj);
		}

		internal virtual void DestroyNow()
		{
			mDestroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				// This stub marks the root of the hierarchy that holds the target; Unity applies
				// DontDestroyOnLoad only to root GameObjects and warns when the target is not one.
				go.transform.root.gameObject.mDontDestroyOnLoad = true;
			}
		}

		// Copies an object that is not a GameObject (materials, meshes, scriptable objects).
		protected internal virtual Object CloneObject()
		{
			Object copy = (Object)MemberwiseClone();
			copy.mInstanceID = sNextInstanceID++;
			copy.mDestroyed = false;
			return copy;
		}

		public static Object Instantiate(Object original)
		{
			return InstantiateInternal(original, null, false, Vector3.zero, Quaternion.identity, false);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return InstantiateInternal(original, null, true, position, rotation, false);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return InstantiateInternal(original, parent, true, position, rotation, false);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return InstantiateInternal(original, parent, false, Vector3.zero, Quaternion.identity, false);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return InstantiateInternal(original, parent, false, Vector3.zero, Quaternion.identity, instantiateInWorldSpace);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent);
		}

		static Object InstantiateInternal(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation, bool worldSpace)
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceObject = original as GameObject;
			if (sourceObject == null && original is Component)
			{
				sourceObject = ((Component)original).gameObject;
			}
			if (sourceObject == null)
			{
				Object copy = original.CloneObject();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = GameObject.CloneTree(sourceObject, map);
			clone.name = sourceObject.name + "(Clone)";
			Transform t = clone.transform;
			if (parent != null)
			{
				t.SetParentSilently(parent);
				if (worldSpace)
				{
					t.position = sourceObject.transform.localPosition;
					t.rotation = sourceObject.transform.localRotation;
				}
			}
			if (placed)
			{
				t.position = position;
				t.rotation = rotation;
			}
			GameObject.CopyFields(map);
			clone.ActivateTree();
			return original is GameObject ? (Object)clone : map[original];
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			return Engine.FindObjects(type).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.FindObjects(typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return Engine.FindObjects(type).ToArray();
		}
	}
}
