using UnityEngine;

/// <summary>
/// ShieldSyveren's shield. Takes the Damage of bullets and explosions; at no life it is destroyed,
/// which its owner then sees as null.
/// </summary>
public class Shield : MonoBehaviour {

	public int life;
	bool damaged;

	/// <summary>
	/// True when damage came in since the last ask.
	/// </summary>
	public bool GetDamaged () {
		bool d = damaged;
		damaged = false;
		return d;
	}

	public void Damage (int damage) {
		life -= damage;
		damaged = true;
		if (life <= 0)
			Destroy (gameObject);
	}
}
