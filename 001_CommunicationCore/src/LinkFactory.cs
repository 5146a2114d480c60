namespace Communication.Core {

    #region [ Using Directives ]

    // System
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    // Log4Net
    using log4net;

    #endregion

    /// <summary>
    /// Creates Link instances.
    /// </summary>
    public class LinkFactory {

        #region [ Static ]

        private static LinkFactory instance = null;
        private static readonly object instanceLock = new object();
        /// <summary>
        /// Logger named after this class, resolved through reflection at type load.
        /// </summary>
        protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //--------------------------------------
        //--------------------------------------
        public static LinkFactory Instance {
            // Lazy creation under a lock; the factory is published only once its scan is done.
            get {
                lock (instanceLock) {
                    if (instance == null) {
                        LinkFactory factory = new LinkFactory();
                        factory.PopulateLinks();
                        instance = factory;
                    }
                }

                return instance;
            }
        }

        #endregion

        private readonly Dictionary<DeviceVersion, Link> _links = new Dictionary<DeviceVersion, Link>();

        /// <summary>
        /// Initialize a new instance of the <see cref="LinkFactory"/> class.
        /// </summary>
        /// <remarks>LinkFactory is a singleton, use <seealso cref="Instance"/> to acquire a valid reference.</remarks>
        private LinkFactory() { }

        //--------------------------------------
        /// <summary>
        /// Scans the application base directory for link types.
        /// </summary>
        protected void PopulateLinks() {
            List<Type> linkTypes = new List<Type>();

            // Only top-level files in the application base directory whose names match
            // Communication.*.dll are scanned.
            foreach (String file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Communication.*.dll", SearchOption.TopDirectoryOnly)) {
                Log.DebugFormat("Scanning file {0}", file);

                // A file that fails to load or list its types is logged and skipped, so one broken
                // assembly does not stop the rest of the scan.
                try {
                    foreach (Type t in Assembly.LoadFile(file).GetTypes()) {
                        if (Link.IsValidLinkType(t)) {
                            Log.InfoFormat("Adding {0}", t.Name);
                            linkTypes.Add(t);
                        }
                    }
                }
                catch (Exception ex) {
                    Log.Error(ex);
                }
            }

            if (linkTypes.Count == 0)
                return;

            foreach (Type t in linkTypes) {
                Log.InfoFormat("Creating {0}", t.Name);
                Link link = Link.CreateLink(t);
                if (link != null) {
                    Log.Debug(link.SupportedDevices);
                    // Each supported version maps to one link; when two links claim the same
                    // version, the one created later replaces the earlier.
                    foreach (DeviceVersion dev in link.SupportedDevices) {
                        _links[dev] = link;
                    }
                }
                else {
                    Log.ErrorFormat("Could not create link {0}", t.Name);
                }
            }
        }

        /// <summary>
        /// Gets all device versions that are supported.
        /// </summary>
        /// <returns></returns>
        public List<DeviceVersion> GetSupportedDevices() {
            return _links.Keys.ToList();
        }

        public List<Link> GetSupportedLinks() {
            // Several versions can share one link instance, so the values are deduplicated through
            // a set.
            return new HashSet<Link>(_links.Values).ToList();
        }

        /// <summary>
        /// Create a link based on the specified device.
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><paramref name="device"/> is <b>null</b>.</exception>
        public Link CreateLink(DeviceVersion device) {
            if (device == null)
                throw new ArgumentNullException("device");

            Link link;

            // Returns the shared instance built during the scan, not a new link; an unknown
            // version gives null rather than an exception.
            if (this._links.TryGetValue(device, out link))
                return link;

            // Not Found
            return null;
        }
    }
}
