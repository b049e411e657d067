using System.Collections.Generic;
using UnityEngine;

namespace CinemaDirector
{
    /// <summary>
    /// A Track that points to a single Transform Actor
    /// </summary>
    public interface IActorTrack
    {
        /// <summary>
        /// The Actor Transform
        /// </summary>
        Transform Actor
        {
            // Only a getter is required, so this interface gives no way to assign an actor.
            get;
        }
    }
    /// <summary>
    /// A Track that points to multiple Transform Actors
    /// </summary>
    public interface IMultiActorTrack
    {
        /// <summary>
        /// The Transforms of the Actors.
        /// </summary>
        List<Transform> Actors
        {
            // Only a getter, but the returned List can still be changed in place.
            get;
        }
    }
}
