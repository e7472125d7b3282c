// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }

	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object o) { return o is Object other ? this == other : o == null && !this; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Copies a whole hierarchy: serialized fields are copied, references inside it point at the copies.</summary>
		public static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			}
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = source.transform.position;
			copy.transform.localRotation = source.transform.rotation;
			Engine.Awaken(copy);
			return original is GameObject ? copy : map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.activeSelfField = source.activeSelfField;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (!(c is Transform))
					map[c] = copy.AddComponentInternal(c.GetType());
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly || t.Assembly.GetName().Name == "NGUI"; }

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = IsEngineType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField));
					if (!serialized || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					object value;
					if (TryCloneValue(f.GetValue(from), map, out value))
						f.SetValue(to, value);
				}
			}
		}

		static bool TryCloneValue(object v, Dictionary<Object, Object> map, out object result)
		{
			result = v;
			if (v == null || v is string || v.GetType().IsValueType)
				return true;
			if (v is Object o)
			{
				Object mapped;
				if (map.TryGetValue(o, out mapped))
					result = mapped;
				return true;
			}
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					TryCloneValue(a.GetValue(i), map, out e);
					copy.SetValue(e, i);
				}
				result = copy;
				return true;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in list)
				{
					object e;
					if (TryCloneValue(item, map, out e))
						copy.Add(e);
				}
				result = copy;
				return true;
			}
			Type type = v.GetType();
			if (!IsEngineType(type) && !type.IsSerializable)
				return false;
			result = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(v, result, type, map);
			return true;
		}

		public static void Destroy(Object o)
		{
			if (o)
				Engine.pendingDestroy.Add(o);
		}
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		internal bool activeSelfField = true;
		internal bool isAsset;
		internal readonly List<Component> components = new List<Component>();
		public readonly Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)AddComponentInternal(typeof(Transform));
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return activeSelfField; } }
		public bool activeInHierarchy { get { return activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			activeSelfField = value;
			if (value)
				Engine.Awaken(this);
		}

		internal Component AddComponentInternal(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = AddComponentInternal(type);
			if (!isAsset && !Engine.loading && activeInHierarchy)
				Engine.AwakeComponent(c);
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }

		public T[] GetComponentsInChildren<T>()
		{
			var found = new List<T>();
			foreach (GameObject go in transform.Descendants(true))
			{
				if (go.activeInHierarchy)
					found.AddRange(go.components.OfType<T>());
			}
			return found.ToArray();
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

		public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (GameObject go in transform.Descendants(true))
			{
				if (go.activeInHierarchy)
					received |= Engine.Send(go, method, value);
			}
			// Unity reports a missing receiver for RequireReceiver as an error; this stub only
			// writes an ordinary Debug.Log line and goes on.
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.Log("BroadcastMessage " + method + " has no receiver on " + name);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				string[] parts = name.TrimStart('/').Split('/');
				foreach (GameObject root in Engine.objects.Where(o => o.transform.parent == null && o.name == parts[0]).ToList())
				{
					Transform t = root.transform;
					for (int i = 1; i < parts.Length && t != null; i++)
						t = t.FindChild(parts[i]);
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
				return null;
			}
			return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Rigidbody2D rigidbody2D { get { return gameObject.rigidbody2D; } }


		/// <summary>The state the stand-in player's show command prints.</summary>
		public virtual string Describe() { return GetType().Name; }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		public override string Describe() { return GetType().Name + (enabled ? "" : " (disabled)"); }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}

	public class Transform : Component, IEnumerable
	{
		Vector3 localPositionField;
		Quaternion localRotationField = Quaternion.identity;
		Vector3 localScaleField = Vector3.one;
		Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; } }
		public Quaternion localRotation { get { return localRotationField; } set { localRotationField = value; } }
		public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }
		public Vector3 localEulerAngles { get { return localRotationField.eulerAngles; } set { localRotationField = Quaternion.Euler(value); } }

		public Transform parent { get { return parentField; } set { SetParent(value, true); } }

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (parentField != null)
				parentField.children.Remove(this);
			parentField = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = newParent != null ? newParent.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public Vector3 position
		{
			get { return parentField != null ? parentField.TransformPoint(localPositionField) : localPositionField; }
			set { localPositionField = parentField != null ? parentField.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return parentField != null ? parentField.rotation * localRotationField : localRotationField; }
			set { localRotationField = parentField != null ? Quaternion.Inverse(parentField.rotation) * value : value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale { get { return parentField != null ? Vector3.Scale(parentField.lossyScale, localScaleField) : localScaleField; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = localPositionField + localRotationField * Vector3.Scale(localScaleField, p);
			return parentField != null ? parentField.TransformPoint(q) : q;
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentField != null)
				p = parentField.InverseTransformPoint(p);
			p = Quaternion.Inverse(localRotationField) * (p - localPositionField);
			return new Vector3(Div(p.x, localScaleField.x), Div(p.y, localScaleField.y), Div(p.z, localScaleField.z));
		}

		public void Translate(Vector3 v, Space relativeTo = Space.Self)
		{
			position = position + (relativeTo == Space.World ? v : rotation * v);
		}

		/// <summary>A direct child by name, or null.</summary>
		public Transform FindChild(string childName) { return children.FirstOrDefault(c => c.name == childName); }

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		internal IEnumerable<GameObject> Descendants(bool self)
		{
			if (self)
				yield return gameObject;
			foreach (Transform c in children.ToList())
			{
				foreach (GameObject go in c.Descendants(true))
					yield return go;
			}
		}

		public override string Describe() { return ""; }
	}
}
