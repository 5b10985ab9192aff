/*
 * Icon and button enums for task dialogs; the combined TaskDialogButton flags are ORs of the
 * single button bits.
 */
using System;
using System.Windows.Forms;

namespace TorroFen.Forms.Vista.TaskDialogs
{
	public enum TaskDialogIcon
	{
		None = 0,
		Warning = 0xFFFF,
		Error = 0xFFFE,
		Information = 0xFFFD,
		Shield = 0xFFFC,
		Question = 0x0066
	}

	[Flags]
	public enum TaskDialogButton
	{
		OK = 0x01,
		Cancel = 0x08,
		Retry = 0x10,
		Close = 0x20,
		OKCancel = 0x01 | 0x08,
		YesNo = 0x04 | 0x02,
		YesNoCancel = 0x02 | 0x04 | 0x08,
		RetryCancel = 0x10 | 0x08,
	}
}
