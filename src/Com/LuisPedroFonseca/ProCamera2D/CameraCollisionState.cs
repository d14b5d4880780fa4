using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	/// <summary>
	/// Which corners of the camera are colliding, vertically and horizontally.
	/// </summary>
	public struct CameraCollisionState
	{
		/// <summary>
		/// V flags mark vertical hits and H flags horizontal hits at each corner.
		/// </summary>
		public bool VTopLeft;
		public bool HTopLeft;
		public bool VTopRight;
		public bool HTopRight;
		public bool VBottomLeft;
		public bool HBottomLeft;
		public bool VBottomRight;
		public bool HBottomRight;
	}
}
