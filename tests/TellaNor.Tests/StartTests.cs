/*
 * Checks that the game's current scene is the main menu.
 */
using Dugen;
using Xunit;

namespace TellaNor.Tests
{
	/// <summary>
	/// Tests in the same collection never run in parallel.
	/// </summary>
	[Collection("game")]
	public class StartTests
	{
		[Fact]
		public void TheHostStartsTheGameUpToTheMainMenu()
		{
			Assert.Equal(SceneType.SCENE_MAINMENU, GameFixture.CurrentScene);
		}
	}
}
