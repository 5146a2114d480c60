using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml.Serialization;

namespace Communication.Core
{
    /// <summary>
    /// An order of a link: the request frame sent for each input row and the reply frame read
    /// back.
    /// </summary>
    [Serializable]
    public class Order
    {
        #region Properties
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Description { get; set; }

        [XmlAttribute, DefaultValue(OrderType.None)]
        public OrderType Type { get; set; }

        [XmlAttribute, DefaultValue(1)]
        public int ReadTimeoutMultiplier { get; set; }

        [XmlAttribute, DefaultValue(RetryMode.None)]
        public RetryMode RetryMode { get; set; }

        /// <summary>
        /// The request; its fields take the input values and the options.
        /// </summary>
        public Frame SendFrame { get; set; }

        /// <summary>
        /// The reply's data; null where the order expects only a status.
        /// </summary>
        public Frame ReceiveFrame { get; set; }
        #endregion

        public Order()
        {
            ReadTimeoutMultiplier = 1;
        }

        /// <summary>
        /// Runs one exchange for each input row, or one with no values when there are no inputs.
        /// </summary>
        public virtual CommResult Execute(Link link, IDataReader inputs, IDataWriter outputs, CommImp commImp, Encoding encoding, IDictionary options)
        {
            options[Link.RetryModeOption] = RetryMode;
            int exchanges = 0;
            CommResult result;
            IList<object> values = inputs != null ? inputs.Read() : null;
            if (values == null)
                values = new List<object>();
            do
            {
                RawData writeData = new RawData();
                SendFrame.Write(writeData, values, encoding, options);
                options[Link.ExchangesOption] = ++exchanges;
                link.NotifyProgress(exchanges, string.Join("\t", values), ProgressDirection.Write);

                RawData readData = new RawData();
                result = link.WriteAndRead(commImp, writeData, readData, encoding, options, true, true);
                while (result.Result == CommResultEnum.DeviceStatus && result.Status.MaySkipOnRead())
                    result = link.Read(commImp, readData, encoding, options, true);

                result.Exchanges = exchanges;
                if (!result.IsSuccess)
                    return result;
                // A successful device status carries no reply data.
                if (result.Result == CommResultEnum.Success && ReceiveFrame != null)
                {
                    IList<object> read = ReceiveFrame.Read(readData, encoding, options);
                    link.NotifyProgress(exchanges, string.Join("\t", read), ProgressDirection.Read);
                    if (outputs != null)
                        outputs.Add(read, ReceiveFrame);
                }
                values = inputs != null ? inputs.Read() : null;
            } while (values != null);
            return result;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// An order that executes a device function.
    /// </summary>
    [Serializable]
    public class ExecuteOrder : Order
    {
        public ExecuteOrder()
        {
            Type = OrderType.Execute;
        }
    }
}
