/*
 * Flag values for order operations, combinable by bitwise OR.
 */
namespace Communication.Core
{
    [System.Flags]
    public enum OrderType
    {
        None = 0,
        Read = 1,
        Write = 2,
        /// <summary>
        /// Value 3, both bits set.
        /// </summary>
        ReadAndWrite = Read | Write,
        Execute = 4,
        AutoInit = 8,

        RawMode = 16
    }
}
