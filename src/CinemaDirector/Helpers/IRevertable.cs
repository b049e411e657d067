namespace CinemaDirector.Helpers
{
	/// <summary>
	/// Indicates that a Cutscene Item is able to be reverted with an infrastructure created inside of Cinema Director.
	/// </summary>
	internal interface IRevertable
	{
		/// <summary>
		/// The Revert Type within the editor.
		/// </summary>
		RevertMode EditorRevertMode
		{
			// Editor and runtime modes are independent, so an item may revert in the editor yet
			// finalize at runtime.
			get;
			set;
		}

		/// <summary>
		/// The Revert Type within the runtime.
		/// </summary>
		RevertMode RuntimeRevertMode
		{
			// Applies when the cutscene plays at runtime rather than in the editor.
			get;
			set;
		}

		/// <summary>
		/// Cache the current state of the Revertable Object.
		/// </summary>
		RevertInfo[] CacheState();
	}
}
