// Stand-in for the Unity engine: 2D physics, plainly. Every collider is taken by its world-aligned
// bounds; bodies fall with gravity and stop against solid colliders without a dynamic body; triggers
// and collisions send their messages each fixed step; casts and overlaps with layer masks.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's 2D physics for tests, but narrower than Unity in places: drag is never
	/// applied, bodies never fall asleep on their own, dynamic bodies pass through one another,
	/// contact points and normals come from bounds centres, and circle casts sweep a square.
	/// </summary>
	public enum ForceMode2D { Force, Impulse }
	public enum RigidbodyType2D { Dynamic, Kinematic, Static }
	[Flags]
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

	/// The game's layers: its settings, in one place.
	public struct LayerMask
	{
		static readonly string[] names = new string[32];
		static LayerMask()
		{
			string[] used = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
				"Ground", "Player", "Enemy", "EnemyBoundaries", "Pickupables", "Bullet", "EnemyBullet", "Camera" };
			Array.Copy(used, names, used.Length);
		}
		int mask;
		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int v) { return new LayerMask { mask = v }; }
		public static int NameToLayer(string name) { return string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(names, name); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? names[layer] ?? "" : ""; }
		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l >= 0) m |= 1 << l;
			}
			return m;
		}
	}

	public struct ContactPoint2D
	{
		public Vector2 point, normal;
		public Collider2D collider, otherCollider;
	}

	public class Collision2D
	{
		public Collider2D collider, otherCollider;
		public Rigidbody2D rigidbody, otherRigidbody;
		public Vector2 relativeVelocity;
		public ContactPoint2D[] contacts = new ContactPoint2D[0];
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point, normal, centroid;
		public float distance, fraction;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody2D rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
		public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
	}

	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset;
		public bool isTrigger;
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		/// The world-aligned box this collider fills.
		public abstract Bounds bounds { get; }
		protected Vector3 Center { get { return transform.TransformPoint(offset); } }
		protected Vector3 Scale { get { Vector3 s = transform.lossyScale; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), 1f); } }
		public bool IsTouching(Collider2D other)
		{
			return other != null && Physics2D.Live(this) && Physics2D.Live(other) && Physics2D.Overlap(bounds, other.bounds, Physics2D.contactSkin);
		}
		public bool OverlapPoint(Vector2 p) { return bounds.Contains(p); }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Scale;
				Vector3 half = new Vector3(size.x * s.x / 2f, size.y * s.y / 2f, 0f);
				return Physics2D.Rotated(Center, half, transform.eulerAngles.z);
			}
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		public override Bounds bounds
		{
			get { float r = radius * Math.Max(Scale.x, Scale.y); return new Bounds(Center, new Vector3(r * 2f, r * 2f, 0f)); }
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
		public int pathCount = 1;
		/// <summary>
		/// The index is ignored and points is returned for any path number, unlike Unity, where
		/// GetPath and SetPath address the path at that index and pathCount counts the paths.
		/// </summary>
		public Vector2[] GetPath(int i) { return points; }
		public void SetPath(int i, Vector2[] path) { points = path; }
		public override Bounds bounds
		{
			get
			{
				Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
				foreach (Vector2 p in points)
				{
					Vector3 w = transform.TransformPoint(p + offset);
					min = new Vector2(Math.Min(min.x, w.x), Math.Min(min.y, w.y));
					max = new Vector2(Math.Max(max.x, w.x), Math.Max(max.y, w.y));
				}
				if (points.Length == 0) return new Bounds(Center, Vector3.zero);
				return new Bounds((min + max) / 2f, (Vector3)(max - min));
			}
		}
	}

	/// A one-way platform's marker; the laser lets it pass.
	public class PlatformEffector2D : Behaviour
	{
		public bool useOneWay = true;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float gravityScale = 1f;
		public float mass = 1f;
		/// <summary>
		/// drag is stored but never applied to velocity in this stub, unlike Unity, which slows the
		/// body by it on each step.
		/// </summary>
		public float drag;
		public bool isKinematic;
		public bool freezeRotation;
		public RigidbodyConstraints2D constraints;
		[NonSerialized] bool sleeping;
		/// <summary>
		/// Never reports Static in this stub, and setting Static makes the body kinematic, whereas
		/// Unity keeps static bodies as a type of their own.
		/// </summary>
		public RigidbodyType2D bodyType
		{
			get { return isKinematic ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
			set { isKinematic = value != RigidbodyType2D.Dynamic; }
		}
		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public float rotation { get { return transform.eulerAngles.z; } set { Vector3 e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); } }
		public void Sleep() { sleeping = true; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }
		public bool IsAwake() { return !sleeping; }
		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (isKinematic) return;
			sleeping = false;
			velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
		}
		/// <summary>
		/// Moves the transform at once in this stub, whereas Unity's MovePosition moves the body
		/// during the next physics step.
		/// </summary>
		public void MovePosition(Vector2 p) { position = p; }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0f, -9.81f);
		public const int DefaultRaycastLayers = ~4;
		public const int AllLayers = ~0;
		public static bool queriesHitTriggers = true;
		internal const float contactSkin = 0.01f;
		static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> ignored = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
		static Dictionary<KeyValuePair<Collider2D, Collider2D>, bool> contacts = new Dictionary<KeyValuePair<Collider2D, Collider2D>, bool>();

		public static void IgnoreCollision(Collider2D a, Collider2D b) { IgnoreCollision(a, b, true); }
		public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore)
		{
			if (ignore) { ignored.Add(Key(a, b)); ignored.Add(Key(b, a)); }
			else { ignored.Remove(Key(a, b)); ignored.Remove(Key(b, a)); }
		}
		public static bool GetIgnoreCollision(Collider2D a, Collider2D b) { return ignored.Contains(Key(a, b)); }
		static KeyValuePair<Collider2D, Collider2D> Key(Collider2D a, Collider2D b) { return new KeyValuePair<Collider2D, Collider2D>(a, b); }

		internal static bool Live(Collider2D c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }
		internal static bool Overlap(Bounds a, Bounds b, float skin)
		{
			return a.min.x < b.max.x + skin && b.min.x < a.max.x + skin && a.min.y < b.max.y + skin && b.min.y < a.max.y + skin;
		}
		internal static Bounds Rotated(Vector3 center, Vector3 half, float angle)
		{
			float r = angle * Mathf.Deg2Rad, c = Math.Abs((float)Math.Cos(r)), s = Math.Abs((float)Math.Sin(r));
			return new Bounds(center, new Vector3(2f * (half.x * c + half.y * s), 2f * (half.x * s + half.y * c), 0f));
		}

		static List<Collider2D> Colliders()
		{
			List<Collider2D> list = new List<Collider2D>();
			foreach (GameObject go in GameObject.all)
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components)
					{
						Collider2D col = c as Collider2D;
						if (col != null && col.enabled && !col.destroyed) list.Add(col);
					}
			return list;
		}

		/// One fixed step: bodies move, then trigger and collision messages.
		internal static void Simulate(float dt)
		{
			List<Collider2D> all = Colliders();
			foreach (GameObject go in GameObject.all.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				Rigidbody2D rb = go.GetComponent<Rigidbody2D>();
				if (rb == null || rb.IsSleeping()) continue;
				if (!rb.isKinematic) rb.velocity += gravity * rb.gravityScale * dt;
				if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) rb.velocity = new Vector2(0f, rb.velocity.y);
				if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) rb.velocity = new Vector2(rb.velocity.x, 0f);
				if (rb.angularVelocity != 0f && (rb.constraints & RigidbodyConstraints2D.FreezeRotation) == 0 && !rb.freezeRotation)
					rb.transform.Rotate(0f, 0f, rb.angularVelocity * dt);
				Move(rb, all, rb.velocity.x * dt, true);
				Move(rb, all, rb.velocity.y * dt, false);
			}
			Contacts(all);
		}

		static void Move(Rigidbody2D rb, List<Collider2D> all, float d, bool horizontal)
		{
			if (d == 0f) return;
			List<Collider2D> own = new List<Collider2D>();
			if (!rb.isKinematic)
				foreach (Collider2D c in rb.GetComponentsInChildren<Collider2D>())
					if (!c.isTrigger && c.enabled && c.attachedRigidbody == rb) own.Add(c);
			float allowed = d;
			foreach (Collider2D mine in own)
			{
				Bounds b = mine.bounds;
				foreach (Collider2D other in all)
				{
					if (other.isTrigger || own.Contains(other) || ignored.Contains(Key(mine, other))) continue;
					Rigidbody2D orb = other.attachedRigidbody;
					// Other dynamic bodies are skipped, so two dynamic bodies pass through each
					// other here, while Unity makes them collide.
					if (orb == rb || (orb != null && !orb.isKinematic)) continue;
					Bounds o = other.bounds;
					// only what lies across the other axis and was not already overlapped
					if (horizontal ? !(b.max.y > o.min.y + 1e-4f && b.min.y < o.max.y - 1e-4f) : !(b.max.x > o.min.x + 1e-4f && b.min.x < o.max.x - 1e-4f)) continue;
					float gap;
					if (horizontal) gap = d > 0 ? o.min.x - b.max.x : o.max.x - b.min.x;
					else gap = d > 0 ? o.min.y - b.max.y : o.max.y - b.min.y;
					if (d > 0 ? gap < -1e-3f : gap > 1e-3f) continue;
					if (Math.Abs(gap) < Math.Abs(allowed)) allowed = Math.Abs(gap) < 1e-4f ? 0f : gap;
				}
			}
			Vector3 p = rb.transform.position;
			rb.transform.position = horizontal ? new Vector3(p.x + allowed, p.y, p.z) : new Vector3(p.x, p.y + allowed, p.z);
			if (allowed != d) rb.velocity = horizontal ? new Vector2(0f, rb.velocity.y) : new Vector2(rb.velocity.x, 0f);
		}

		static void Contacts(List<Collider2D> all)
		{
			Dictionary<KeyValuePair<Collider2D, Collider2D>, bool> now = new Dictionary<KeyValuePair<Collider2D, Collider2D>, bool>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider2D a = all[i], b = all[j];
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					// Pairs of two kinematic bodies, or of a kinematic body and a collider without
					// a body, still get OnCollision messages here, whereas Unity by default sends
					// collision messages only when a dynamic body takes part.
					if ((ra == null && rb == null) || (ra != null && ra == rb) || ignored.Contains(Key(a, b))) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!Overlap(a.bounds, b.bounds, trigger ? 0f : contactSkin)) continue;
					now[Key(a, b)] = trigger;
				}
			foreach (KeyValuePair<KeyValuePair<Collider2D, Collider2D>, bool> pair in now)
			{
				bool was = contacts.ContainsKey(pair.Key);
				Notify(pair.Key.Key, pair.Key.Value, pair.Value, was ? "Stay2D" : "Enter2D");
			}
			foreach (KeyValuePair<KeyValuePair<Collider2D, Collider2D>, bool> pair in contacts)
				if (!now.ContainsKey(pair.Key) && pair.Key.Key != null && pair.Key.Value != null)
					Notify(pair.Key.Key, pair.Key.Value, pair.Value, "Exit2D");
			contacts = now;
		}

		static void Notify(Collider2D a, Collider2D b, bool trigger, string phase)
		{
			if (trigger)
			{
				Send(a, "OnTrigger" + phase, b);
				if (a != null && b != null) Send(b, "OnTrigger" + phase, a);
				return;
			}
			Send(a, "OnCollision" + phase, MakeCollision(b, a));
			if (a != null && b != null) Send(b, "OnCollision" + phase, MakeCollision(a, b));
		}

		static Collision2D MakeCollision(Collider2D other, Collider2D self)
		{
			if (other == null || self == null) return null;
			Rigidbody2D ro = other.attachedRigidbody, rs = self.attachedRigidbody;
			Vector2 rel = (ro == null ? Vector2.zero : ro.velocity) - (rs == null ? Vector2.zero : rs.velocity);
			// Normal and contact point come from the two bounds centres, not from the touching
			// surfaces that Unity computes.
			Vector2 normal = ((Vector2)self.bounds.center - (Vector2)other.bounds.center).normalized;
			Vector2 point = ((Vector2)self.bounds.center + (Vector2)other.bounds.center) / 2f;
			return new Collision2D
			{
				collider = other, otherCollider = self, rigidbody = ro, otherRigidbody = rs, relativeVelocity = rel,
				contacts = new[] { new ContactPoint2D { point = point, normal = normal, collider = other, otherCollider = self } }
			};
		}

		static void Send(Collider2D to, string message, object arg)
		{
			if (to == null || arg == null) return;
			Messages.Send(to.gameObject, message, arg, true);
			Rigidbody2D rb = to.attachedRigidbody;
			if (rb != null && rb.gameObject != to.gameObject) Messages.Send(rb.gameObject, message, arg, true);
		}

		static bool InMask(Collider2D c, int mask)
		{
			return (mask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger);
		}

		/// Sweeps a box of the given half size along dir against every collider in the mask.
		static List<RaycastHit2D> Sweep(Vector2 origin, Vector2 half, Vector2 dir, float distance, int mask)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			// An infinite distance is cut to 100000 in this stub, while Unity's casts then have no
			// length limit.
			if (float.IsInfinity(distance)) distance = 100000f;
			Vector2 d = dir.normalized;
			foreach (Collider2D c in Colliders())
			{
				if (!InMask(c, mask)) continue;
				Bounds b = c.bounds;
				Vector2 min = (Vector2)b.min - half, max = (Vector2)b.max + half;
				float tmin = 0f, tmax = distance;
				Vector2 normal = -d;
				bool miss = false;
				for (int axis = 0; axis < 2 && !miss; axis++)
				{
					float o = axis == 0 ? origin.x : origin.y, v = axis == 0 ? d.x : d.y;
					float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
					if (Math.Abs(v) < 1e-8f) { if (o < lo || o > hi) miss = true; continue; }
					float t1 = (lo - o) / v, t2 = (hi - o) / v;
					Vector2 n = axis == 0 ? new Vector2(-Math.Sign(v), 0) : new Vector2(0, -Math.Sign(v));
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
					if (t1 > tmin) { tmin = t1; normal = n; }
					if (t2 < tmax) tmax = t2;
					if (tmin > tmax) miss = true;
				}
				if (miss) continue;
				Vector2 centroid = origin + d * tmin;
				Vector2 point = new Vector2(Mathf.Clamp(centroid.x, b.min.x, b.max.x), Mathf.Clamp(centroid.y, b.min.y, b.max.y));
				hits.Add(new RaycastHit2D
				{
					collider = c, distance = tmin, fraction = distance > 0 ? tmin / distance : 0f,
					normal = normal, centroid = centroid, point = point
				});
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = Sweep(origin, Vector2.zero, direction, distance, layerMask);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}
		public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D[] hits = BoxCastAll(origin, size, angle, direction, distance, layerMask);
			return hits.Length > 0 ? hits[0] : new RaycastHit2D();
		}
		public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance) { return BoxCast(origin, size, angle, direction, distance, DefaultRaycastLayers); }
		public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
		{
			Bounds b = Rotated(origin, new Vector3(size.x / 2f, size.y / 2f, 0f), angle);
			return Sweep(origin, b.extents, direction, distance, layerMask).ToArray();
		}
		public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance) { return BoxCastAll(origin, size, angle, direction, distance, DefaultRaycastLayers); }
		/// <summary>
		/// The circle is swept as a square whose side is twice the radius, so near corners it
		/// reports hits that Unity's round cast would miss.
		/// </summary>
		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			return Sweep(origin, new Vector2(radius, radius), direction, distance, layerMask).ToArray();
		}
		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance) { return CircleCastAll(origin, radius, direction, distance, DefaultRaycastLayers); }
		public static Collider2D[] OverlapAreaAll(Vector2 a, Vector2 b, int layerMask)
		{
			Bounds area = new Bounds((a + b) / 2f, new Vector3(Math.Abs(a.x - b.x), Math.Abs(a.y - b.y), 0f));
			List<Collider2D> found = new List<Collider2D>();
			foreach (Collider2D c in Colliders())
				if (InMask(c, layerMask) && Overlap(area, c.bounds, 0f)) found.Add(c);
			return found.ToArray();
		}
		public static Collider2D[] OverlapAreaAll(Vector2 a, Vector2 b) { return OverlapAreaAll(a, b, DefaultRaycastLayers); }
	}
}
