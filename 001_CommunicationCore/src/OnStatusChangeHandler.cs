namespace Communication.Core
{
  /// <summary>
  /// Handler of the status change event.
  /// </summary>
  public delegate void OnStatusChangeHandler(object sender, StatusChangeEventArgs args);
}
