/*
 * Exposes the dock's global settings as properties and methods that hold no data. Each accessor
 * passes its own MethodBase to SettingsHelp, which sends the accessor's name to the dock with dock
 * id zero. FontTranslated combines four private label-font properties into one Font and splits a
 * Font back into them. The dialog methods post their own name, with the owner window in the handle
 * field.
 */
using System;
using System.Drawing;
using System.Reflection;

namespace ODUI
{
	/// <summary>
	/// The dock's global settings (dock id 0), forwarded as the wrappers' properties are.
	/// </summary>
	public class Settings
	{
		/// <summary>
		/// Instance properties carry no state, so every read goes to the dock.
		/// </summary>
		public static readonly Settings Current = new Settings();

		public bool LoadAtStart
		{
			// GetCurrentMethod here yields get_LoadAtStart, which becomes the command
			// GetLoadAtStart; renaming a property changes the command it sends.
			get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero); }
			set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero, value); }
		}

		public bool HideTaskbar
		{
			get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero); }
			set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero, value); }
		}

		public bool AeroPeekEnabled
		{
			get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero); }
			set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero, value); }
		}

		/// <summary>
		/// Private, yet still forwarded by name (GetLabelFontFace / SetLabelFontFace); only
		/// FontTranslated uses these.
		/// </summary>
		string LabelFontFace
		{
			get { return (string)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero); }
			set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero, value); }
		}

		int LabelFontSize
		{
			get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero); }
			set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero, value); }
		}

		bool LabelFontBold
		{
			get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero); }
			set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero, value); }
		}

		bool LabelFontItalic
		{
			get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero); }
			set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero, value); }
		}

		/// <summary>
		/// The icon label font, made from the dock's label font settings (size in pixels) and
		/// saved back to them. Without a size from the dock it is the default font.
		/// </summary>
		public Font FontTranslated
		{
			get
			{
				int size = LabelFontSize;
				// Also catches 0 when no dock window is found, since UIComm then answers
				// IntPtr.Zero.
				if (size <= 0)
					return SystemFonts.DefaultFont;
				FontStyle style = (LabelFontBold ? FontStyle.Bold : FontStyle.Regular) | (LabelFontItalic ? FontStyle.Italic : FontStyle.Regular);
				return new Font(LabelFontFace, size, style, GraphicsUnit.Pixel);
			}
			set
			{
				LabelFontFace = value.FontFamily.Name;
				// Points to pixels at 96 dpi: 9 pt gives 12 px, and 10 pt gives 13.33, rounded to
				// 13.
				LabelFontSize = (int)Math.Round(value.SizeInPoints * 96 / 72);
				LabelFontBold = value.Bold;
				LabelFontItalic = value.Italic;
			}
		}

		/// <summary>
		/// Static, yet forwarded the same way, because GetCurrentMethod still yields
		/// get_RunningIndicatorsEnabled.
		/// </summary>
		public static bool RunningIndicatorsEnabled
		{
			get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero); }
			set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero, value); }
		}

		public static int ActiveAnim
		{
			get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero); }
			set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), IntPtr.Zero, value); }
		}

		/// <summary>
		/// Asks the dock to open its miscellaneous options dialog, owned by Owner.
		/// </summary>
		public static void MiscOptionsDlg(IntPtr Owner)
		{
			// The command is the method's own name, MiscOptionsDlg; posting means the call returns
			// without waiting for the dialog.
			UIComm.CommunicatePost(MethodInfo.GetCurrentMethod().Name, IntPtr.Zero, Owner, 0, "");
		}

		public static void PerfOptionsDlg(IntPtr Owner)
		{
			UIComm.CommunicatePost(MethodInfo.GetCurrentMethod().Name, IntPtr.Zero, Owner, 0, "");
		}

		public static void TroubleshootingDlg(IntPtr Owner)
		{
			UIComm.CommunicatePost(MethodInfo.GetCurrentMethod().Name, IntPtr.Zero, Owner, 0, "");
		}
	}
}
