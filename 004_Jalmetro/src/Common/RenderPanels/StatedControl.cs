using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Jalmetro.Common.RenderPanels.Skinning;

namespace Jalmetro.Common.RenderPanels
{
	/// <summary>
	/// A control that reports its skin state and selection; each event signals a change in the
	/// matching property.
	/// </summary>
	public interface StatedControl
	{
		event EventHandler SelectedChanged;

		event EventHandler StateChanged;

		bool Selected { get; } //Only used on a select-only control a la tabitem
		SkinStyle.StateID CurrentStateBase { get; }
		SkinStyle.StateID CurrentState { get; }
	}
}
