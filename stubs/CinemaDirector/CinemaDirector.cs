// Stand-in for the Cinema Director cutscene plugin's event argument and revert types (namespace
// CinemaDirector), needed by the plugin fragments in src/CinemaDirector: empty.
using System;

namespace CinemaDirector
{
    public class CutsceneEventArgs : EventArgs
    {
    }

    public class ShotEventArgs : EventArgs
    {
    }

    public class RevertInfo
    {
    }
}
