using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	/// <summary>
	/// This interface will receive a call for the method PostMove just after all the other internal functions of the
	/// camera update the its position.
	/// </summary>
	public interface IPostMover
	{
		void PostMove(float deltaTime);

		/// <summary>
		/// Ranks this implementer against other post-movers; the camera does the sorting.
		/// </summary>
		int PMOrder {
			get;
			set;
		}
	}
	
	/// <summary>
	/// This interface will receive a call for the method PreMove just before the camera calculates its new position.
	/// </summary>
	public interface IPreMover
	{
		void PreMove(float deltaTime);

		/// <summary>
		/// Like PMOrder, this ranks pre-movers against each other.
		/// </summary>
		int PrMOrder {
			get;
			set;
		}
	}
	
	/// <summary>
	/// This interface allows for changes in the camera delta position change.
	/// </summary>
	public interface IPositionDeltaChanger
	{
		/// <summary>
		/// The returned vector replaces originalDelta, so returning it unchanged leaves the
		/// camera's movement alone.
		/// </summary>
		Vector3 AdjustDelta(float deltaTime, Vector3 originalDelta);

		int PDCOrder {
			get;
			set;
		}
	}
	
	/// <summary>
	/// This interface allows for overwrite the camera original position.
	/// </summary>
	public interface IPositionOverrider
	{
		/// <summary>
		/// The returned position replaces originalPosition for this update.
		/// </summary>
		Vector3 OverridePosition(float deltaTime, Vector3 originalPosition);

		int POOrder {
			get;
			set;
		}
	}

	/// <summary>
	/// This interface allows for the overwritting of the camera size.
	/// </summary>
	public interface ISizeOverrider
	{
		/// <summary>
		/// The returned size replaces originalSize; return it unchanged for no effect.
		/// </summary>
		float OverrideSize(float deltaTime, float originalSize);

		int SOOrder {
			get;
			set;
		}
	}

	/// <summary>
	/// This interface allows for the changing of the camera size delta change
	/// </summary>
	public interface ISizeDeltaChanger
	{
		float AdjustSize(float deltaTime, float originalDelta);

		int SDCOrder {
			get;
			set;
		}
	}
}
