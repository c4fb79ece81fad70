using System.Collections;
using System.Windows.Forms.Design;

namespace Jalmetro.Common.RenderPanels.Skinning
{
	/// <summary>
	/// Designer for skinned controls: the '...' skin tools are the only way to change the skin
	/// margins, so the plain margin properties are hidden from the designer.
	/// </summary>
	public class MyControlDesigner : ControlDesigner
	{
		protected override void PostFilterProperties(IDictionary properties)
		{
			properties.Remove("SkinMargins");
			properties.Remove("SkinOutterMargins");
			base.PostFilterProperties(properties);
		}
	}
}
