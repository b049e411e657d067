using System;
using UnityEngine;

namespace CinemaDirector
{
	/// <summary>
	/// Property Type Info.  Used to describe what Types are held in an Animation Curve.
	/// </summary>
	public enum PropertyTypeInfo
	{
		/// <summary>
		/// Type is Color
		/// </summary>
		Color,
		/// <summary>
		/// Type is double
		/// </summary>
		Double,
		/// <summary>
		/// Type is float
		/// </summary>
		Float,
		/// <summary>
		/// Type is int
		/// </summary>
		Int,
		/// <summary>
		/// Type is long.
		/// </summary>
		Long,
		/// <summary>
		/// No Type / None.
		/// </summary>
		None,
		/// <summary>
		/// Type is Quaternion
		/// </summary>
		Quaternion,
		/// <summary>
		/// Type is Vector2
		/// </summary>
		Vector2,
		/// <summary>
		/// Type is Vector3
		/// </summary>
		Vector3,
		/// <summary>
		/// Type is Vector4
		/// </summary>
		Vector4
	}
}
