using System.Windows.Forms;

namespace Jalmetro.Common.RenderPanels.Skinning.Utils
{
	/// <summary>
	/// Editable margins of a skin, as the SkinEditor changes them.
	/// </summary>
	public class SkinPadding
	{
		public int Left, Top, Right, Bottom;

		public SkinPadding(Padding Padding)
		{
			Left = Padding.Left;
			Top = Padding.Top;
			Right = Padding.Right;
			Bottom = Padding.Bottom;
		}

		public Padding ToPadding()
		{
			return new Padding(Left, Top, Right, Bottom);
		}
	}
}
