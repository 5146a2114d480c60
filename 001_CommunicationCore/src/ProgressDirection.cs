namespace Communication.Core
{
    /// <summary>
    /// Write is 0, the default value; Read carries data from the device.
    /// </summary>
    public enum ProgressDirection
    {
        Write,
        Read // data direction from device
    }
}
