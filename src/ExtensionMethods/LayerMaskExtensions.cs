/*
 * Tests whether a layer index, or a GameObject's layer, has its bit set in a LayerMask.
 */
using UnityEngine;

namespace ExtensionMethods
{
public static class LayerMaskExtensions
    {        
        public static bool IsInLayerMask(this LayerMask mask, int layer){
			// Layer 8, for example, tests bit 1<<8, which is 256.
			return ( mask.value &  (1 << layer)) != 0;
		}
		public static bool IsInLayerMask(this LayerMask mask, GameObject obj){
			return ( mask.value &  (1 << obj.layer)) != 0;
		}
	}
}
