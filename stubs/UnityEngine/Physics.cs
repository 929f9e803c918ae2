// Stand-in for the Unity engine: bodies, colliders and a plain physics step with no collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	public abstract class Collider : Component
	{
		public bool isTrigger;
		public Vector3 center;
		internal Vector3 worldCenter => transform.position + center;

		internal abstract Vector3 ClosestPoint(Vector3 point);
		internal bool Holds(Vector3 point) => ClosestPoint(point) == point;

		internal bool Overlaps(Collider other) => this is SphereCollider sphere ? sphere.Reaches(other)
			: other is SphereCollider otherSphere ? otherSphere.Reaches(this)
			: ((BoxCollider)this).Overlaps((BoxCollider)other);
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = new Vector3(1, 1, 1);
		Vector3 min => worldCenter - size * 0.5f;
		Vector3 max => worldCenter + size * 0.5f;

		internal override Vector3 ClosestPoint(Vector3 p) => new Vector3(
			System.Math.Clamp(p.x, min.x, max.x), System.Math.Clamp(p.y, min.y, max.y), System.Math.Clamp(p.z, min.z, max.z));

		/// <summary>
		/// Boxes that only touch do not overlap, so a player standing on a tile touches nothing.
		/// </summary>
		internal bool Overlaps(BoxCollider o) => min.x < o.max.x && o.min.x < max.x
			&& min.y < o.max.y && o.min.y < max.y && min.z < o.max.z && o.min.z < max.z;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			float distance = (p - worldCenter).magnitude;
			return distance <= radius ? p : worldCenter + (p - worldCenter) * (radius / distance);
		}

		internal bool Reaches(Collider other) => (other.ClosestPoint(worldCenter) - worldCenter).magnitude < radius;
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	public static class Physics
	{
		const float Gravity = 9.81f;
		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static List<(Collider a, Collider b)> contacts = new List<(Collider, Collider)>();

		public static void IgnoreCollision(Collider a, Collider b) => ignored.Add((a, b));

		/// <summary>
		/// As in Unity 5, a pair's ignore is forgotten once either of its objects is deactivated.
		/// </summary>
		internal static void ForgetInactive() =>
			ignored.RemoveWhere(p => !p.Item1.gameObject.activeInHierarchy || !p.Item2.gameObject.activeInHierarchy);

		internal static void Clear()
		{
			ignored.Clear();
			contacts.Clear();
		}

		internal static void Simulate()
		{
			var active = Engine.objects.Where(o => o.activeInHierarchy).ToList();
			var colliders = active.SelectMany(o => o.components).OfType<Collider>().ToList();
			foreach (Rigidbody body in active.SelectMany(o => o.components).OfType<Rigidbody>())
			{
				Vector3 below = body.transform.position - new Vector3(0, 1, 0);
				// A body falls only when no solid collider holds the point one unit below its
				// position. Unity applies gravity always and pushes bodies out of colliders
				// instead.
				if (!colliders.Any(c => !c.isTrigger && c.gameObject != body.gameObject && c.Holds(below)))
					body.velocity.y -= Gravity * Time.deltaTime;
				// Velocity moves the body through solid boxes, since nothing resolves overlaps. A
				// body that is held up keeps whatever velocity it already has.
				body.transform.position += body.velocity * Time.deltaTime;
			}

			var touching = new List<(Collider a, Collider b)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (a.gameObject != b.gameObject && (a.GetComponent<Rigidbody>() != null || b.GetComponent<Rigidbody>() != null)
						&& !ignored.Contains((a, b)) && !ignored.Contains((b, a)) && a.Overlaps(b))
						touching.Add((a, b));
				}
			var previous = contacts;
			contacts = touching;
			foreach (var pair in touching.Except(previous))
				Report(pair, "Enter");
			foreach (var pair in previous.Except(touching))
				Report(pair, "Exit");
		}

		static void Report((Collider a, Collider b) pair, string when)
		{
			bool trigger = pair.a.isTrigger || pair.b.isTrigger;
			Engine.SendMessage(pair.a.gameObject, (trigger ? "OnTrigger" : "OnCollision") + when,
				trigger ? (object)pair.b : new Collision { gameObject = pair.b.gameObject });
			Engine.SendMessage(pair.b.gameObject, (trigger ? "OnTrigger" : "OnCollision") + when,
				trigger ? (object)pair.a : new Collision { gameObject = pair.a.gameObject });
		}
	}
}
