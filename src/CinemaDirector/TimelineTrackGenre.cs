namespace CinemaDirector
{
    /// <summary>
    /// The Genre the Track fits into.
    /// </summary>
    public enum TimelineTrackGenre
    {
        /// <summary>
        /// A Track related to global events that don't require a Target Actor.
        /// </summary>
        GlobalTrack,
        /// <summary>
        /// A Track related to a single Actor Track.
        /// </summary>
        ActorTrack,
        /// <summary>
        /// A Track related to a multi Actor Track.
        /// </summary>
        MultiActorTrack,
        /// <summary>
        /// A Track related to a Character Track.
        /// </summary>
        CharacterTrack,
        /// <summary>
        /// A Track related to Camera Shots.
        /// </summary>
        ShotTrack
    }
}
