using UnityEngine;

namespace CinemaDirector
{
	/// <summary>
	/// Genre of a Cutscene Item.  Each item has a category to help group items of similar type.
	/// </summary>
	public enum CutsceneItemGenre
	{
		/// <summary>
		/// Group containing events used to modify a track that references objects in the scene.
		/// </summary>
		ActorItem,
		/// <summary>
		/// Group containing events used to modify an Audio Clip (Usually in the form of a .wav file).
		/// </summary>
		AudioClipItem,
		/// <summary>
		/// Group containing events used to sycronize cameras in a scene.
		/// </summary>
		CameraShot,
		/// <summary>
		/// Group containing events used to modify an Animation Curve. (Animation Curves used to modify floats, vectors, colors, etc)
		/// </summary>
		CurveClipItem,
		/// <summary>
		/// Group containing events used to modify global (Non-Actor) properties.
		/// </summary>
		GlobalItem,
		/// <summary>
		/// Group containing events used to modify a Mecanim based character, including playing back animations and applying additive motion.
		/// </summary>
		MecanimItem,
		/// <summary>
		/// Group containing events used to modify multiple animation curves with a single event.
		/// </summary>
		MultiActorCurveClipItem,
		/// <summary>
		/// Group containing events used to modify parameters of a Transform Actor.
		/// </summary>
		TransformItem,
        /// <summary>
        /// Group containing events used to modify parameters related to Actor and their components.
        /// </summary>
        ComponentItem
	}
}
