using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// The developers' map tool.
	public class MapToolJobsTests
	{
		// Logged in, the map tool opens; a drag and a press paint red blocks, a blue stripe and a yellow drop cell go on,
		// a right press clears one red, Ctrl+S saves; the drop cell takes colour 4 and Ctrl+S saves again; GamePlay plays the saved
		// board, and its challenge too; pause returns to the tool.
		[Fact]
		public void PaintedBoardIsSavedAndPlayed()
		{
			string data = HostProcess.NewDataFolder();
			string[] screens = HostProcess.Screens(HostProcess.Run(data, """
				wait 3
				click btnAgreed
				wait 2
				call Login.LoginWithGuest
				wait 25
				call UnityEngine.SceneManagement.SceneManager.LoadScene Maptool
				wait 1
				press Tile_0_0 Tile_0_1 Tile_1_0
				press Tile_0_3
				call MapToolManager.SelectBlock 1 5
				press Tile_0_2
				call MapToolManager.SelectBlock 0 3
				press Drop_4
				press right Tile_1_0
				key LeftControl+S
				wait 1
				screen
				call MapToolManager.SelectBlock 0 4
				press Drop_4
				key LeftControl+S
				wait 1
				call UnityEngine.SceneManagement.SceneManager.LoadScene GamePlay
				wait 5
				screen
				call GamePlay.ClearBtn 3
				wait 5
				call LevelClearPopup.OnChallengeButtonClick
				wait 8
				screen
				call UIManager.PauseButton
				wait 1
				screen
				"""));

			Assert.Matches(@"(?m)^  Tile_0_2\r?\n    Stripe1 5\r?$", screens[0]);
			Assert.Matches(@"(?m)^  Tile_1_0\r?\n  Tile_2_0\r?$", screens[0]);

			// The saved level: the painted blocks (type, colour by place) and the drop in column 4.
			JsonObject level = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "maptool_map.txt"))).AsObject();
			Assert.Equal(new[] { "0,0 0 1", "0,1 0 1", "0,2 1 5", "0,3 0 1" }, ((string)level["block_data"]).Split('^').Select(BlockDataObject.DeSerialize)
				.Select(b => $"{b.positionX},{b.positionY} {b.blockType} {b.colorType}").OrderBy(s => s));
			string[] drops = ((string)level["block_data_add"]).Split('^');
			Assert.Equal(5, drops.Length);
			Assert.Equal((short)4, BlockDataObject.DeSerialize(drops[4]).colorType);

			Assert.StartsWith("scene GamePlay", screens[1]);
			Assert.Equal(new[] { "0,0 Red", "0,1 Red", "0,2 Blue Stripe1", "0,3 Red" },
				Regex.Matches(screens[1], @"(?m)^\s*Block (\d,\d .+?)\r?$").Select(m => m.Groups[1].Value).OrderBy(s => s));
			// Cleared, its crystal challenge plays the board with its moves, as the level has no moves_crystal.
			Assert.StartsWith("scene GamePlay", screens[2]);
			Assert.Contains("txtMoves \"20\"", screens[2]);
			Assert.Equal(4, Regex.Matches(screens[2], @"(?m)^\s*Block \d,\d ").Count);
			Assert.StartsWith("scene MapToolScene3", screens[3]);
		}
	}
}
