/*
 * Records each hit message in lists and counters so tests can check what a weapon or enemy sent.
 * Make builds one as a kinematic body with a square box on the named layer, so gravity leaves it
 * in place.
 */
using System.Collections.Generic;
using UnityEngine;

/// A test's target: a box on a layer that records the messages hits send it.
public class Target : MonoBehaviour
{
	public List<int> damages = new List<int>(), types = new List<int>(), ids = new List<int>();
	public List<Vector2> knockbacks = new List<Vector2>();
	public int activated, frightened;
	/// <summary>
	/// Sum of all recorded damages, zero when none were received.
	/// </summary>
	public int total { get { int t = 0; foreach (int d in damages) t += d; return t; } }

	/// <summary>
	/// These are reached by name through Unity messaging, so they can stay private.
	/// </summary>
	void Damage(int d) { damages.Add(d); }
	void DamageTypes(int t) { types.Add(t); }
	void setDamageId(int i) { ids.Add(i); }
	void Knockback(Vector2 v) { knockbacks.Add(v); }
	void Activate() { activated++; }
	void Frighten() { frightened++; }

	public static Target Make(string layer, Vector3 at, float size = 1f)
	{
		GameObject go = new GameObject("Target");
		go.layer = LayerMask.NameToLayer(layer);
		go.transform.position = at;
		go.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
		Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
		rb.isKinematic = true;
		return go.AddComponent<Target>();
	}
}
