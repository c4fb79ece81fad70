using System.ComponentModel;

namespace Jalmetro.Common.RenderPanels.Skinning
{
	/// <summary>
	/// Offers the names of the skins in the skin folder as the values of a 'Skin' property.
	/// </summary>
	public class SkinNamesTypeConverter : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(SkinFactory.AllNames);
		}
	}
}
