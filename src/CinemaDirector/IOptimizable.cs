namespace CinemaDirector
{
	/// <summary>
	/// Controls optimization of the animation seeking in Cutscenes
	/// </summary>
	internal interface IOptimizable
	{
		/// <summary>
		/// Is the Cutscene capable of being optimized.
		/// </summary>
		bool CanOptimize
		{
			// Both accessors are required, so implementers must store this flag.
			get;
			set;
		}

		/// <summary>
		/// Optimize the animations within the cutscene.
		/// </summary>
		void Optimize();
	}
}
