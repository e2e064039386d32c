// A plain stand-in for the Unity engine's objects: GameObject, Component, Transform and
// MonoBehaviour, with Instantiate and Destroy. The loop that runs them is Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		internal Object Copy() => (Object)MemberwiseClone();

		/// <summary>
		/// The whole GameObject of a component passed here goes to Engine.Remove, whereas Unity's
		/// Destroy on a component removes only that component.
		/// </summary>
		public static void Destroy(Object obj) => Engine.Remove(obj as GameObject ?? ((Component)obj).gameObject);

		/// <summary>
		/// Does nothing here; in Unity this keeps the object alive when a new scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		/// <summary>Clones the object with its components' field values and its children; references
		/// to the original or its parts point at the clone's.</summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			var map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(original as GameObject ?? (original as Component).gameObject, null, map);
			foreach (Component c in map.Values.OfType<Component>())
			{
				for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mapped))
							f.SetValue(c, mapped);
					}
				}
			}
			Engine.Activated(clone);
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			// The clone keeps the source's name unchanged, where Unity's Instantiate adds
			// "(Clone)" to the top object's name.
			var go = (GameObject)source.Copy();
			map[source] = go;
			go.components = new List<Component>();
			foreach (Component c in source.components)
			{
				var copy = (Component)c.Copy();
				map[c] = copy;
				go.Attach(copy);
			}
			go.transform = (Transform)map[source.transform];
			go.transform.children = new List<Transform>();
			go.transform.SetParent(parent, false);
			Engine.objects.Add(go);
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; internal set; }
		internal List<Component> components = new List<Component>();

		/// <summary>A RectTransform among the types makes a UI object.</summary>
		public GameObject(string name = "GameObject", params Type[] types)
		{
			this.name = name;
			transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			Attach(transform);
			Engine.objects.Add(this);
			foreach (Type t in types.Where(t => !typeof(Transform).IsAssignableFrom(t)))
				AddComponent(t);
		}

		public GameObject gameObject => this;

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public bool CompareTag(string other) => tag == other;

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			Attach(c);
			if (activeInHierarchy)
				Engine.Enable(c as MonoBehaviour);
			return c;
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour b)
			{
				b.awoken = b.started = false;
				Engine.behaviours.Add(b);
			}
		}

		/// <summary>This object and all below it.</summary>
		internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

		/// <summary>Scripts get OnEnable when they come into the hierarchy and OnDisable (their
		/// coroutines stopped) when they leave it.</summary>
		public void SetActive(bool value)
		{
			if (value == activeSelf)
				return;
			List<MonoBehaviour> leaving = value ? null : Engine.ActiveScripts(this).ToList();
			activeSelf = value;
			if (value)
				Engine.Activated(this);
			else
				foreach (MonoBehaviour b in leaving)
					Engine.Disable(b);
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public string tag => go.tag;
		public bool CompareTag(string other) => go.CompareTag(other);
		public T GetComponent<T>() => go.GetComponent<T>();
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		/// <summary>Setting the parent keeps the world position and rotation, as in Unity.</summary>
		public Transform parent { get => parentTransform; set => SetParent(value, true); }

		public void SetParent(Transform value, bool worldPositionStays)
		{
			Vector3 p = position;
			Quaternion r = rotation;
			parentTransform?.children.Remove(this);
			parentTransform = value;
			value?.children.Add(this);
			if (worldPositionStays)
			{
				position = p;
				rotation = r;
			}
		}

		public Vector3 position
		{
			// Parents' localScale is ignored here, so positions under a scaled parent differ from
			// Unity, which scales the local position by the parents' scales.
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
		}

		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;
		public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
	}

	public class RectTransform : Transform { }

	public class MonoBehaviour : Component
	{
		internal bool awoken, started;

		/// <summary>The first step runs now; the rest in the engine's loop.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine { routine = routine, owner = this };
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(Coroutine routine) => routine.done = true;

		/// <summary>Calls the named method after the given seconds of scaled time.</summary>
		public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
	}

	public sealed class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		int readyFrame;
		float resumeAt;

		internal bool Ready => !done && Engine.frameCount >= readyFrame && Time.time >= resumeAt;

		internal void Step()
		{
			if (!routine.MoveNext())
			{
				done = true;
				return;
			}
			readyFrame = Engine.frameCount + 1;
			resumeAt = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
