using System.IO;
using System.Xml.Serialization;

namespace Jalmetro.Common.RenderPanels.Skinning.Utils
{
	/// <summary>
	/// Writes and reads objects as XML files.
	/// </summary>
	public static class ObjectSerializer
	{
		public static void Serialize(object Value, string Path)
		{
			using (FileStream stream = File.Create(Path))
				new XmlSerializer(Value.GetType()).Serialize(stream, Value);
		}

		/// <summary>
		/// Returns Default when the file is missing.
		/// </summary>
		public static T Deserialize<T>(string Path, T Default)
		{
			if (!File.Exists(Path))
				return Default;
			using (FileStream stream = File.OpenRead(Path))
				return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
		}
	}
}
