/*
 * Delegate types for task state, action, completion and ready-to-start events, all with the plain
 * sender and EventArgs signature.
 */
using System;

namespace VideoDownloader.Model.Tasks
{
    public delegate void StateChangedEventHandler(object sender, EventArgs e);

    public delegate void ActionChangedEventHandler(object sender, EventArgs e);

    public delegate void QueueItemCompletedEventHandler(object sender, EventArgs e);

    public delegate void QueueItemReadyToStartEventHandler(object sender, EventArgs e);
}
