/*
 * Declares the six kinds of value a JSON value can take, String through Null.
 */
using UnityEngine;
using Boomlagoon.JSON;
 
namespace Boomlagoon.JSON
{
	public enum JSONValueType { String, Number, Object, Array, Boolean, Null };
}
