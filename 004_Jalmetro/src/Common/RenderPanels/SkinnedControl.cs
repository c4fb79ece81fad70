namespace Jalmetro.Common.RenderPanels
{
	/// <summary>
	/// Marks a control whose look comes from a skin and is drawn by its RenderedLayer.
	/// </summary>
	public interface SkinnedControl
	{
	}
}
