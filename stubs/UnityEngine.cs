// Stand-in for the Unity engine: objects, components, their messages, coroutines and the frame
// loop, with only the members that this project calls. Unity itself is not rebuilt.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed = false;

		// A destroyed object counts as null in an if, as in Unity.
		public static implicit operator bool(Object target)
		{
			return !ReferenceEquals(target, null) && !target.destroyed;
		}

		public static void DontDestroyOnLoad(Object target)
		{
		}

		public static void Destroy(Object target)
		{
			if(!target)
			{
				return;
			}

			target.destroyed = true;

			GameObject game_object = target as GameObject;

			if(game_object == null)
			{
				return;
			}

			game_object.transform.parent = null;

			foreach(Transform child in game_object.transform.children.ToArray())
			{
				Destroy(child.gameObject);
			}

			foreach(Component component in game_object.components)
			{
				component.destroyed = true;
			}
		}

		/// <summary>
		/// An active copy of a GameObject: a new instance of each of its components, public fields copied.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = (GameObject) original;
			GameObject copy   = new GameObject(source.name + "(Clone)");

			copy.SetActive(false);

			foreach(Component component in source.components)
			{
				if(component is Transform)
				{
					continue;
				}

				Component added = copy.add(component.GetType());

				foreach(FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					field.SetValue(added, field.GetValue(component));
				}
			}

			copy.transform.position = position;
			copy.SetActive(true);

			return copy;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		private bool active = true;

		public Transform transform { get; private set; }
		public bool activeSelf { get { return active; } }

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T) add(typeof(T));
		}

		internal Component add(Type type)
		{
			Component component  = (Component) Activator.CreateInstance(type);
			component.gameObject = this;
			component.name       = name;

			components.Add(component);

			if(active)
			{
				engine_loop.awake(component);
			}

			return component;
		}

		public T GetComponent<T>() where T : class
		{
			foreach(Component component in components)
			{
				if(component is T found)
				{
					return found;
				}
			}

			return null;
		}

		/// <summary>
		/// The first activation sends Awake to the components that have not had it.
		/// </summary>
		public void SetActive(bool value)
		{
			active = value;

			if(!active)
			{
				return;
			}

			foreach(Component component in components.ToArray())
			{
				engine_loop.awake(component);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() where T : class
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		internal List<Transform> children = new List<Transform>();
		private Transform parent_transform = null;

		public Transform parent
		{
			get { return parent_transform; }
			set
			{
				if(parent_transform != null)
				{
					parent_transform.children.Remove(this);
				}

				parent_transform = value;

				if(value != null)
				{
					value.children.Add(this);
				}
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awake_sent = false;
		internal bool start_sent = false;

		/// <summary>
		/// Runs the routine at once up to its first yield; the frame loop steps it after that.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(this, routine);

			coroutine.step();

			if(!coroutine.done)
			{
				engine_loop.routines.Add(coroutine);
			}

			return coroutine;
		}
	}

	public class Camera : Behaviour
	{
	}

	public class Texture2D : Object
	{
	}

	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		private int frame = engine_loop.frame_count;

		public bool isDone { get { return engine_loop.frame_count > frame; } }
	}

	public class Coroutine : YieldInstruction
	{
		private MonoBehaviour owner;
		private IEnumerator routine;
		private int frame;
		private float until;
		internal bool done = false;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner   = owner;
			this.routine = routine;
		}

		/// <summary>
		/// null or a number waits a frame, WaitForSeconds its time, a Coroutine its end.
		/// </summary>
		internal bool ready()
		{
			object current = routine.Current;

			if(engine_loop.frame_count <= frame)        { return false; }
			if(current is Coroutine wait_routine)       { return wait_routine.done; }

			return Time.realtimeSinceStartup >= until;
		}

		internal void step()
		{
			// A coroutine ends with its owner.
			if(!owner)
			{
				done = true;
				return;
			}

			try
			{
				done  = !routine.MoveNext();
				frame = engine_loop.frame_count;
				until = routine.Current is WaitForSeconds wait ? Time.realtimeSinceStartup + wait.seconds : 0f;
			}
			catch(Exception e)
			{
				Console.WriteLine(e);
				done = true;
			}
		}
	}

	/// <summary>
	/// The stand-in's frame loop, not a Unity type: each frame runs what other threads handed to the
	/// main thread, Start and Update of the active behaviours, then the coroutines.
	/// </summary>
	public static class engine_loop
	{
		internal static System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		internal static double offset = 0;
		internal static int frame_count = 0;
		internal static List<Coroutine> routines = new List<Coroutine>();
		private static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static ConcurrentQueue<Action> main_thread = new ConcurrentQueue<Action>();

		public static void post(Action action)
		{
			main_thread.Enqueue(action);
		}

		public static void advance(float seconds)
		{
			offset += seconds;
		}

		public static void frame()
		{
			frame_count++;

			Action action;

			while(main_thread.TryDequeue(out action))
			{
				run(action);
			}

			foreach(MonoBehaviour behaviour in behaviours.ToArray())
			{
				if(!behaviour || !behaviour.enabled || !behaviour.gameObject.activeSelf)
				{
					continue;
				}

				if(!behaviour.start_sent)
				{
					behaviour.start_sent = true;
					send(behaviour, "Start");
				}

				send(behaviour, "Update");
			}

			behaviours.RemoveAll(behaviour => !behaviour);

			foreach(Coroutine coroutine in routines.ToArray())
			{
				if(coroutine.ready())
				{
					coroutine.step();
				}
			}

			routines.RemoveAll(coroutine => coroutine.done);

			Input.keys_up.Clear();
		}

		/// <summary>
		/// Runs frames, about 60 a second, until condition holds (true) or seconds have passed (false).
		/// </summary>
		public static bool run_until(Func<bool> condition, float seconds)
		{
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();

			while(!condition())
			{
				if(watch.Elapsed.TotalSeconds > seconds)
				{
					return false;
				}

				frame();
				Thread.Sleep(16);
			}

			return true;
		}

		internal static void awake(Component component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;

			if(behaviour == null || behaviour.awake_sent)
			{
				return;
			}

			behaviour.awake_sent = true;
			behaviours.Add(behaviour);

			send(behaviour, "Awake");
		}

		private static void send(MonoBehaviour behaviour, string message)
		{
			MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);

			if(method != null)
			{
				run(() => method.Invoke(behaviour, null));
			}
		}

		// As in Unity, an exception is logged and the loop goes on.
		private static void run(Action action)
		{
			try
			{
				action();
			}
			catch(Exception e)
			{
				Console.WriteLine(e.InnerException ?? e);
			}
		}
	}
}
