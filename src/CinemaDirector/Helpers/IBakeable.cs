namespace CinemaDirector.Helpers
{
	/// <summary>
	/// Controls baking of an asset.
	/// </summary>
	internal interface IBakeable
	{
		/// <summary>
		/// Bake the Animations found on the containing asset.
		/// </summary>
		void Bake();
	}
}
