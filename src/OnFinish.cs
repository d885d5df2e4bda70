/// <summary>
/// Raised by UIProgressBar once the bar is full.
/// </summary>
public delegate void OnFinish();
