using Xunit;

namespace Tests
{
	public class DockEdgeTests
	{
		[Fact]
		public void UnsetEdgeReadsAsBottom()
		{
			Assert.Equal(ObjectDock.Dock.Edge.Bottom, default(ObjectDock.Dock.Edge));
		}
	}
}
