/*
 * Abstract base for a link that runs named orders against a device, reading inputs through
 * IDataReader and writing results through IDataWriter. Subclasses supply the core Execute,
 * interruption, the version and mode queries, a name and the supported device list. The
 * convenience Execute overloads check their arguments, adapt streams or in-memory lists into
 * readers and writers, and forward to the core Execute. BeginExecute and EndExecute wrap that same
 * core call in an asynchronous delegate.
 */
namespace Communication.Core {
    #region [ Using Directives ]
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using System.IO;
    using System.Text;
    using System.Collections;
    using System.Collections.Generic;

    using Xml = System.Xml;

    using Communication.Core.Serialization;

    #endregion

    #region LinkBase
    [Serializable]
    public abstract class LinkBase {

        #region [ Vars ]
        /// <summary>
        /// Created on the first BeginExecute and reused afterwards; EndExecute relies on it being
        /// set.
        /// </summary>
        protected ExecuteDelegate executeDelegate;
        #endregion

        #region [Methods]
        public abstract OrderType GetOrderType(String order);
        public abstract CommResult Execute(String order, IDataReader inputs, IDataWriter outputs, CommOptions commOptions, Encoding encoding, IDictionary options);
        /// <summary>
        /// Interrupt current execution.
        /// </summary>
        public abstract void InterruptExecute();
        /// <summary>
        /// Determines the device's actual version with the GetDeviceVersion order.
        /// </summary>
        /// <param name="commImp">Comm implementation to be used.</param>
        /// <param name="remoteLoginPasswordProvider">Provides the remote login password, in HDLC, if needed.</param>
        /// <returns></returns>
        public abstract DeviceVersion GetDeviceVersion(CommImp commImp, Func<String> remoteLoginPasswordProvider);
        /// <summary>
        /// Determines the device's current Mode literal
        /// </summary>
        /// <param name="originalVersion">Original reference to DeviceVersion struct</param>
        /// <param name="commImp">Comm implementation</param>
        /// <returns></returns>
        public abstract DeviceVersion GetDeviceMode(DeviceVersion originalVersion, CommImp commImp);
        /// <summary>
        /// The encoding argument is forwarded to the core Execute, while streamEncoding is used
        /// only to build the text reader and writer around the streams.
        /// </summary>
        public virtual CommResult Execute(String order, Stream inputs, Stream outputs, CommOptions commOptions, Encoding encoding, IDictionary options, Encoding streamEncoding) {
	        if (order == null)
		        throw new ArgumentNullException("order");
	        if (commOptions == null)
                throw new ArgumentNullException("commOptions");
            if (encoding == null)
                throw new ArgumentNullException("encoding");

            // A null stream gives a null reader or writer, which using tolerates; both adapters
            // are disposed as soon as the core Execute returns.
            using (TextStreamDataReader dataInputs = inputs != null ?
                                        new TextStreamDataReader(inputs, streamEncoding) : null)
            using (TextStreamDataWriter dataOutputs = outputs != null ?
                                        new TextStreamDataWriter(outputs, streamEncoding) : null) {
                return Execute(order, dataInputs, dataOutputs, commOptions, encoding, options);
            }
        }
        public virtual CommResult Execute(String order, List<IList<Object>> inputs, List<IList<Object>> outputs, CommOptions commOptions, Encoding encoding, IDictionary options) {
            if (order == null)
                throw new ArgumentNullException("order");
            if (commOptions == null)
                throw new ArgumentNullException("commOptions");
            if (encoding == null)
                throw new ArgumentNullException("encoding");

            // Each non-null list is wrapped in its own ListDataAdapter; a null list becomes a null
            // reader or writer.
            IDataReader dataInputs = inputs != null ? new ListDataAdapter(inputs) : null;
            IDataWriter dataOutputs = outputs != null ? new ListDataAdapter(outputs) : null;

            return Execute(order, dataInputs, dataOutputs, commOptions, encoding, options);
        }
        public override string ToString() {
            // Falls back to object.ToString, the type's full name, when Name is null or empty.
            if (String.IsNullOrEmpty(Name))
                return base.ToString();
            else
                return Name;
        }
        public virtual Boolean IsSupportedDevice(DeviceVersion deviceVersion) {
            if (deviceVersion == null)
                throw new ArgumentNullException("deviceVersion");

            // Linear scan using DeviceVersion's == operator; an empty SupportedDevices array
            // yields false.
            for (int i = 0; i < SupportedDevices.Length; i++)
                if (SupportedDevices[i] == deviceVersion)
                    return true;

            return false;
        }
        public virtual IAsyncResult BeginExecute(String order, IDataReader inputs, IDataWriter outputs, CommOptions commOptions, Encoding encoding, IDictionary options, AsyncCallback callback, Object state) {
            // The delegate binds to the Execute overload whose signature matches ExecuteDelegate,
            // so the call runs the subclass's core implementation.
            if (executeDelegate == null)
                executeDelegate = new ExecuteDelegate(Execute);

            return executeDelegate.BeginInvoke(order, inputs, outputs, commOptions, encoding, options, callback, state);
        }
        public virtual CommResult EndExecute(IAsyncResult asyncResult) {
            // Throws NullReferenceException if BeginExecute was never called on this instance,
            // since executeDelegate is only created there.
            return executeDelegate.EndInvoke(asyncResult);
        }
        #endregion

        #region [ Properties ]
        [XmlIgnore]
        public abstract String Name { get; }
        [XmlIgnore]
        public abstract DeviceVersion[] SupportedDevices { get; }
        #endregion

        #region Delegates
        /// <summary>
        /// Its parameter list matches the reader/writer Execute overload, which is how new
        /// ExecuteDelegate(Execute) picks that overload among the three.
        /// </summary>
        protected delegate CommResult ExecuteDelegate(String order, IDataReader inputs, IDataWriter outputs, CommOptions commOptions, Encoding encoding, IDictionary options);
        #endregion
    }

    #endregion
}
