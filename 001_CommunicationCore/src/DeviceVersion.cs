/*
 * Describes a device by type, name, major and minor version, build and protocol version, with
 * value equality and ordering over those fields. RecognizeDevice opens a port with short discovery
 * settings and asks each supported link to identify the device. Each answer is matched against the
 * devices that LinkFactory.Instance registers, and if the match has modes, the link is asked for
 * the mode too. Both RecognizeDevice and FindRegisteredDeviceVersion rely on LinkFactory.Instance
 * for the supported links and registered devices.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Communication.Core
{
    public class DeviceVersion
    {
        /// <summary>
        /// RecognizeDevice treats this as a sentinel that stops the whole search. The comparison is
        /// by value, so any link result with the same fields also matches it.
        /// </summary>
        public static readonly DeviceVersion Unknown = new DeviceVersion("Unknown",Communication.Core.DeviceType.ECR,"UNK", 0, 0, 0);

        /// <summary>
        /// These discovery settings replace the caller's retry, timeout and handshake values only
        /// while RecognizeDevice probes the port.
        /// </summary>
        protected const int DISCOVERY_MAX_RETRIES = 1;
        protected const int DISCOVERY_WRITE_TIMEOUT = 200;
        protected const int DISCOVERY_READ_TIMEOUT = 800;
        protected const Handshake DISCOVERY_HANDSHAKE = Handshake.RequestToSend;
        
        protected static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private DeviceType deviceType;
        private string name;
        private int majorVersion;
        private int minorVersion;
        private int build;
        private string displayName;
        private int protocolVersion;
        private bool hasModes;
        
        public DeviceType DeviceType { get { return deviceType; }}
        public string Name { get { return name; } }
        public int MajorVersion { get { return majorVersion; } }
        public int MinorVersion { get { return minorVersion; } }
        public int Build { get { return build; } }
        public string DisplayName { get { return displayName; } }
        public int ProtocolVersion { get { return protocolVersion; } }
        public bool HasModes { get { return hasModes; } }

        public DeviceVersion(string displayName, DeviceType deviceType, string name, int majorVersion, int minorVersion) : this(displayName, deviceType, name, majorVersion, minorVersion, 0) {}
        public DeviceVersion(string displayName, DeviceType deviceType, string name, int majorVersion, int minorVersion, int build) : this(displayName, deviceType, name, majorVersion, minorVersion, build, 0, false) {}
        public DeviceVersion(string displayName, DeviceType deviceType, string name, int majorVersion, int minorVersion, int build, bool hasModes ) : this(displayName, deviceType, name, majorVersion, minorVersion, build, 0, hasModes) { }
        public DeviceVersion(string displayName, DeviceType deviceType, string name, int majorVersion, int minorVersion, int build, int protocolVersion) : this(displayName, deviceType, name, majorVersion, minorVersion, build, protocolVersion, false) { }
        /// <summary>
        /// Name and display name are trimmed and upper-cased, so " abc " and "ABC" compare equal; a
        /// null for either throws. The shorter constructors pass 0 for build and protocol version
        /// and false for hasModes.
        /// </summary>
        public DeviceVersion(string displayName, DeviceType deviceType, string name, int majorVersion, int minorVersion, int build, int protocolVersion, bool hasModes)
        {
            this.displayName = displayName.Trim().ToUpperInvariant();
            this.deviceType = deviceType;
            this.name = name.Trim().ToUpperInvariant();
            this.majorVersion = majorVersion;
            this.minorVersion = minorVersion;
            this.build = build;
            this.protocolVersion = protocolVersion;
            this.hasModes = hasModes;
        }

        /// <summary>
        /// Uses the same fields as Equals and leaves out displayName and hasModes, so equal
        /// instances always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return deviceType.GetHashCode() ^ 
                name.GetHashCode() ^ 
                majorVersion.GetHashCode() ^ 
                minorVersion.GetHashCode() ^ 
                build.GetHashCode() ^
                protocolVersion.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            DeviceVersion dv = obj as DeviceVersion;
            if ((object)dv == null)
            {
                return false;
            }
            else
            {
                // Display name and hasModes are not compared, so a detected version can equal a
                // registered one that carries different values for them.
                return  deviceType == dv.deviceType && 
                        name == dv.name && 
                        majorVersion == dv.majorVersion && 
                        minorVersion == dv.minorVersion &&
                        build == dv.build &&
                        protocolVersion == dv.protocolVersion;
            }
        }

        public bool Equals(DeviceVersion p)
        {
            if ((object)p == null)
            {
                return false;
            }

            return 
                deviceType == p.deviceType &&
                name == p.name &&
                majorVersion == p.majorVersion &&
                minorVersion == p.minorVersion &&
                build == p.build &&
                protocolVersion == p.protocolVersion;
        }

        public override String ToString()
        {
            return DisplayName;
        }

        public static bool operator ==(DeviceVersion d1, DeviceVersion d2)
        {
            return (object)d1 == null ? (object)d2 == null : d1.Equals(d2);
        }

        public static bool operator !=(DeviceVersion d1, DeviceVersion d2)
        {
            return !(d1 == d2);
        }

        /// <summary>
        /// Null sorts before any instance, and two nulls are not less than each other. Fields are
        /// compared in the order type, name, major, minor, build, protocol. For example, ECR "ABC"
        /// 1.2.9 is less than ECR "ABC" 1.3.0 because minor 2 &lt; 3, and build is never reached.
        /// </summary>
        public static bool operator <(DeviceVersion d1, DeviceVersion d2)
        {
            if (d2 == null) return false;
            if (d1 == null) return true;

            if (d1.DeviceType == d2.DeviceType)
            {
                if (d1.Name == d2.Name)
                {
                    if (d1.MajorVersion == d2.MajorVersion)
                    {
                        if (d1.MinorVersion == d2.MinorVersion)
                        {
                            if (d1.Build == d2.Build)
                            {
                                return d1.ProtocolVersion < d2.ProtocolVersion;
                            }
                            return d1.Build < d2.Build;
                        }
                        return d1.MinorVersion < d2.MinorVersion;
                    }
                    return d1.MajorVersion < d2.MajorVersion;
                }
                return d1.Name.CompareTo(d2.Name) < 0;
            }
            return d1.DeviceType < d2.DeviceType;
        }

        public static bool operator >(DeviceVersion d1, DeviceVersion d2)
        {
            // Rewritten as d2 < d1 so both operators share one ordering. The inequality check
            // makes equal values false.
            return (d1 != d2) && (d2 < d1);
        }

        /// <summary>
        /// Returns the registered version, or the registered mode version if the device has modes.
        /// Returns null when no link recognizes the device, when a link reports Unknown, or when
        /// any exception is thrown.
        /// </summary>
        public static DeviceVersion RecognizeDevice(CommOptions commOptions, Func<string> remoteLoginPasswordProvider )
        {
            if (commOptions == null)
            {
                throw new ArgumentNullException("commOptions");
            }

            Log.Info("Recognizing device");
            // Keyed by GetVersionProtocol, so a later link with the same key replaces an earlier
            // one and each protocol is probed once.
            var allLinks = new Dictionary<int, Link>();
            foreach (var le in LinkFactory.Instance.GetSupportedLinks())
            {
                allLinks[le.GetVersionProtocol] = le;
            }

            // The discovery settings go on the result of Clone, not on the commOptions argument
            // itself.
            var discoveryCommOptions = (CommOptions)commOptions.Clone();
            discoveryCommOptions.MaxRetries = DISCOVERY_MAX_RETRIES;
            discoveryCommOptions.ReadTimeout = DISCOVERY_READ_TIMEOUT;
            discoveryCommOptions.WriteTimeout = DISCOVERY_WRITE_TIMEOUT;
            if (discoveryCommOptions is RSCommOptions)
            {
                ((RSCommOptions)discoveryCommOptions).Handshake = DISCOVERY_HANDSHAKE;
            }
            CommImp commImp = null;
            try
            {
                Log.DebugFormat("Create and open port", discoveryCommOptions);
                commImp = discoveryCommOptions.DefaultImplementation();
                commImp.Open();
                foreach (var p in allLinks)
                {
                    var l = p.Value;
                    Log.DebugFormat("Checking with link {0}", l);
                    // Drops bytes left over from the previous link's probe, so this link does not
                    // read them as its reply.
                    commImp.DiscardInBuffer();
                    var d = l.GetDeviceVersion(commImp, remoteLoginPasswordProvider);

                    if (d != null)
                    {
                        Log.InfoFormat("Device recognized by link {0}", d);
                    }
                    
                    // Unknown means the device answered but the search must stop, while null only
                    // moves on to the next link.
                    if (d == DeviceVersion.Unknown)
                    {
                        Log.Info("Recognizing of device aborted");
                        return null;
                    }
                    // A null d passes through here unchanged, because no registered device equals
                    // null. The loop then tries the next link.
                    d = FindRegisteredDeviceVersion(d);
                    if (d != null)
                    {
                        Log.InfoFormat("Device is registered as {0}", d);
                        if (!d.HasModes)
                        {
                            return d;
                        }
                        else
                        {
                            // The mode is queried on the same open port, and the result is looked
                            // up again among the registered devices. If no mode is found, the base
                            // version is returned instead.
                            DeviceVersion dm = l.GetDeviceMode(d, commImp);
                            dm = FindRegisteredDeviceVersion(dm);
                            if (dm == null)
                            {
                                Log.WarnFormat("Device mode not found for: {0}", d);
                                return d;
                            }
                            else
                            {
                                Log.InfoFormat("Device and mode is registered as {0}", dm);
                                return dm;
                            }
                        }
                    }
                }
                Log.Info("Device not recognized");
                return null;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return null;
            }
            finally
            {
                // Closes the port on every exit path, including the early returns and the catch.
                if (commImp != null && commImp.IsOpen)
                {
                    commImp.Close();
                }
            }
        }

        /// <summary>
        /// Returns the registered instance rather than the argument, so its display name and
        /// hasModes come from the registry. For example, a detected version with hasModes false
        /// that equals a registered entry with hasModes true comes back with true. Without a match
        /// the result is null.
        /// </summary>
        public static DeviceVersion FindRegisteredDeviceVersion(DeviceVersion deviceVersion)
        {
            foreach (var dv in LinkFactory.Instance.GetSupportedDevices())
            {
                if (dv == deviceVersion)
                {
                    return dv;
                }
            }
            return null;
        }
    }
}
