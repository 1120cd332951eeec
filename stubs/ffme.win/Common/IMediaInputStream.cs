// Stands in for Unosquare.FFME's custom input stream contract, written from the program's callers:
// the program's MediaInputStream (made from a file path, or from a Stream and its URL) implements
// it and is passed to MediaElement.Open, then disposed by its owner.
using System;
using System.IO;

namespace Unosquare.FFME.Common
{
    /// <summary>
    /// Media bytes that the player reads itself instead of opening a URL.
    /// </summary>
    public interface IMediaInputStream : IDisposable
    {
        /// <summary>The address the media is known by.</summary>
        Uri StreamUri { get; }

        /// <summary>Whether <see cref="Seek"/> works.</summary>
        bool CanSeek { get; }

        /// <summary>Reads up to <paramref name="count"/> bytes; returns how many were read, 0 at the end.</summary>
        int Read(byte[] buffer, int offset, int count);

        /// <summary>Moves the read position and returns the new one.</summary>
        long Seek(long offset, SeekOrigin origin);
    }
}
