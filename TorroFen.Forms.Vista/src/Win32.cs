/*
 * Plain interop structs and an enum; GlassForm passes Margins by ref to
 * DwmExtendFrameIntoClientArea.
 */
using System;
using System.Windows.Forms;

namespace TorroFen.Forms.Vista
{
	public struct Margins
	{
		public int Left;
		public int Right;
		public int Top;
		public int Bottom;
	}

	public enum WindowThemeAttributeType
	{
		WTA_NONCLIENT = 1
	}

	public struct WindowThemeOptions
	{
		public uint Flags;
		public uint Mask;
	}
}
