using UnityEngine;

namespace Ferr
{
	/// <summary>
	/// This interface denotes an object that can be blend painted with a brush.
	/// </summary>
	public interface IBlendPaintable
	{
		bool OverridePainting { get; }
		
		/// <summary>
		/// Called with the brush point, size, strength and colour for each paint step.
		/// </summary>
		void OnPaint( Vector3 aBrushPoint, float aBrushSize, float aBrushStrength, Color aColor );
		bool OnSetPaintObject();
		void OnBeginPaint();
		void OnEndPaint();
	}
}
