/*
 * Serialized list of effect prefabs, each paired with an instance count.
 */
using UnityEngine;

public class EffectsDatabase : ScriptableObject
{
	public Effect[] effects;

	[System.Serializable]
	public class Effect
	{
        public GameObject effect;
		public int instances;
	}
}
