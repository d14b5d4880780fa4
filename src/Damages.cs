/// <summary>
/// Damage types sent with DamageTypes: bullets default to DIRECT, lasers to BURN, and an
/// explosion's outer zone, which knocks back, sends EXPLOSION.
/// </summary>
public enum Damages {
	EXPLOSION = -3,
	BURN = 0,
	DIRECT = 1
}
