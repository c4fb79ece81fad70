using System;
using System.Reflection;

namespace ODUI
{
	/// <summary>
	/// Forwards a wrapper's member to the dock under the member's own name: a property getter
	/// get_X sends GetX, a setter set_X sends SetX, a method sends its name. The answer is
	/// converted to the member's type.
	/// </summary>
	public static class SettingsHelp
	{
		static string CommandName(MethodBase Method)
		{
			if (Method.Name.StartsWith("get_"))
				return "Get" + Method.Name.Substring(4);
			if (Method.Name.StartsWith("set_"))
				return "Set" + Method.Name.Substring(4);
			return Method.Name;
		}

		/// <summary>
		/// The protocol's name for a type: int, bool, handle or string.
		/// </summary>
		static string TypeName(Type Type)
		{
			if (Type == typeof(bool))
				return "bool";
			if (Type == typeof(IntPtr))
				return "handle";
			if (Type == typeof(string))
				return "string";
			return "int";
		}

		public static object GetAuto(MethodBase Method, IntPtr DockID)
		{
			return GetAuto(Method, 0, DockID, IntPtr.Zero, false);
		}

		public static object GetAuto(MethodBase Method, int Number, IntPtr DockID)
		{
			return GetAuto(Method, Number, DockID, IntPtr.Zero, false);
		}

		/// <summary>
		/// Asks the dock for the member's value. With Post set the request is only posted, and the
		/// type's default value is returned.
		/// </summary>
		public static object GetAuto(MethodBase Method, int Number, IntPtr DockID, IntPtr Handle, bool Post)
		{
			Type type = ((MethodInfo)Method).ReturnType;
			if (Post)
			{
				UIComm.CommunicatePost(CommandName(Method), DockID, Handle, Number, "");
				return type == typeof(string) ? "" : Activator.CreateInstance(type);
			}
			if (type == typeof(string))
				return UIComm.CommunicateString(CommandName(Method), DockID, Handle, Number, "");
			IntPtr answer = UIComm.Communicate(CommandName(Method), DockID, Handle, Number, "", TypeName(type));
			if (type == typeof(bool))
				return answer != IntPtr.Zero;
			if (type == typeof(IntPtr))
				return answer;
			return (int)answer.ToInt64();
		}

		/// <summary>
		/// Ints, bools and handles go in the number field, strings in the text field; the last
		/// field names the value's type.
		/// </summary>
		static void Set(MethodBase Method, IntPtr DockID, object Value, bool Post)
		{
			string text = Value as string;
			int number = 0;
			if (Value is bool)
				number = (bool)Value ? 1 : 0;
			else if (Value is IntPtr)
				number = (int)((IntPtr)Value).ToInt64();
			else if (Value is int)
				number = (int)Value;
			string type = TypeName(Value == null ? typeof(string) : Value.GetType());
			if (Post)
				UIComm.CommunicatePost(CommandName(Method), DockID, IntPtr.Zero, number, text, type);
			else
				UIComm.Communicate(CommandName(Method), DockID, IntPtr.Zero, number, text, type);
		}

		/// <summary>
		/// Sets the member's value and waits for the dock.
		/// </summary>
		public static void SetAuto(MethodBase Method, IntPtr DockID, object Value)
		{
			Set(Method, DockID, Value, false);
		}

		/// <summary>
		/// Sets the member's value without waiting.
		/// </summary>
		public static void SetAutoPost(MethodBase Method, IntPtr DockID, object Value)
		{
			Set(Method, DockID, Value, true);
		}

		public static void ExecuteAuto(MethodBase Method, IntPtr DockID)
		{
			UIComm.Communicate(CommandName(Method), DockID, IntPtr.Zero, 0, "", "");
		}

		public static void ExecutePostAuto(MethodBase Method, IntPtr DockID)
		{
			UIComm.CommunicatePost(CommandName(Method), DockID, IntPtr.Zero, 0, "");
		}
	}
}
