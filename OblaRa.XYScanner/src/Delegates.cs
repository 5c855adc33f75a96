/// <summary>
/// Callback signatures for a chosen job name and a changed LED duration.
/// </summary>
internal delegate void JobSelectedHandler(string jobName);

internal delegate void LedDurationChangedEvent(double ledDuration);
