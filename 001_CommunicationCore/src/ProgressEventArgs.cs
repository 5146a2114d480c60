namespace Communication.Core {

    #region [ Using Directives ]
    using System;
    #endregion

    /// <summary>
    /// Command execution progress event arguments.
    /// </summary>
    public class ProgressEventArgs: EventArgs {
        /// <summary>
        /// Exchange value.
        /// </summary>
        public readonly Int32 Exchange;
        /// <summary>
        /// Values exchanged.
        /// </summary>
        public readonly String Values;
        /// <summary>
        /// Data Direction .
        /// </summary>
        public readonly ProgressDirection Direction;

        /// <summary>
        /// Initialize a new instance of the <see cref="ProgressEventArgs"/> class.
        /// </summary>
        /// <param name="exchange">ProgressEventArgs.Exchange</param>
        /// <param name="values">ProgressEventArgs.Values</param>
        /// <param name="direction">ProgressEventArgs.Direction</param>
        public ProgressEventArgs(Int32 exchange, String values, ProgressDirection direction) {
            // Fields are readonly and set only here, so a progress report cannot change after it
            // is raised.
            this.Exchange = exchange;
            this.Values = values;
            this.Direction = direction;
        }
    }
}
