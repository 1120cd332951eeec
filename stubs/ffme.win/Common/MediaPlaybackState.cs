// Stands in for Unosquare.FFME's playback state enum, written from the program's callers
// (compared, switched on and listed in new[] { ... }.Contains(state)).
namespace Unosquare.FFME.Common
{
    /// <summary>
    /// The state of a <see cref="MediaElement"/>.
    /// </summary>
    public enum MediaPlaybackState
    {
        /// <summary>Never entered by this stand-in (a new element starts closed).</summary>
        Manual = 0,
        /// <summary>Playing: the position advances.</summary>
        Play = 1,
        /// <summary>No media is open.</summary>
        Close = 2,
        /// <summary>Open and paused at the position.</summary>
        Pause = 3,
        /// <summary>Open and not playing: right after opening, after Stop (at the start) and when the
        /// media has ended (at its end).</summary>
        Stop = 4,
    }
}
