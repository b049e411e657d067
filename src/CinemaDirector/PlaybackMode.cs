using UnityEngine;

namespace CinemaDirector
{
	/// <summary>
	/// Different Playback methods used for playing the Cutscene.
	/// </summary>
	public enum PlaybackMode
	{
		/// <summary>
		/// The Cutscene cannot be played.
		/// </summary>
		Disabled,
		/// <summary>
		/// The Cutscene can only be played in Runtime.
		/// </summary>
		Runtime,
		/// <summary>
		/// The Cutscene can only play in the Editor.
		/// </summary>
		EditMode,
		/// <summary>
		/// The Cutscene can be played in both Runtime and Edit Mode.
		/// </summary>
		RuntimeAndEdit
	}
}
