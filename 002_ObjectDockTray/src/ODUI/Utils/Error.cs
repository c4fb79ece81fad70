/*
 * Writes diagnostic text to a Unicode log file in a folder under the user's application data.
 * LogMessage appends one line, optionally prefixed with the tick count in hex. Log builds a
 * multi-line entry framed by dashed rules, holding context, message and exception details. Both
 * create the folder when it is missing, and both echo to debug output when the registry flag is
 * on. TrunkErrorLog trims the same file to its newest lines once it passes a size limit, and
 * failures while logging go to Debug or Trace instead of being thrown.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Microsoft.Win32;

#endregion

namespace ODUI.Utils
{
	/// <summary>
	/// This is the standard logger for ODUI
	/// </summary>
	public static class Error
	{
		public static readonly string ErrorLogFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
																	"Jalmetro\\ObjectDock\\TroubleshootingLog");
		public static readonly string ErrorLogFullPath = Path.Combine(ErrorLogFolder, "objectdocktray_debug_info.txt");

		/// <summary>
		/// Set by the first call to CreateLogFileIfNecessary, so every later call returns at once.
		/// </summary>
		private static bool CheckedCreateLogFileIfNecessary = false;
		
		public static void TrunkErrorLog()
		{
			string FileName = ErrorLogFullPath;
			try
			{
				// Nothing happens below 300 KB (307,200 bytes). Above that, only the newest 2000
				// lines are kept, and a file with 2000 lines or fewer is left unchanged however
				// large it is.
				int MaximumSizeInKB = 300;
				if (!File.Exists(FileName) || new FileInfo(FileName).Length < MaximumSizeInKB * 1024)
					return;
				int LinesToKeep = 2000;
				List<string> Lines = new List<string>(File.ReadAllLines(FileName));
				if (Lines.Count > LinesToKeep)
				{
					int LinesToRemove = Lines.Count - LinesToKeep;
					Lines.RemoveRange(0, LinesToRemove); // remove the first LinesToRemove
					// The file is rewritten in UTF-16, the same encoding both logging methods
					// append with.
					File.WriteAllLines(FileName, Lines.ToArray(), Encoding.Unicode);
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine("Unable to trunk file: " + FileName + " - " + ex.Message);
			}
		}

		public static bool ShowDebugOutput
		{
			get
			{
				bool Enabled = false;
				try
				{
					// Debug output is on only when HKCU\SOFTWARE\Jalmetro holds string value Debug
					// equal to "1"; any failure leaves it off.
					RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Jalmetro", true);
					if (key != null)
					{
						try
						{
							// A value that is not a string makes the cast throw; the inner catch
							// leaves Enabled false and still lets the key close.
							Enabled = (string) key.GetValue("Debug", "0") == "1";
						}
						catch
						{
						}
						key.Close();
					}
				}
				catch { }
				return Enabled;
			}
		}

		public static void CreateLogFileIfNecessary()
		{
			if (CheckedCreateLogFileIfNecessary)
				return;
			CheckedCreateLogFileIfNecessary = true;
		}

		/// <summary>
		/// This is to allow the log file to be started early on so that basic error checks can be done.
		/// </summary>
		/// <param name="message"></param>
		public static void LogMessage(string message)
		{
			LogMessage(message, true);
			
		}

		public static void LogMessage(string message, bool AddTimestamp)
		{
			try
			{
				if (AddTimestamp)
					message = string.Format("{0:X8}", Environment.TickCount) + "X - " + message;
				if (!Directory.Exists(ErrorLogFolder))
					Directory.CreateDirectory(ErrorLogFolder);
				if (!message.EndsWith("\r\n"))
					message += "\r\n";
				File.AppendAllText(ErrorLogFullPath, message, Encoding.Unicode);
				// ShowDebugOutput opens the registry key again on every call.
				if(ShowDebugOutput)
					Debug.WriteLine(message);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Problem writing to error log: " + ex.Message);
			}
		}

		/// <summary>
		/// This is for executive logging
		/// Only errors that should be passed along for triage will be passed along.
		/// </summary>
		/// <param name="message"></param>
		public static void Log(string message)
		{
			Log("General", message, null);
			
		}

		public static void Log(string context, string message)
		{
			Log(context, message, null);
		}

		public static void Log(string context, Exception ex)
		{
			Log(context, "", ex);
		}

		public static void Log(Exception ex)
		{
			Log("", "", ex);
		}

		

		public static void Log(string context, string message, Exception ex)
		{
			if (context == null)
				context = "";
			if (message == null)
				message = "";
			try
			{
				if (!Directory.Exists(ErrorLogFolder))
					Directory.CreateDirectory(ErrorLogFolder);

				StringBuilder log = new StringBuilder();

				// A blank line separates the new entry from earlier ones only when the file
				// already exists.
				if (File.Exists(ErrorLogFullPath))
					log.Append(Environment.NewLine);


				// Each entry starts with a plain rule of dashes; the end tag below is padded to the
				// same width.
				string entryStart = "------------------------------------------------------------------------------";
				log.AppendLine(entryStart);
				// The timestamp is the last write time, in UTC, of the running process's
				// executable file, not the moment the entry is written.
				log.AppendLine("Timestamp:\t" + new FileInfo(Process.GetCurrentProcess().MainModule.FileName).LastWriteTimeUtc.ToShortDateString() + " " + new FileInfo(Process.GetCurrentProcess().MainModule.FileName).LastWriteTimeUtc.ToLongTimeString());
				if (context.Length > 0)
					log.AppendLine("Context:\t" + context.Replace("\r\n", "\n").Replace("\n", "\r\n"));
				if (message.Length > 0)
					log.AppendLine("Message:\t" + message.Replace("\r\n", "\n").Replace("\n", "\r\n"));
				if (ex != null)
					log.AppendLine("Exception:\t" + ex.Message.Replace("\r\n", "\n").Replace("\n", "\r\n"));
				if (ex != null)
					log.AppendLine("Exception Type:\t" + ex.GetType());
				if ((ex != null) && (ex.InnerException != null))
					log.AppendLine("Inner Exception:\t" + ex.InnerException.Message.Replace("\r\n", "\n").Replace("\n", "\r\n"));
				if ((ex != null) && (ex.InnerException != null))
					log.AppendLine("Inner Exception Type:\t" + ex.InnerException.GetType());
				if (ex != null)
				{
					log.AppendLine("Stack Trace:");
					log.AppendLine((ex.StackTrace ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n"));
					if (ex.InnerException != null)
					{
						log.AppendLine("Stack Trace (inner):");
						log.AppendLine((ex.InnerException.StackTrace ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n"));
					}
				}

				string entryEndTag = "------------------------------------------------------";
				// Padding with dashes makes the closing rule exactly as wide as the opening one.
				entryEndTag = entryEndTag.PadRight(entryStart.Length, '-');
				log.AppendLine(entryEndTag);

				log.Append(Environment.NewLine);

				if(ShowDebugOutput)
					Debug.Write(log.ToString() + "\n");
				File.AppendAllText(ErrorLogFullPath, log.ToString(), Encoding.Unicode);
			}
			catch (IOException ioe)
			{
				// I/O errors, such as a file held open elsewhere, reach Trace with only their
				// message; any other failure gets a prefix.
				Trace.WriteLine(ioe.Message);
			}
			catch (Exception logEx)
			{
				Trace.WriteLine("Problem writing to error log: " + logEx.Message);
			}
		}
	}
}
