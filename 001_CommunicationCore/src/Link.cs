/*
 * Implements an abstract device link that runs named orders over a CommImp connection, and the
 * event arguments it raises on status changes. Orders are kept in a case-insensitive dictionary
 * that is filled from embedded XML resources and can be merged with the orders of a base link
 * type. Execute looks up an order, opens a connection from a cloned CommOptions and hands the link
 * itself to Order.Execute. WriteAndRead drives Write and Read, and those call the subclass's
 * WritePack, ReadPack, checksum and device-status hooks. Each Execute resets the IsInterrupted and
 * commImp fields, and InterruptExecute uses them to reach the open connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Log4 = log4net;
using log4net;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using Communication.Core.Serialization;

namespace Communication.Core
{
    [Serializable]
    public abstract class Link : LinkBase, ICloneable
    {
        #region Constants
        /// <summary>
        /// Key names for entries in the options dictionary that travels through Execute, Read and
        /// Write. InnerExecute writes RetryMode, WriteAndRead writes WriteAttempt, and GetExchanges
        /// reads Exchanges.
        /// </summary>
        public const string FromOption = "From";
        public const string ToOption = "To";
        public const string CurrentOption = "Current";
        public const string WriteAttemptOption = "WriteAttempt";
        public const string RetryModeOption = "RetryMode";
        public const string ExchangesOption = "Exchanges";
        #endregion // Constants

        #region Fields
        #region Protected static fields
        /// <summary>
        /// The logger is resolved inside Link's static initializer, so it is named after Link and
        /// every subclass shares it.
        /// </summary>
        protected static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion // Protected static fields
        #region Protected fields
        /// <summary>
        /// Cleared by InitializeExecute and set by InterruptExecute. Execute reads it to tell a
        /// user interrupt apart from any other CommClosedException.
        /// </summary>
        protected bool IsInterrupted;
        /// <summary>
        /// Holds the connection of the current Execute or GetDeviceVersion call, so
        /// InterruptExecute and RemoteLogin can reach it without it being passed in.
        /// </summary>
        protected CommImp commImp;
        #endregion // Protected fields
        #endregion // Fields

        #region Abstract properties
        [XmlIgnore]
        public abstract CheckSum CheckSum { get; }
        protected abstract string GetVersionOrder { get; }
        [XmlIgnore]
        public abstract int GetVersionProtocol { get; }
        [XmlIgnore]
        public abstract Encoding GetDefaultEncoding { get; }
        [XmlIgnore]
        public abstract RSCommOptions GetDefaultRSOptions { get; }
        #endregion // Abstract properties

        #region Protected abstract properties
        /// <summary>
        /// When true, Read looks for a device-status reply before it verifies the checksum; when
        /// false, it looks only after the checksum has been checked and removed.
        /// </summary>
        protected abstract bool StatusBeforeCheckSum { get; }
        #endregion // Protected abstract properties

        #region Abstract methods
        /// <summary>
        /// Fills data with one received packet. A TimeoutException thrown here becomes a Timeout
        /// result in Read.
        /// </summary>
        protected abstract void ReadPack( RawData data, Encoding encoding, IDictionary options );
        /// <summary>
        /// Sends data as it stands after Write has added any checksum.
        /// </summary>
        protected abstract void WritePack( RawData data, Encoding encoding, IDictionary options );
        public abstract string GetErrorMessage( int errorCode );
        public abstract bool IsDeviceStatus( RawData data, IDictionary options );
        public abstract IDeviceStatus ReadDeviceStatus( RawData data, Encoding encoding, IDictionary options );
        /// <summary>
        /// Turns the rows that the version order wrote into a DeviceVersion; GetDeviceVersion calls
        /// it only after that order succeeded.
        /// </summary>
        protected abstract DeviceVersion InternalGetDeviceVersion( List<IList<object>> values );
        #endregion // Abstract methods

        #region Virtual properties
        [XmlIgnore]
        public virtual Dictionary<string, Order> Orders { get; set; }
        #endregion // Virtual properties

        #region Properties

        #region Events
        public event OnProgressHandler OnProgress;
        public event OnStatusChangeHandler OnStatusChange;
        #endregion // Events

        #endregion // Properties

        #region Virtual propeties
        protected virtual string GetRemoteLoginOrder { get { return string.Empty; } }
        protected virtual string GetModeOrder { get { return string.Empty; } } 
        #endregion // Virtual properties

        #region Xml properties
        [XmlElement(ElementName = "Cache", IsNullable = true)]
        public FieldCache XmlCache
        {
            // Always serializes as a null element, and any value read back during deserialization
            // is discarded.
            get { return null; }
            set { }
        }

        [XmlArray(ElementName = "Orders")]
        public Order[] XmlOrders
        {
            get
            {
                // Copies the dictionary's values into an array in enumeration order, so XML
                // serialization writes one element per order.
                Order[] orders = new Order[Orders.Count];
                int i = 0;
                foreach (KeyValuePair<string, Order> pair in Orders)
                {
                    orders[i++] = pair.Value;
                }
                return orders;
            }
            set
            {
                // Adds or replaces each order under its Name. Orders that are already present and
                // not in the array stay in the dictionary.
                foreach (Order order in value)
                {
                    Orders[order.Name] = order;
                }
            }
        }
        #endregion // Xml properties

        #region Constructor
        protected Link()
        {
            // With this comparer, names such as "Abc" and "ABC" refer to the same order in
            // FindOrder and LoadOrders.
            this.Orders = new Dictionary<string, Order>(StringComparer.InvariantCultureIgnoreCase);
        } 
        #endregion // Constructor

        #region Virtual methods
        /// <summary>
        /// Parses the packet as a device-status reply and wraps it in a DeviceStatus result. Read
        /// returns this result instead of success.
        /// </summary>
        protected virtual CommResult ProcessDeviceStatus( RawData data, Encoding encoding, IDictionary options )
        {
            Log.Info("Read device status. Parsing");
            IDeviceStatus status = ReadDeviceStatus(data, encoding, options);
            Log.DebugFormat("Status = {0}", status);
            return CommResult.GetDeviceStatus(status);
        }

        public virtual CommResult Read(CommImp commImp, RawData data, Encoding encoding, IDictionary options, bool hasCheckSum)
        {
            if (commImp == null) throw new ArgumentNullException("commImp");
            if (data == null) throw new ArgumentNullException("data");
            if (encoding == null) throw new ArgumentNullException("encoding");


            Log.Info("Reading package");
            try
            {
                // Clears the buffer first so ReadPack starts from an empty buffer; otherwise the
                // bytes of an earlier packet would stay in it.
                data.Clear();
                ReadPack(data, encoding, options);
                Log.DebugFormat("Bytes in package {0}", data.Count);
            }
            catch (TimeoutException te)
            {
                Log.ErrorFormat("Timeout {0}", te);
                return CommResult.GetTimeout(te);
            }

            // Receive is reported only after a whole packet was read; a timeout returns before
            // this point.
            NotifyStatus(StatusEnum.Receive);
            if (StatusBeforeCheckSum)
            {
                if (IsDeviceStatus(data, options))
                {
                    return ProcessDeviceStatus(data, encoding, options);
                }
            }
            if (hasCheckSum)
            {
                Log.Info("Read data. Checking checksum");
                // The checksum is taken to be the last MaxLength bytes. For example, with Count 10
                // and MaxLength 2, index is 8 and bytes 8 and 9 are the checksum.
                int index = data.Count - CheckSum.RawField.MaxLength;
                // A packet shorter than the checksum field cannot hold one, so Read returns an
                // error result.
                if (index < 0)
                {
                    Log.Error("Checksum cannot be found");
                    return CommResult.GetError("Brak sumy kontrolnej.");
                }
                int oldIndex = data.Index;
                // IsValid is called with 0 and index while data.Index points at the start of the
                // checksum field.
                data.Index = index;
                if (!CheckSum.IsValid(data, 0, index, encoding))
                {
                    Log.Error("Invalid checksum");
                    return new CommResult(CommResultEnum.InvalidChecksum, null, null, null);
                }
                // On success the read position is restored, and Count is cut to index so callers
                // see only the payload without the checksum.
                data.Index = oldIndex;
                data.Count = index;
            }
            if (!StatusBeforeCheckSum)
            {
                if (IsDeviceStatus(data, options))
                {
                    return ProcessDeviceStatus(data, encoding, options);
                }
            }
            Log.InfoFormat("Read successful {0}", data.Count);
            return CommResult.GetSuccess();
        }

        public virtual void Write(CommImp commImp, RawData data, Encoding encoding, bool hasCheckSum, IDictionary options)
        {
            if (commImp == null) throw new ArgumentNullException("commImp");
            if (data == null) throw new ArgumentNullException("data");
            if (encoding == null) throw new ArgumentNullException("encoding");

            Log.Info("Writing package");

            if (hasCheckSum)
            {
                Log.Debug("Writing checksum");
                // The checksum is computed over bytes 0 to Count of data and is written into data
                // before WritePack sends it.
                CheckSum.WriteCheckSum(data, 0, data.Count, encoding);
            }
            // Send is reported before WritePack runs, so listeners see it even if the write then
            // throws.
            NotifyStatus(StatusEnum.Send);
            WritePack(data, encoding, options);
        }
        #endregion // Virtual methods

        #region Protected methods
        protected Order FindOrder(string name)
        {
            Order order = null;
            // Returns null for an unknown name instead of throwing. TryGetValue still throws on a
            // null name.
            Orders.TryGetValue(name, out order);
            return order;
        }

        protected CommResult LogAndWrap(Exception e, IDictionary options)
        {
            Log.Error(e);
            // The exchange count from the options is attached to the result, or -1 when it was
            // never set.
            return CommResult.GetException(e, GetExchanges(options));
        }
        protected CommResult LogAndWrap(Exception e, string message, IDictionary options)
        {
            Log.Error(e);
            return CommResult.GetException(message, e, GetExchanges(options));
        }
        protected void InitializeExecute()
        {
            // Runs at the start of every Execute, so a flag left from an earlier interrupt does
            // not turn the next closed connection into a user interrupt.
            IsInterrupted = false;
            commImp = null;
        }
        public virtual void RawWrite( CommImp commImp, byte[] buffer, int offset, int count )
        {
            // Send is reported before the bytes go out and Receive after they arrive, the same
            // order Write and Read use.
            NotifyStatus(StatusEnum.Send);
            commImp.Write(buffer, offset, count);
        }

        public virtual int RawRead( CommImp commImp, byte[] buffer, int offset, int count )
        {
            int read = commImp.ReadExactly(buffer, offset, count);
            NotifyStatus(StatusEnum.Receive);
            return read;
        } 
        #endregion // Protected methods

        #region Public methods
        public virtual CommResult WriteAndRead(CommImp commImp, RawData writeData, RawData readData, Encoding encoding, IDictionary options, bool hasWriteCheckSum, bool hasReadCheckSum)
        {
            // Makes up to MaxRetries attempts. If MaxRetries is zero or less, the loop never runs
            // and the method falls through to the exception result at the end.
            int maxRetries = commImp.Options.MaxRetries;
            for (int i = 1; i <= maxRetries; i++)
            {
                // WriteAttempt is stored so the subclass hooks can see which attempt is running.
                options[WriteAttemptOption] = i;
                // Unboxes the RetryMode that InnerExecute stored, so the options must already hold
                // that key. The packet is sent again on each attempt only in AfterError mode;
                // otherwise only attempt 1 writes and later attempts just read again. For example,
                // with MaxRetries 3 and another mode, attempts 2 and 3 only read.
                if (((RetryMode) options[RetryModeOption]) == RetryMode.AfterError || i == 1)
                {
                    Log.InfoFormat("Write attempt {0}", i);
                    // Write may add bytes such as a checksum. Restoring Count means each resend
                    // starts from the same payload and does not stack another checksum on top.
                    int dataCount = writeData.Count;
                    Write(commImp, writeData, encoding, hasWriteCheckSum, options );
                    writeData.Count = dataCount;
                }
                else
                {
                    Log.InfoFormat("Skip write attempt {0}", i);
                }

                Log.Debug("Reading in WriteAndRead");
                CommResult result = Read(commImp, readData, encoding, options, hasReadCheckSum);
                // A timeout or bad checksum is retried only while attempts remain. On the last
                // attempt it falls to the else branch and is returned. Any other result, success
                // included, is returned at once.
                if (result.Result == CommResultEnum.Timeout && i < maxRetries)
                {
                    Log.Warn("Timeout");
                    NotifyStatus(StatusEnum.Timeout, "Timeout");
                }
                else if (result.Result == CommResultEnum.InvalidChecksum && i < maxRetries)
                {
                    Log.Error("Invalid checksum");
                    NotifyStatus(StatusEnum.InvalidCheckSum, "Invalid checksum");
                }
                else
                {
                    Log.InfoFormat("Read {0}", result.Result);
                    return result;
                }
            }

            Log.Fatal("Invalid state");
            return CommResult.GetException(new InvalidOperationException());
        }

        public void NotifyStatus(StatusEnum status, string message)
        {
            // Raising an event with no subscribers is a no-op.
            if (OnStatusChange != null)
            {
                OnStatusChange(this, new StatusChangeEventArgs(status, message));
            }
        }

        public void NotifyStatus(StatusEnum status)
        {
            if (OnStatusChange != null)
            {
                OnStatusChange(this, new StatusChangeEventArgs(status));
            }
        }
        /// <summary>
        /// Sends progress through OnProgress with the exchange number, the values text and the
        /// direction; nothing happens when there are no subscribers.
        /// </summary>
        public void NotifyProgress( int exchange, string values, ProgressDirection direction )
        {
            if (OnProgress != null)
            {
                OnProgress(this, new ProgressEventArgs(exchange, values, direction));
            }
        }

        public virtual CommResult InnerExecute(Order order, IDataReader inputs, IDataWriter outputs, CommImp commImp, Encoding encoding, IDictionary options )
        {
            Log.DebugFormat("Set ReadTimeout multiplier = {0} RetryMode = {1}", order.ReadTimeoutMultiplier, order.RetryMode);
            // The base read timeout is scaled for each order, for example 1000 with multiplier 3
            // gives 3000. The scaled value is set on the open connection, not on the options.
            commImp.ReadTimeout = commImp.Options.ReadTimeout * order.ReadTimeoutMultiplier;
            // WriteAndRead reads this value to decide whether to resend the packet on each retry.
            options[RetryModeOption] = order.RetryMode;
            return order.Execute(this, inputs, outputs, commImp, encoding, options);
        }

        protected int GetExchanges(IDictionary options)
        {
            if (!options.Contains(ExchangesOption))
            {
                // -1 marks that no exchange count was recorded in the options.
                return -1;
            }
            return (int) options[ExchangesOption];
        }
        #region Execute
        public virtual CommResult Execute(Order order, IDataReader inputs, IDataWriter outputs, CommOptions commOptions, Encoding encoding, IDictionary options)
        {
            if (order == null)
                throw new ArgumentNullException("order");
            if (commOptions == null)
                throw new ArgumentNullException("commOptions");
            if (encoding == null)
                throw new ArgumentNullException("encoding");

            // Works on a copy, so the connection created below does not share the caller's options
            // object.
            commOptions = (CommOptions)commOptions.Clone();
            
            InitializeExecute();

            Log.InfoFormat("Executing order {0} options {1} link {2}", order, commOptions, Name);

            if (options == null)
            {
                // A null options argument is replaced by an empty dictionary, because InnerExecute
                // and WriteAndRead write keys into it.
                options = new System.Collections.Specialized.ListDictionary();
            }

            try
            {
                NotifyStatus(StatusEnum.BeginExecution, order.Description);
                // The connection goes into the commImp field, not a local variable, so
                // InterruptExecute can reach it while the order runs.
                commImp = commOptions.DefaultImplementation();
                commImp.Open();
                NotifyStatus(StatusEnum.Open);

                return InnerExecute(order, inputs, outputs, commImp, encoding, options);
            }
            catch (TimeoutException te)
            {
                Log.Error(te);
                return CommResult.GetTimeout(te, GetExchanges(options));
            }
            catch (ArgumentException ae)
            {
                return LogAndWrap(ae, "Nieprawidłowy parametr.", options);
            }
            catch (InvalidOperationException ioe)
            {
                return LogAndWrap(ioe, "Nieprawidłowa operacja.", options);
            }
            catch (CommClosedException cce)
            {
                // A CommClosedException counts as a user interrupt only when InterruptExecute set
                // the flag during this run; otherwise it is wrapped like any other error.
                if (IsInterrupted)
                {
                    NotifyStatus(StatusEnum.UserInterrupt);
                    Log.Warn("User interrupt");
                    return new CommResult(CommResultEnum.UserInterrupt, GetExchanges(options));
                }
                return LogAndWrap(cce, options);
            }
            catch (Exception ex)
            {
                return LogAndWrap(ex, options);
            }
            finally
            {
                // Always runs. It closes the connection only if it was created and is still open,
                // and reports Close only when it actually closed it.
                if (commImp != null)
                {
                    if (commImp.IsOpen)
                    {
                        commImp.Close();
                        NotifyStatus(StatusEnum.Close);
                    }
                }
            }
        }

        public override CommResult Execute(string order, IDataReader inputs, IDataWriter outputs, CommOptions commOptions, Encoding encoding, IDictionary options)
        {
            // Both null and empty names throw, before any lookup.
            if (String.IsNullOrEmpty(order))
                throw new ArgumentNullException("order");

            Order o = FindOrder(order);
            if (o == null)
            {
                Log.ErrorFormat("Order not found {0}", order);
                // An unknown name returns an error result instead of throwing, so no connection is
                // opened.
                return CommResult.GetError("Niepoprawny rozkaz.");
            }
            return Execute(o, inputs, outputs, commOptions, encoding, options);
        }
        #endregion // Execute

        public override void InterruptExecute()
        {
            // The flag is set before the connection is interrupted, so when Execute catches the
            // resulting CommClosedException it already sees the interrupt.
            IsInterrupted = true;

            if (commImp != null)
            {
                commImp.Interrupt();
            }
        }

        public override OrderType GetOrderType(string order)
        {
            if (String.IsNullOrEmpty(order))
                throw new ArgumentNullException("order");

            Order o = FindOrder(order);
            if (o == null)
            {
                Log.ErrorFormat("Order not found {0}", order);
                // Unknown names give OrderType.None instead of an exception.
                return OrderType.None;
            }
            return o.Type;
        }

        protected virtual CommResult RemoteLogin( string password )
        {
            // Returns an error result when no login order name is defined or no order is
            // registered under it.
            if (string.IsNullOrEmpty(GetRemoteLoginOrder) || FindOrder(GetRemoteLoginOrder) == null)
            {
                return CommResult.GetError("Logowanie zdalne nie jest obsugiwane");
            }

            try
            {
                var order = FindOrder( GetRemoteLoginOrder );
                // The password is passed as the only value of a single input row.
                var values = new List<IList<object>> { new List<object>{password} };
                Log.Info("Logowanie zdalne");
                // Uses the commImp field, so a connection must be stored there first, as
                // GetDeviceVersion does.
                var result = order.Execute(this, new ListDataAdapter(values), null, commImp, Encoding.UTF8, new System.Collections.Specialized.ListDictionary());
                Log.DebugFormat("Logowanie zdalne, status = {0}", result.ToString() );
                return result;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return CommResult.GetException("Błąd w trakcie logowania zdalnego", e);
            }
        }

        public override DeviceVersion GetDeviceVersion( CommImp commImp, Func<string> remoteLoginPasswordProvider)
        {
            if (commImp == null)
                throw new ArgumentNullException("commImp");

            // Stores the caller's connection in the field because RemoteLogin reads it from there.
            this.commImp = commImp;
            // The version order writes its output rows into this list through the ListDataAdapter,
            // and InternalGetDeviceVersion parses them.
            var values = new List<IList<object>>(1);
            try
            {
                var order = FindOrder(GetVersionOrder);
                if (order != null)
                {
                    var result = order.Execute(this, null,
                                               new ListDataAdapter(values), this.commImp, Encoding.UTF8,
                                               new System.Collections.Specialized.ListDictionary());

                    // A remote login is tried only when the order failed with a device status that
                    // reports remote login as active and a password provider was supplied.
                    if (!result.IsSuccess && remoteLoginPasswordProvider != null && result.Result == CommResultEnum.DeviceStatus && result.Status.IsRemoteLoginActive)
                    {
                        var password = remoteLoginPasswordProvider.Invoke();
                        // A null password from the provider stops the attempt and returns
                        // DeviceVersion.Unknown instead of null.
                        if (password == null)
                            return DeviceVersion.Unknown;

                        var loginResult = RemoteLogin(password);
                        if (!loginResult.IsSuccess)
                        {
                            Log.Error("Nie udało się zalogować zdalnie");
                            return DeviceVersion.Unknown;
                        }

                        // After a successful login the same order is run once more with the same
                        // values list.
                        result = order.Execute(this, null,
                                               new ListDataAdapter(values), this.commImp, Encoding.UTF8,
                                               new System.Collections.Specialized.ListDictionary());
                    }

                    if (result.IsSuccess)
                    {
                        return InternalGetDeviceVersion(values);
                    }
                }
                else
                {
                    Log.ErrorFormat("Unable to find {0}", GetVersionOrder);
                }
                // Returns null when the order is missing or still fails after the login path.
                return null;
            }
            catch (Exception e)
            {
                Log.Error(e);
                // Any exception is logged and returns null, the same as a failed order.
                return null;
            }
        }

        public override DeviceVersion GetDeviceMode( DeviceVersion originalVersion, CommImp commImp )
        {
            var values = new List<IList<object>>(1);
            try
            {
                var order = FindOrder(GetModeOrder);
                if (order != null)
                {
                    // Clears unread input from the connection before the mode order runs.
                    commImp.DiscardInBuffer();
                    var result = order.Execute(this, null,
                        new ListDataAdapter(values), commImp, Encoding.UTF8,
                        new System.Collections.Specialized.ListDictionary());

                    if (result.IsSuccess)
                    {
                        // The version passed in is combined with the mode rows. The base
                        // implementation returns the version unchanged.
                        return InternalGetDeviceVersionAndMode(originalVersion, values);
                    }
                }
                else
                {
                    Log.ErrorFormat("Unable to find {0}", GetModeOrder);
                }
                return null;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return null;
            }
        }

        protected virtual DeviceVersion InternalGetDeviceVersionAndMode( DeviceVersion deviceVersion, List<IList<object>> values )
        {
            return deviceVersion;
        }
        #endregion // Public methods

        #region Object overrides
        public override int GetHashCode()
        {
            // Combines the name's hash with the dictionary's reference hash, so two links with
            // equal but separate order dictionaries usually hash differently.
            return Name.GetHashCode() ^ Orders.GetHashCode();
        } 
        #endregion // Object overrides

        #region ICloneable Members
        public virtual object Clone()
        {
            // MemberwiseClone is shallow: the clone shares the Orders dictionary and the commImp
            // reference with the original.
            Link clone = (Link)MemberwiseClone();
            // Subscribers of the original link are detached from the clone, so events raised by
            // the clone do not reach them.
            clone.OnProgress = null;
            clone.OnStatusChange = null;
            return clone;
        }
        #endregion // ICloneable Members

        #region Static methods
        protected void LoadOrders(Link source, bool overwrite)
        {
            foreach (KeyValuePair<string, Order> keyValuePair in source.Orders)
            {
                // Copies each source order whose name is missing here, or every source order when
                // overwrite is true. The Order objects are shared, not copied.
                if (!Orders.ContainsKey(keyValuePair.Key) | overwrite)
                {
                    Orders[keyValuePair.Key] = keyValuePair.Value;
                }
            }
        }

        protected void DeleteOrders( params string[] orders )
        {
            foreach (string order in orders)
            {
                // Names that are not present are skipped without error.
                if (Orders.ContainsKey(order))
                {
                    Orders.Remove(order);
                }
            }
        }

        protected static Link LoadLinkFromEmbeededResource(string resourceName, Type concreteLinkType)
        {
            return LoadLinkFromEmbeededResource(resourceName, concreteLinkType, XmlLinkSerializerFactory.Instance.GetSerializer(typeof(Link), concreteLinkType.Assembly));
        }

        /// <summary>
        /// A comma-separated list, listed from the base model up, is read in turn into the link of
        /// the last resource; a later resource's orders take the place of an earlier one's.
        /// </summary>
        protected static Link LoadLinkFromEmbeededResource(string resourceName, Type concreteLinkType, XmlSerializer serializer)
        {
            Link link = null;
            // With "A, B", A is loaded first. Then B is loaded and takes A's orders only for names
            // B lacks, and B is returned as a Link of the type deserialized from B.
            foreach (string name in resourceName.Split(','))
            {
                Link next = LoadLinkFromSingleResource(name.Trim(), concreteLinkType, serializer);
                if (link != null)
                    next.LoadOrders(link, false);
                link = next;
            }
            return link;
        }

        private static Link LoadLinkFromSingleResource(string resourceName, Type concreteLinkType, XmlSerializer serializer)
        {
            Assembly assembly = concreteLinkType.Assembly;
            using (Stream stream = ResourceStreamLoader.GetManifestResourceStream(assembly, concreteLinkType, resourceName))
            {
                // A missing resource throws FileNotFoundException, which stops the whole
                // comma-separated load.
                if (stream == null)
                {
                    Log.ErrorFormat("Resource {0} not found in {1}", resourceName, concreteLinkType.Name);
                    throw new FileNotFoundException("Nie mogę odnaleźć pliku.",resourceName);
                }
                return LoadLinkFromFile(serializer, stream);
            }
        }

        protected static Link LoadLinkFromFile(XmlSerializer serializer, Stream stream)
        {
            Log.DebugFormat("Start deserializing", new object[0]);
            // Deserializes the link from the stream. The using block in LoadLinkFromSingleResource
            // disposes the stream afterwards.
            var link = (Link)serializer.Deserialize(stream);
            Log.DebugFormat("Link {0} deserialized", link.Name);
            return link;
        }

        public static Link CreateLink(Type linkType)
        {
            Log.DebugFormat("Creating link {0}", linkType.Name);
            if (!IsValidLinkType(linkType))
            {
                Log.ErrorFormat("Invalid link type {0}", linkType.Name);
                return null;
            }
            try
            {
                // Looks up a public method named Create with no parameters on the type. It is
                // invoked with no target, so only a static one succeeds; any failure returns null.
                var method = linkType.GetMethod("Create", Type.EmptyTypes);
                if (method != null)
                {
                    return (Link)method.Invoke(null, new object[0]);
                }
                Log.ErrorFormat("Could not create link {0}", linkType.Name);
                return null;
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Could not create link {0}", linkType.Name);
                Log.Error(ex);
                return null;
            }
        }

        protected static Link CreateBaseLink(Type concreteLinkType)
        {
            // Uses the direct base type. If that base is abstract or not a Link, IsValidLinkType
            // rejects it and the result is null.
            return Link.CreateLink(concreteLinkType.BaseType);
        }

        public static bool IsValidLinkType(Type type)
        {
            return type != null && type.IsClass && !type.IsAbstract && typeof(Link).IsAssignableFrom(type);
        }

        protected static Link LoadLinkFromBaseAndResource(string resourceName, Type concreteLinkType)
        {
            return LoadLinkFromBaseAndResource(resourceName, concreteLinkType, XmlLinkSerializerFactory.Instance.GetSerializer(typeof(Link), concreteLinkType.Assembly));
        }

        protected static Link LoadLinkFromBaseAndResource(string resourceName, Type concreteLinkType, XmlSerializer serializer)
        {
            var baseLink = CreateBaseLink(concreteLinkType);
            var link = LoadLinkFromEmbeededResource(resourceName, concreteLinkType, serializer);
            if (baseLink != null && link != null)
            {
                // The base type's orders fill only names the resources did not define, so resource
                // orders win.
                link.LoadOrders(baseLink, false);
            }
            return link;
        }
        #endregion // Static methods
    }

    public class StatusChangeEventArgs : EventArgs
    {
        public readonly StatusEnum Status;
        public readonly string Message;

        /// <summary>
        /// The single-argument form uses an empty message.
        /// </summary>
        public StatusChangeEventArgs(StatusEnum status )
            : this(status, string.Empty )
        {
        }
        public StatusChangeEventArgs(StatusEnum status, string message )
        {
            Status = status;
            // A null message is stored as empty, so listeners never receive null.
            Message = message ?? string.Empty;
        }
    }
}
