/*
 * Abstract base for communication settings: it holds a read timeout, a write timeout and a retry
 * count, with defaults of 5000, 2000 and 5. Subclasses decide how to clone and which CommImp is
 * the default. The setters store any value without range checks.
 */
namespace Communication.Core {

    #region [ Using Directives ]
    using System;
    #endregion

    public abstract class CommOptions: ICloneable {
        private Int32 readTimeout = 5000;
        private Int32 writeTimeout = 2000;
        private Int32 maxRetries = 5;

        public abstract CommImp DefaultImplementation();

        public abstract object Clone();

        public Int32 ReadTimeout {
            get {
                return this.readTimeout;
            }
            set {
                this.readTimeout = value;
            }
        }

        public Int32 WriteTimeout {
            get {
                return this.writeTimeout;
            }
            set {
                this.writeTimeout = value;
            }
        }

        public Int32 MaxRetries {
            get {
                return this.maxRetries;
            }
            set {
                this.maxRetries = value;
            }
        }
    }
}
