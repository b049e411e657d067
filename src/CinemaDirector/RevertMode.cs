using UnityEngine;

namespace CinemaDirector
{
	/// <summary>
	/// Determines the Revert Settings in the Level.
	/// </summary>
	public enum RevertMode
	{
		/// <summary>
		/// Reset the Level back to its State before the Cutscene Started.
		/// </summary>
		Revert,
		/// <summary>
		/// Resume playing, without setting the Level back to its state before the Cutscene Started.
		/// </summary>
		Finalize
	}
}
