using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ODUI
{
	/// <summary>
	/// Talks to the dock: a request is WM_COPYDATA to the dock's window, holding six fields joined
	/// by newlines (command, dock id, handle, number, text, answer type). The answer is the
	/// message's result; a string answer is a global atom named by the text.
	/// </summary>
	public static class UIComm
	{
		const int WM_COPYDATA = 0x004A;
		const int ANSWER_WANTED = 1, NO_ANSWER = 2;

		[StructLayout(LayoutKind.Sequential)]
		struct COPYDATASTRUCT
		{
			public IntPtr dwData;
			public int cbData;
			public IntPtr lpData;
		}

		[DllImport("user32.dll")]
		static extern IntPtr FindWindow(string lpClassName, IntPtr lpWindowName);

		[DllImport("user32.dll")]
		static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

		[DllImport("kernel32")]
		static extern uint GlobalGetAtomName(ushort nAtom, StringBuilder lpBuffer, int nSize);

		[DllImport("kernel32")]
		static extern ushort GlobalDeleteAtom(ushort nAtom);

		static IntPtr Send(int Kind, string Command, IntPtr DockID, IntPtr Handle, int Number, string Text, string AnswerType)
		{
			IntPtr dock = FindWindow("ObjectDockServer", IntPtr.Zero);
			if (dock == IntPtr.Zero)
				return IntPtr.Zero;
			string request = string.Join("\n", Command, DockID.ToInt64(), Handle.ToInt64(), Number, Text ?? "", AnswerType);
			byte[] bytes = Encoding.Unicode.GetBytes(request);
			COPYDATASTRUCT data = new COPYDATASTRUCT();
			data.dwData = (IntPtr)Kind;
			data.cbData = bytes.Length;
			data.lpData = Marshal.AllocHGlobal(bytes.Length);
			try
			{
				Marshal.Copy(bytes, 0, data.lpData, bytes.Length);
				return SendMessage(dock, WM_COPYDATA, IntPtr.Zero, ref data);
			}
			finally
			{
				Marshal.FreeHGlobal(data.lpData);
			}
		}

		/// <summary>
		/// Sends the request and returns the dock's answer.
		/// </summary>
		public static IntPtr Communicate(string Command, IntPtr DockID, IntPtr Handle, int Number, string Text, string AnswerType)
		{
			return Send(ANSWER_WANTED, Command, DockID, Handle, Number, Text, AnswerType);
		}

		/// <summary>
		/// Sends the request and reads the dock's answer as text.
		/// </summary>
		public static string CommunicateString(string Command, IntPtr DockID, IntPtr Handle, int Number, string Text)
		{
			ushort atom = (ushort)Communicate(Command, DockID, Handle, Number, Text, "string").ToInt64();
			if (atom == 0)
				return "";
			StringBuilder text = new StringBuilder(4096);
			GlobalGetAtomName(atom, text, text.Capacity);
			GlobalDeleteAtom(atom);
			return text.ToString();
		}

		/// <summary>
		/// Sends the request when no answer is wanted; Type names the type of a value being set.
		/// </summary>
		public static void CommunicatePost(string Command, IntPtr DockID, IntPtr Handle, int Number, string Text, string Type = "")
		{
			Send(NO_ANSWER, Command, DockID, Handle, Number, Text, Type);
		}
	}
}
