/*
 * Starts the WinForms application on an STA thread with English culture and visual styles, showing
 * frmMain as the main window.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;

namespace DatabaseManager
{
  static class Program
  {
    [STAThread]
    static void Main()
    {
      Thread.CurrentThread.CurrentCulture = new CultureInfo("en"); 
      Application.EnableVisualStyles(); 
      Application.SetCompatibleTextRenderingDefault(false);
      Application.Run(new frmMain());
    }
  }
}
