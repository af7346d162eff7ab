// Stand-in for Unity's physics and navigation (UnityEngine): bodies moved each fixed step with gravity
// and a floor at y = 0, plain sphere and box shapes (boxes stay aligned to the world axes), trigger
// entries, and a NavMeshAgent that steers in a straight line.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;
		internal Vector3 worldCenter => transform.position + transform.rotation * center;
		public abstract Vector3 ClosestPoint(Vector3 position);
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		public override Vector3 ClosestPoint(Vector3 position)
		{
			var d = position - worldCenter;
			return d.magnitude <= radius ? position : worldCenter + d.normalized * radius;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = new Vector3(1, 1, 1);

		public override Vector3 ClosestPoint(Vector3 position)
		{
			var c = worldCenter;
			return new Vector3(System.Math.Clamp(position.x, c.x - size.x / 2, c.x + size.x / 2),
				System.Math.Clamp(position.y, c.y - size.y / 2, c.y + size.y / 2),
				System.Math.Clamp(position.z, c.z - size.z / 2, c.z + size.z / 2));
		}
	}

	public class CharacterJoint : Component
	{
		public bool autoConfigureConnectedAnchor = true;
	}

	public static class Physics
	{
		static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

		public static Collider[] OverlapSphere(Vector3 position, float radius) =>
			Object.FindObjectsOfType<Collider>().Where(c => c.enabled && Vector3.Distance(c.ClosestPoint(position), position) <= radius).ToArray();

		internal static void Step()
		{
			foreach (var rb in Object.FindObjectsOfType<Rigidbody>().Where(b => !b.isKinematic))
			{
				if (rb.useGravity)
					rb.velocity.y -= 9.81f * Time.deltaTime;
				var p = rb.transform.position + rb.velocity * Time.deltaTime;
				if (p.y <= 0)
				{
					// On the floor: it stops falling, and friction slows it.
					p.y = 0;
					// On the floor, each step keeps 90% of the horizontal speed, a fixed rate per
					// step. Unity instead applies friction from physic materials at contacts.
					rb.velocity = new Vector3(rb.velocity.x * 0.9f, 0, rb.velocity.z * 0.9f);
				}
				rb.transform.position = p;
			}

			var colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
			var touching = new HashSet<(Collider, Collider)>();
			// Only solid-versus-trigger pairs are tested, so solid bodies pass through each other,
			// unlike in Unity.
			foreach (var body in colliders.Where(c => !c.isTrigger && c.GetComponentInParent<Rigidbody>() != null))
				foreach (var trigger in colliders.Where(c => c.isTrigger))
				{
					var p = trigger.ClosestPoint(body.worldCenter);
					if (Vector3.Distance(body.ClosestPoint(p), p) < 1e-4f && touching.Add((body, trigger)) && !s_touching.Contains((body, trigger)))
					{
						// Only entries are reported, whereas Unity also sends OnTriggerStay and
						// OnTriggerExit.
						Player.SendAll(trigger.gameObject, "OnTriggerEnter", body);
						Player.SendAll(body.gameObject, "OnTriggerEnter", trigger);
					}
				}
			s_touching = touching;
		}
	}

	/// <summary>Steers in a straight line; the character's own script moves the body.</summary>
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public bool updateRotation = true;
		public bool updatePosition = true;
		Vector3? m_destination;
		bool m_stopped;

		public bool SetDestination(Vector3 target)
		{
			m_destination = target;
			return true;
		}

		public void Stop() => m_stopped = true;
		public void Resume() => m_stopped = false;

		public Vector3 desiredVelocity
		{
			get
			{
				if (m_stopped || m_destination == null)
					return Vector3.zero;
				var d = m_destination.Value - transform.position;
				d.y = 0;
				return d.magnitude < 0.1f ? Vector3.zero : d.normalized * speed;
			}
		}
	}
}
