/*
 * Represents a Bingo device status reply as an immutable value that holds a two-character order id
 * and an integer error code, where zero means success. The static methods recognise and parse the
 * reply using one shared frame: the constant #Z, then a two-character string, then an integer five
 * wide. Error descriptions are loaded once from an XML resource when the type is first used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Communication.Core;
using Communication.Core.Serialization;

namespace Communication.Bingo
{
    public struct BingoDeviceStatus : IDeviceStatus
    {
        private static readonly Frame StatusFrame = 
            new Frame(new ConstField("#Z"), new DataField(new StringField(2)), new DataField(new IntField(5)));

        private static readonly Dictionary<int, string> Messages = 
            SerializationHelper.DeserializeIntStringDictionary(typeof(BingoDeviceStatus), "BingoDeviceStatus.xml");

        private string id;
        private int errorCode;

        public string Id {get {return id;}}
        public int ErrorCode {get {return errorCode;}}
        /// <summary>
        /// A default-constructed value has error code 0, so it reports success.
        /// </summary>
        public bool IsSuccess { get { return ErrorCode == 0; } }

        public bool IsRemoteLoginActive { get { return false; } }

        private BingoDeviceStatus(string id, int errorCode)
        {
            this.id = id;
            this.errorCode = errorCode;
        }

        /// <summary>
        /// Returns true for error codes 20 through 25 inclusive and for 111. Every other code,
        /// including 0, returns false.
        /// </summary>
        public bool MaySkipOnRead()
        {
            return (this.errorCode >= 20 && this.errorCode <= 25) || this.errorCode == 111;
        }

        public override string ToString()
        {
            if (this.IsSuccess)
            {
                return "Sukces";
            }

            string description;

            if (Messages.TryGetValue(this.errorCode, out description))
            {
                return description;
            }
            // This line is reached only on failure, so the first placeholder always receives the
            // failure text.
            return string.Format("{0} Rozkaz: {1} Kod błędu: {2}", IsSuccess ? "Sukces" : "Niepowodzenie", this.Id, this.ErrorCode);
        }

        public static string GetErrorMessage(int errorCode)
        {
            string description;
            if (Messages.TryGetValue(errorCode, out description))
            {
                return description;
            }
            // An unknown code gives an empty string, not null.
            return string.Empty;
        }

        public static bool IsDeviceStatus(RawData data, IDictionary options)
        {
            if (data == null) throw new ArgumentNullException("data");

            // The frame must use up every remaining byte, so a valid status followed by extra data
            // does not count. The index is restored afterwards so that probing leaves the read
            // position unchanged.
            int index = data.Index;
            bool status = StatusFrame.IsValid(data, options) && data.BytesToRead == 0;
            data.Index = index;
            return status;
        }

        public static IDeviceStatus ReadDeviceStatus(RawData data, Encoding encoding, IDictionary options)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (encoding == null) throw new ArgumentNullException("encoding");

            // values[0] holds the id and values[1] the error code. Only conversion errors inside
            // the try are wrapped in InvalidDataException.
            IList<object> values = StatusFrame.Read(data, encoding, options);
            try
            {
                string id = Convert.ToString(values[0]);
                int errorCode = Convert.ToInt32(values[1]);

                return new BingoDeviceStatus(id, errorCode);
            }
            catch (Exception e)
            {
                throw new InvalidDataException(e);
            }
        }
    }
}
