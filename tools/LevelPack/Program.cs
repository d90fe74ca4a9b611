// Packs the level JSON into the bundled level data the game reads (GameDataManager.SetGameLevelDataFromFile):
// <folder>/GameLevelData.bytes, a 4-byte length and the BZip2 of the JSON written by the game's own ZipUtil, and
// <folder>/GameLevelData_Count.txt, the number of levels. The JSON is first read with the game's own reader.
//   dotnet run --project tools/LevelPack -- src/Resources/InitData/GameLevelData_Source.json src/Resources/InitData
using System;
using System.IO;
using System.Text;

string json = File.ReadAllText(args[0]);
int count = JsonHelper.FromJson<GameLevelDataContainer>(json)[0].gameRankList.Count;
ZipUtil.CompressBytesToFile(Encoding.UTF8.GetBytes(json), Path.Combine(args[1], "GameLevelData.bytes"));
File.WriteAllText(Path.Combine(args[1], "GameLevelData_Count.txt"), count.ToString());
Console.WriteLine(count + " levels packed");
