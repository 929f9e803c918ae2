// Stand-in for the Unity engine: the host's frame loop, typed input, coroutines and messages to scripts.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float DeltaTime = 0.02f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<(MonoBehaviour owner, IEnumerator routine, double wake)> coroutines =
			new List<(MonoBehaviour, IEnumerator, double)>();
		static int frame;
		static double time => frame * (double)DeltaTime;

		/// <summary>
		/// Destroys every object and forgets what the last scene left behind.
		/// </summary>
		public static void Clear()
		{
			foreach (GameObject o in objects.ToList())
				Object.Destroy(o);
			coroutines.Clear();
			Physics.Clear();
			Input.Clear();
			frame = 0;
		}

		/// <summary>
		/// One frame: Start for behaviours not yet started, FixedUpdate, physics, Update, then coroutines.
		/// </summary>
		public static void Step()
		{
			frame++;
			List<MonoBehaviour> waiting;
			while ((waiting = Behaviours().Where(b => !b.started).ToList()).Count > 0)
				foreach (MonoBehaviour b in waiting)
				{
					b.started = true;
					Send(b, "Start");
				}
			foreach (MonoBehaviour b in Behaviours())
				Send(b, "FixedUpdate");
			Physics.Simulate();
			foreach (MonoBehaviour b in Behaviours())
				Send(b, "Update");
			var due = coroutines.FindAll(c => c.wake <= time + 1e-6);
			coroutines.RemoveAll(c => c.wake <= time + 1e-6);
			foreach (var c in due.Where(c => !c.owner.destroyed))
				Resume(c.owner, c.routine);
			Input.Clear(false);
		}

		public static void Run(float seconds)
		{
			for (int i = 0; i < System.Math.Round(seconds / DeltaTime); i++)
				Step();
		}

		static List<MonoBehaviour> Behaviours() =>
			objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();

		internal static void Resume(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext())
				coroutines.Add((owner, routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
		}

		internal static void SendMessage(GameObject target, string method, object argument)
		{
			foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToList())
				Send(b, method, argument);
		}

		/// <summary>
		/// Calls the script's method of that name, private ones too, if its object is active; an exception
		/// reaches the caller as it was thrown.
		/// </summary>
		internal static void Send(Component target, string method, object argument = null)
		{
			MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null && !target.destroyed && target.gameObject.activeInHierarchy)
				m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { argument }, null);
		}
	}

	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<string> pressed = new HashSet<string>();

		public static float GetAxis(string name) => axes.GetValueOrDefault(name);
		public static bool GetButtonDown(string name) => pressed.Contains(name);

		/// <summary>
		/// For the host: the button counts as pressed during the next frame only.
		/// </summary>
		public static void PressButton(string name) => pressed.Add(name);

		/// <summary>
		/// For the host: the axis stays at this value until it is set again.
		/// </summary>
		public static void SetAxis(string name, float value) => axes[name] = value;

		internal static void Clear(bool axesToo = true)
		{
			pressed.Clear();
			if (axesToo)
				axes.Clear();
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class UnityException : System.Exception
	{
		public UnityException(string message) : base(message)
		{
		}
	}
}
