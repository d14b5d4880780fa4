using UnityEngine;
using System;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	/// <summary>
	/// A named set of camera shake settings.
	/// </summary>
	[Serializable]
	public struct ShakePreset
	{
		/// <summary>
		/// Serializable so presets can be stored and edited in the inspector; Name identifies each
		/// preset.
		/// </summary>
		public string Name;
		public Vector3 Strength;
		public float Duration;
		public int Vibrato;
		public float Randomness;
		public float Smoothness;
		public float InitialAngle;
		public Vector3 Rotation;
		public bool IgnoreTimeScale;
	}
}
