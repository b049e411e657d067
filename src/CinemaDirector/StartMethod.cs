using UnityEngine;

namespace CinemaDirector
{
	/// <summary>
	/// Method for Starting a Cutscene.
	/// </summary>
	public enum StartMethod
	{
		/// <summary>
		/// Start the Cutscene on OnStart.
		/// </summary>
		OnStart,
		/// <summary>
		/// Start the Cutscene on a Trigger Collision.
		/// </summary>
		OnTrigger,
		/// <summary>
		/// Start the Cutscene when the Trigger Collider has been entered and the play button pressed.
		/// </summary>
		OnTriggerStayAndButtonDown,
		/// <summary>
		/// Do not autoplay the Cutscene.
		/// </summary>
		None
	}
}
