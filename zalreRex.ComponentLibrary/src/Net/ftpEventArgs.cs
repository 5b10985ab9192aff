/*
 * Carries data for the FTP client's two events. One holds progress byte counts, a percentage and
 * an optional caller object. The other holds the exception of a finished transfer.
 */
using System;

namespace zalreRex.ComponentLibrary.Net {
    public class progressChangedEventArgs : EventArgs {

        private long m_bytesReceived = 0;
        private long m_bytesTotal = 0;
        private int m_percentDone = 0;
        private object m_userState = null;

        public progressChangedEventArgs() : base() {}

        public progressChangedEventArgs(long bReceived, long bTotal, int progressPercentage)
            : base() {
            this.m_bytesReceived = bReceived;
            this.m_bytesTotal = bTotal;
            this.m_percentDone = progressPercentage;
        }
        
        /// <summary>
        /// Sets only the percentage; both byte counts stay 0.
        /// </summary>
        public progressChangedEventArgs(int progressPercentage)
            : this(0, 0, progressPercentage) { }

        public long bytesReceived {
            get { return m_bytesReceived; }
            set { m_bytesReceived = value; }
        }

        public long bytesTotal {
            get { return m_bytesTotal; }
            set { m_bytesTotal = value; }
        }

        public int percentDone {
            get { return m_percentDone; }
            set { m_percentDone = value; }
        }

        public object userState {
            get { return m_userState; }
            set { m_userState = value; }
        }

    }

    public class transferFinishedEventArgs : EventArgs {

        private Exception m_exception = null;

        public transferFinishedEventArgs() : base() { }

        /// <summary>
        /// The exception stays null when the parameterless constructor is used. There is no setter,
        /// so it is fixed once constructed.
        /// </summary>
        public transferFinishedEventArgs(Exception FtpError) { this.m_exception = FtpError; }

        public Exception Exception { get { return this.m_exception; } }
    }

}
