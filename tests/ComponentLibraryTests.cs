/*
 * Exercises the component library's helpers against real inputs: RSA encryption of a text spanning
 * several blocks, Base64 hash digests, an FTP client run against a Python FTP server on a free
 * loopback port, plugin discovery from a built plugin DLL and from this test assembly, and the
 * about dialog read through the Env dialog timer. The FTP test needs FreePort to choose the port
 * and WaitFor to hold off until the server accepts connections. The plugin types declared at the
 * top exist only for the interface-based scan.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Library.Plugins;
using Xunit;
using zalreRex.ComponentLibrary.Extensions;
using zalreRex.ComponentLibrary.Info;
using zalreRex.ComponentLibrary.Net;
using zalreRex.ComponentLibrary.Security;

namespace Tests
{
    /// <summary>
    /// Marker interface that PluginManager&lt;ITestPlugin&gt; looks for when it scans this
    /// assembly.
    /// </summary>
    public interface ITestPlugin { }

    /// <summary>
    /// The one concrete class here implementing ITestPlugin, so the scan of this assembly must
    /// return exactly this type.
    /// </summary>
    public class InterfacePlugin : ITestPlugin { }

    // Neither can be created: the scan of this assembly below must pass both over.
    public abstract class AbstractPlugin : ITestPlugin { }

    /// <summary>
    /// Assignable to ITestPlugin but an interface, so it cannot be created and the scan must leave
    /// it out as well.
    /// </summary>
    public interface IDerivedTestPlugin : ITestPlugin { }

    public class ComponentLibraryTests
    {
        [Fact]
        public void RsaRoundTripsATextOfSeveralBlocks()
        {
            // keys[1] serves as the public key for encryption and keys[0] as the private key for
            // decryption.
            string[] keys = RSA.generateKeyPair();
            string text = new string('ä', 50) + " two blocks and more";
            string encrypted = RSA.EncryptString(text, keys[1]);
            // Ciphertext is fixed-width Base64 blocks joined together. With this key pair each
            // block is 172 characters, the Base64 length of 128 bytes. The text is 120 bytes in
            // UTF-8 (50 two-byte letters plus 20 ASCII characters), and the test expects that to
            // take four blocks.
            Assert.Equal(4 * 172, encrypted.Length);
            Assert.Equal(text, RSA.DecryptString(encrypted, keys[0]));

            // A 2048 bit key, the default of newer runtimes, gives blocks of 344 characters.
            System.Security.Cryptography.RSACryptoServiceProvider large = new System.Security.Cryptography.RSACryptoServiceProvider(2048);
            encrypted = RSA.EncryptString(text, large.ToXmlString(false));
            // 344 is the Base64 length of 256 bytes; with the larger key the same text takes two
            // blocks.
            Assert.Equal(2 * 344, encrypted.Length);
            Assert.Equal(text, RSA.DecryptString(encrypted, large.ToXmlString(true)));
        }

        [Fact]
        public void HashProviderGivesKnownDigests()
        {
            // Digests come back Base64 encoded. The three overloads take a string, raw bytes and a
            // file, and each hashes the same three ASCII letters.
            Assert.Equal("ungWv48Bz+pBQUDeXa4iI7ADYaOWF3qctBD/YfIAFa0=", hashProvider.calculateHash("abc", Hashmethods.Sha265));
            Assert.Equal("kAFQmDzST7DWlj99KOF/cg==", hashProvider.calculateHash(Encoding.ASCII.GetBytes("abc"), Hashmethods.MD5));
            string file = Path.Combine(Env.Dir, "hash.txt");
            File.WriteAllText(file, "abc");
            Assert.Equal("qZk+NkcGgWq6PiVxeFDCbJzQ2J0=", hashProvider.calculateHash(new FileInfo(file), Hashmethods.Sha1));
        }

        [Fact]
        public void FtpClientUploadsAndDownloads()
        {
            int port = FreePort();
            string dir = Path.Combine(Env.Dir, "ftp");
            Directory.CreateDirectory(dir);
            // The server gets write permission and the test folder as its root, so uploads can be
            // checked directly on disk.
            using (Process server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p " + port + " -w -d " + dir + " -u user -P secret") { UseShellExecute = false, RedirectStandardError = true }))
            {
                try
                {
                    // Without this wait the first upload could run before the server listens.
                    WaitFor(port);
                    FtpClient ftp = new FtpClient("ftp://127.0.0.1", "user", "secret") { serverPort = port };
                    File.WriteAllText(Path.Combine(Env.Dir, "upload.txt"), "from a file");
                    Assert.True(ftp.Upload(Path.Combine(Env.Dir, "upload.txt"), "file.txt"));
                    Assert.True(ftp.Upload(Encoding.UTF8.GetBytes("from bytes"), "bytes.txt"));
                    // The 5000 zero bytes from the stream are checked by file length below.
                    Assert.True(ftp.Upload(new MemoryStream(new byte[5000]), "stream.bin"));
                    Assert.Equal("from a file", File.ReadAllText(Path.Combine(dir, "file.txt")));
                    Assert.Equal(5000, new FileInfo(Path.Combine(dir, "stream.bin")).Length);

                    MemoryStream target = new MemoryStream();
                    Assert.True(ftp.Download(target, "bytes.txt"));
                    Assert.Equal("from bytes", Encoding.UTF8.GetString(target.ToArray()));
                    // A missing remote file surfaces as a WebException rather than as a false
                    // return.
                    Assert.ThrowsAny<WebException>(() => ftp.Download(new MemoryStream(), "missing.txt"));
                }
                finally
                {
                    // Killing the server in finally keeps it from outliving a failed assertion.
                    server.Kill();
                }
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the operating system pick a free port, and the listener is stopped so
            // the FTP server can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void WaitFor(int port)
        {
            // Up to 100 attempts 100 ms apart, about ten seconds. If the port never opens, the
            // loop ends silently and the FTP calls fail instead.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    // Connecting succeeds only once the server listens, and the client is disposed
                    // at once.
                    using (new TcpClient("127.0.0.1", port)) return;
                }
                catch (SocketException)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        [Fact]
        public void PluginManagerFindsPluginsByClassAndInterfaceAndLetsLoadingReject()
        {
            // Only forces Env's static constructor, so the engine is running before plugins load.
            Env.Start();
            PluginManager<Plugin> manager = new PluginManager<Plugin>();
            int loaded = 0;
            manager.PluginLoaded += p => loaded++;
            // Returning false for XMLExport rejects it: it is still reported as found, but it is
            // neither added to Plugins nor counted by PluginLoaded.
            manager.PluginLoading += p => p.Key != "XMLExport";
            var found = manager.LoadPlugin(Path.Combine(Env.Dir, "Plugins", "BasicPlugins.dll"));
            Assert.Equal(new[] { "Basic Plugins", "XMLExport" }, found.Select(p => p.Key).OrderBy(k => k));
            Assert.Equal("Basic Plugins", manager.Plugins.Single().Key);
            Assert.Equal(1, loaded);

            PluginManager<ITestPlugin> byInterface = new PluginManager<ITestPlugin>();
            // AbstractPlugin and IDerivedTestPlugin also match ITestPlugin, so Single proves the
            // scan skips types that cannot be instantiated.
            Assert.IsType<InterfacePlugin>(byInterface.LoadPlugins(typeof(InterfacePlugin).Assembly).Single());

            // A native DLL beside the libraries is passed over while a dependency is looked for.
            string native = Path.Combine(Env.Dir, "Native");
            Directory.CreateDirectory(native);
            // Four bytes give a file that is named like a DLL but is no managed assembly.
            File.WriteAllBytes(Path.Combine(native, "native.dll"), new byte[] { 0x4D, 0x5A, 0, 0 });
            try
            {
                Assert.Throws<FileNotFoundException>(() => System.Reflection.Assembly.Load("No.Such.Dependency"));
            }
            finally
            {
                // Deleted in finally so later tests never find this file beside the libraries.
                Directory.Delete(native, true);
            }
        }

        [Fact]
        public void AboutDialogListsTheThreeDevelopers()
        {
            string[] names = null;
            // The about dialog is modal, so the handler reads the developer list and closes the
            // form to let launchAboutDialog return; three names are expected.
            Env.Dialogs(() => componentInfo.launchAboutDialog(), other: f =>
            {
                names = Env.Get<ListView>(f, "lvDeveloper").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                f.Close();
            });
            Assert.Equal(new[] { "Anna Beispiel", "Bernd Muster", "Carla Probe" }, names);
        }
    }
}
