using UnityEngine;

#if CINEMA_DIRECTOR_MECANIM_PATCH
using UnityEditor.Animations;
#endif

namespace CinemaDirector
{
	/// <summary>
	/// Event Handler for Cutscene Specific Events
	/// </summary>
	/// <param name="sender">The Cutscene firing the event.</param>
	/// <param name="e">Any Event Arguments</param>
	public delegate void CutsceneHandler(object sender, CutsceneEventArgs e);
}
