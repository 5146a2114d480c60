namespace Communication.Core
{
  /// <summary>
  /// Handler of the progress event.
  /// </summary>
  public delegate void OnProgressHandler(object sender, ProgressEventArgs args);
}
