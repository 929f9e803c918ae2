// Stand-in for the Unity engine: objects, components and the scene they live in.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		/// <summary>
		/// As in Unity, a destroyed object compares equal to null.
		/// </summary>
		public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => base.Equals(other);
		public override int GetHashCode() => base.GetHashCode();
		static bool Alive(Object o) => !(o is null) && !o.destroyed;

		public static void Destroy(Object obj)
		{
			// Destruction takes effect at once here; Unity destroys the object at the end of the
			// frame.
			obj.destroyed = true;
			if (obj is Component component)
				component.gameObject.components.Remove(component);
			if (obj is GameObject gameObject)
			{
				// Only the object's own components are marked destroyed; its children stay in the
				// scene, unlike Unity, which destroys the children too.
				Engine.objects.Remove(gameObject);
				foreach (Component part in gameObject.components)
					part.destroyed = true;
			}
		}

		/// <summary>
		/// Copies the object with its children and components; references inside the copy point at the copy.
		/// </summary>
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			var copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = Copy(original, null, copies);
			foreach (Component component in copies.Values.OfType<Component>())
				for (System.Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
					foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
						| System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
						if (field.GetValue(component) is object value && copies.TryGetValue(value, out object target))
							field.SetValue(component, target);
			// The copy is always activated here. Unity keeps the original's active state, which
			// would leave copies of an inactive prefab inactive.
			copy.SetActive(true);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> copies)
		{
			var copy = new GameObject(original.name + (parent == null ? "(Clone)" : "")) { tag = original.tag, active = original.active };
			copy.transform.position = original.transform.position;
			copy.transform.rotation = original.transform.rotation;
			copy.transform.parent = parent;
			copies[original] = copy;
			copies[original.transform] = copy.transform;
			foreach (Component component in original.components.Where(c => !(c is Transform)))
			{
				var clone = (Component)component.MemberwiseClone();
				copy.components.Add(clone);
				copies[component] = clone;
			}
			foreach (Transform child in original.transform.children)
				Copy(child.gameObject, copy.transform, copies);
			return copy;
		}

		public static T[] FindObjectsOfType<T>() where T : Object =>
			Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public bool activeSelf => active;
		internal bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			active = value;
			if (!value)
				Physics.ForgetInactive();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add(component);
			if (activeInHierarchy)
				Engine.Send(component, "Awake");
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => ActiveTree().SelectMany(o => o.components).OfType<T>().ToArray();

		IEnumerable<GameObject> ActiveTree() => activeInHierarchy
			? transform.children.SelectMany(c => c.gameObject.ActiveTree()).Prepend(this)
			: Enumerable.Empty<GameObject>();

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
				if (t.gameObject.GetComponent<T>() is T found)
					return found;
			return default;
		}

		public static GameObject FindGameObjectWithTag(string tag) =>
			Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		/// <summary>
		/// Runs the routine to its first yield at once; the engine's loop resumes it after that.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
	}

	/// <summary>
	/// Positions are world positions, each set on its own: a child does not follow its parent.
	/// </summary>
	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform = value;
				value?.children.Add(this);
			}
		}
	}
}
