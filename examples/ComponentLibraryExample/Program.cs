using System;
using System.IO;
using System.Text;
using Library;
using Library.Plugins;
using zalreRex.ComponentLibrary.Extensions;
using zalreRex.ComponentLibrary.Info;
using zalreRex.ComponentLibrary.Net;
using zalreRex.ComponentLibrary.Security;

namespace ComponentLibraryExample
{
    /// <summary>
    /// Encrypts, hashes and sends a text through an FTP server, lists the plug-ins in
    /// bin/Plugins and shows the about dialog.
    /// Usage: ComponentLibraryExample.exe TEXT ftp://HOST PORT USER PASSWORD
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 5)
            {
                Console.WriteLine("Usage: ComponentLibraryExample.exe TEXT ftp://HOST PORT USER PASSWORD");
                return 1;
            }
            string text = args[0];

            string[] keys = RSA.generateKeyPair();
            string encrypted = RSA.EncryptString(text, keys[1]);
            Console.WriteLine("Decrypted: " + RSA.DecryptString(encrypted, keys[0]));
            Console.WriteLine("SHA-256: " + hashProvider.calculateHash(text, Hashmethods.Sha265));

            FtpClient ftp = new FtpClient(args[1], args[3], args[4]);
            ftp.serverPort = int.Parse(args[2]);
            ftp.Upload(Encoding.UTF8.GetBytes(text), "ComponentLibraryExample.txt");
            MemoryStream downloaded = new MemoryStream();
            ftp.Download(downloaded, "ComponentLibraryExample.txt");
            Console.WriteLine("Downloaded: " + Encoding.UTF8.GetString(downloaded.ToArray()));

            // The plug-ins translate their texts while they are built, which needs the engine.
            new Engine();
            PluginManager<Plugin> manager = new PluginManager<Plugin>();
            manager.LoadPlugins(Paths.PluginDirectory, true);
            foreach (Plugin plugin in manager.Plugins)
                Console.WriteLine("Plug-in: " + plugin.Name + " " + plugin.Version + " by " + plugin.Author);

            componentInfo.launchAboutDialog();
            return 0;
        }
    }
}
