/*
 * Sends and fetches files over FTP with one synchronous FtpWebRequest per call, built from the
 * stored server address, port and credentials. The Upload overloads all funnel into the Stream
 * version, which copies data in 2048 byte chunks. Download copies the server's response into a
 * stream the caller supplies. Both close the stream they were given whether the transfer succeeds
 * or throws, and report failure only by exception.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace zalreRex.ComponentLibrary.Net {

    public class FtpClient {

        public event EventHandler<transferFinishedEventArgs> transferFinished;
        public event EventHandler<progressChangedEventArgs> progressChanged;

        private string m_serverUrl = string.Empty;
        /// <summary>
        /// Defaults to 21, the standard FTP control port; it is written into every request URL.
        /// </summary>
        private int m_serverPort = 21;
        private string m_userName = string.Empty;
        private string m_password = string.Empty;

        private BackgroundWorker m_bgwDownload = new BackgroundWorker();
        private BackgroundWorker m_bgwUpload = new BackgroundWorker();

        public FtpClient() {

        }

        public FtpClient(string serverUrl) {
            this.m_serverUrl = serverUrl;
        }

        public FtpClient(string serverUrl, string Username, string Password)
            : this(serverUrl) {
            this.m_userName = Username;
            this.m_password = Password;
        }

        public string serverUrl {
            get { return m_serverUrl; }
            set { m_serverUrl = value; }
        }

        public int serverPort {
            get { return m_serverPort; }
            set { m_serverPort = value; }
        }

        public string Username {
            get { return m_userName; }
            set { m_userName = value; }
        }

        public string Password {
            get { return m_password; }
            set { m_password = value; }
        }

        public bool Upload(string filename, string destinationFilename) {
            // The Stream overload closes this file stream in its finally block, and disposing it
            // again here is harmless.
            using (FileStream _fs = File.OpenRead(filename)) {
                return this.Upload(_fs, destinationFilename);
            }
        }

        public bool Upload(byte[] Data, string destinationFilename) {
            using (MemoryStream _ms = new MemoryStream(Data)) {
                return this.Upload(_ms, destinationFilename);
            }
        }

        public bool Upload(Stream streamData, string destinationFilename) {
            FtpWebRequest _srq = (FtpWebRequest)WebRequest.Create(string.Format("{0}:{1}/{2}", m_serverUrl,
                                                                                               m_serverPort,
                                                                                               destinationFilename));
            _srq.Credentials = new NetworkCredential(m_userName, m_password);
            _srq.Method = WebRequestMethods.Ftp.UploadFile;
            _srq.UseBinary = true;

            byte[] _buffer = new byte[2048];
            int _retVal;

            try {
                using (Stream requestStream = _srq.GetRequestStream()) {
                    // The loop writes before testing, so the last pass writes zero bytes once Read
                    // reports the end. Reading starts at the stream's current position, not
                    // necessarily its start.
                    do {
                        _retVal = streamData.Read(_buffer, 0, _buffer.Length);
                        requestStream.Write(_buffer, 0, _retVal);

                    } while (_retVal > 0);

                    requestStream.Close();
                }
            } finally {
                // The caller's stream is closed even when the request fails, so it cannot be
                // reused afterwards.
                streamData.Close();
            }

            return true;
        }

        public bool Download(Stream targetStream, string filename) {
            FtpWebRequest _srq = (FtpWebRequest)WebRequest.Create(string.Format("{0}:{1}/{2}", m_serverUrl,
                                                                                               m_serverPort,
                                                                                               filename));
            _srq.Credentials = new NetworkCredential(m_userName, m_password);
            _srq.Method = WebRequestMethods.Ftp.DownloadFile;
            _srq.UseBinary = true;

            try {
                using (FtpWebResponse _srp = (FtpWebResponse)_srq.GetResponse()) {
                    using (Stream _srpStream = _srp.GetResponseStream()) {
                        byte[] _buffer = new byte[2048];
                        int _readCount = 0;

                        // Copies until Read returns 0 at the end of the server's data. The return
                        // inside the using blocks still runs the finally that closes targetStream.
                        do {
                            _readCount = _srpStream.Read(_buffer, 0, _buffer.Length);
                            targetStream.Write(_buffer, 0, _readCount);
                        } while (_readCount != 0);

                        return true;
                    }
                }
            } finally {
                targetStream.Close();
            }
        }

    }

}
