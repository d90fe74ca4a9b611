using Xunit;

namespace Game.Tests
{
	public class SmokeTests
	{
		[Fact]
		public void HostEndsOnQuit()
		{
			var input = new System.IO.StringReader("quit\n");
			System.Console.SetIn(input);
			Assert.Equal(0, Host.Program.Main(new string[0]));
		}
	}
}
