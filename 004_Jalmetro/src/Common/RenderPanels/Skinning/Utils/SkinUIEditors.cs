/*
 * Turns property-grid '...' buttons into calls on the selected SkinControl. EditValue takes the
 * control from the grid's context, runs the subclass's tool and returns the value unchanged, so
 * the property itself never changes through this path.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Jalmetro.Common.RenderPanels.Skinning.Utils
{
	/// <summary>
	/// A '...' button in the property grid that runs one of the SkinControl's skin tools.
	/// </summary>
	public abstract class SkinControlActionEditor : UITypeEditor
	{
		protected abstract void Run(SkinControl Control);

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// With no context, or an instance that is not a SkinControl, nothing runs and the
			// value is still returned.
			SkinControl control = context == null ? null : context.Instance as SkinControl;
			if (control != null)
				Run(control);
			return value;
		}
	}

	public class SkinPaddingUIEditor : SkinControlActionEditor
	{
		protected override void Run(SkinControl Control)
		{
			Control.DoSkinPaddingUIEditor();
		}
	}

	public class SkinOutterPaddingUIEditor : SkinControlActionEditor
	{
		protected override void Run(SkinControl Control)
		{
			Control.DoSkinOutterPaddingUIEditor();
		}
	}

	public class OpenSkinFolderUIEditor : SkinControlActionEditor
	{
		protected override void Run(SkinControl Control)
		{
			Control.DoOpenSkinFolder();
		}
	}
}
