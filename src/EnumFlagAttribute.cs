/*
 * Marker with no data; as a PropertyAttribute it lets Unity match a property drawer to fields
 * tagged with it.
 */
using UnityEngine;

public class EnumFlagAttribute : PropertyAttribute
{
	public EnumFlagAttribute()
	{
	}
}
