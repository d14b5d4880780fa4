using Com.LuisPedroFonseca.ProCamera2D;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	/// <summary>
	/// Movement axis options
	/// </summary>
	public enum MovementAxis
	{
		/// <summary>
		/// Saved by index in scenes and prefabs, so new values belong at the end of each enum here.
		/// </summary>
		XY,
		XZ,
		YZ
	}

	/// <summary>
	/// Follow mode options
	/// </summary>
	public enum FollowMode
	{
		BothAxis,
		HorizontalAxis,
		VerticalAxis
	}
	
	/// <summary>
	/// Update type options
	/// </summary>
	public enum UpdateType
	{
		LateUpdate,
		FixedUpdate,
		ManualUpdate
	}
	
	public enum AutoScaleMode
	{
		None,
		Floor,
		Ceil,
		Round
	}

	public enum EaseType
	{
		EaseInOut,
		EaseOut,
		EaseIn,
		Linear
	}

	public enum TriggerRailsMode
	{
		Disable,
		Enable
	}
	
	public enum TriggerShape
	{
		CIRCLE,
		RECTANGLE
	}
}
