/*
 * Defines video status values and a contract whose status, duration and readiness are all
 * settable.
 */
using System;
namespace LanbeLia.Controls
{
    public enum VideoStatus
    {
        NotReady,
        Playing,
        Paused,
        Stoped
    }

    public interface IVideoPlayerController
    {
        VideoStatus Status { get; set; }
        TimeSpan Duration { get; set; }
        bool IsReadyToPlay { get; set; }
    }
}
