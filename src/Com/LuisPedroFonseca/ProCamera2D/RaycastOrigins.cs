using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	/// <summary>
	/// The corner points from which the camera raycasts.
	/// </summary>
	public struct RaycastOrigins
	{
		/// <summary>
		/// One ray origin for each camera corner.
		/// </summary>
		public Vector3 TopRight;
		public Vector3 TopLeft;
		public Vector3 BottomRight;
		public Vector3 BottomLeft;
	}
}
