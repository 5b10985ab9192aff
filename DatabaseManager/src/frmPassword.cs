/*
 * Asks for a password; after OK closes the dialog, the caller reads inpPassword.
 */
using System;
using System.Windows.Forms;

namespace DatabaseManager
{
  public partial class frmPassword : Form
  {
    public frmPassword()
    {
      InitializeComponent();
    }
  }
}
