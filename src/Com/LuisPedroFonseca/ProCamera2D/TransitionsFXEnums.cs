/*
 * Options for a transition effect's direction, side and shader.
 */
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	public enum TransitionFXDirection
	{
		Horizontal,
		Vertical
	}

	public enum TransitionFXSide
	{
		Left,
		Right,
		Up,
		Down
	}

	public enum TransitionsFXShaders
	{
		Fade,
		Circle,
		Shutters,
		Wipe,
		Blinds,
		Flower
	}
}
