// Stands in for Unosquare.FFME's event argument types, written from the program's callers
// (MediaOpeningEventArgs.Info, PositionChangedEventArgs.Position,
// MediaStateChangedEventArgs.MediaState; MediaFailedEventArgs is handled but not read).
using System;

namespace Unosquare.FFME.Common
{
    /// <summary>Raised while media opens, before it is ready.</summary>
    public class MediaOpeningEventArgs : EventArgs
    {
        public MediaOpeningEventArgs(MediaInfo info) => Info = info;

        public MediaInfo Info { get; }
    }

    /// <summary>Raised when the position changes.</summary>
    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(TimeSpan position) => Position = position;

        public TimeSpan Position { get; }
    }

    /// <summary>Raised when the playback state changes.</summary>
    public class MediaStateChangedEventArgs : EventArgs
    {
        public MediaStateChangedEventArgs(MediaPlaybackState mediaState) => MediaState = mediaState;

        public MediaPlaybackState MediaState { get; }
    }

    /// <summary>Raised when media cannot be opened.</summary>
    public class MediaFailedEventArgs : EventArgs
    {
        public MediaFailedEventArgs(Exception errorException) => ErrorException = errorException;

        public Exception ErrorException { get; }
    }
}
