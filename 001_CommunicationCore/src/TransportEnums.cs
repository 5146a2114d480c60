namespace Communication.Core
{
    /// <summary>
    /// SendRepeat also waits for a response, unlike Send, which only resends.
    /// </summary>
    public enum RetryMode
    {
        None,
        Send,       // try to resend
        SendRepeat, // try to resend and wait for rspns
        AfterError, // write the request again on every attempt
        Diagnosis   // repeated attempts are flagged to the device
    }

    /// <summary>
    /// Transport states reported to callers; a failed checksum is reported as its own state.
    /// </summary>
    public enum StatusEnum
    {
        Open,
        Close,
        Send,
        Receive,
        Timeout,
        UserInterrupt,
        BeginExecution,
        InvalidCheckSum
    }
}
