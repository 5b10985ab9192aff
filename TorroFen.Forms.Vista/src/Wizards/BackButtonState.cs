/*
 * Enum of three visual states for a wizard back button.
 */
using System.Windows.Forms;

namespace TorroFen.Forms.Vista.Wizards
{
	public enum BackButtonState
	{
		Normal = 0,
		Hover = 1,
		Down = 2,
	}
}
