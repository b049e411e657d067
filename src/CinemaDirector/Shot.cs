using CinemaDirector.Helpers;

namespace CinemaDirector
{
	/// <summary>
	/// Called on the Start of a Shot
	/// </summary>
	/// <param name="sender">The Cutscene Item firing the event</param>
	/// <param name="e">Any Event Arguments.</param>
	public delegate void ShotBeginsEventHandler(object sender, ShotEventArgs e);
	/// <summary>
	/// Called on the End of a Shot.
	/// </summary>
	/// <param name="sender">The Cutscene Item firing the event</param>
	/// <param name="e">Any Event Arguments.</param>
	public delegate void ShotEndsEventHandler(object sender, ShotEventArgs e);
}
