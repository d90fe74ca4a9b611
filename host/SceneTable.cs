using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	// The scenes the game loads and the root objects each held in Unity: the components that carry inspector
	// wiring and are found, not created. Each root is a placeholder object named after its component; a type not
	// compiled into the game is skipped, and so is one the scene already holds (Lobby.map is the MiniMap).
	// The pools make themselves on use.
	public static class SceneTable
	{
		public const string TitleScene = "Title";

		public static readonly Dictionary<string, string[]> Scenes = new Dictionary<string, string[]>
		{
			[TitleScene] = new[]
			{
				"GameStart", "Version_TP", "Login", "ForceUpdatePopup", "LogInConnectionLostPopup",
			},
			["Lobby"] = new[]
			{
				// StageManager starts first: its Start sets the visible stage count that Lobby.Start's mini map reads.
				"StageManager", "Lobby", "MiniMap", "TreasureboxManager", "ForceUpdatePopup",
			},
			["GamePlay"] = new[]
			{
				"GamePlay", "UIManager", "SlideManager", "TutorialManager", "ItemUsePopup", "GameManager", "MatchManager",
				"MoveManager", "ScoreManager", "GoalManager", "CreateManager", "DestroyManager", "HintManager", "TimelineManager",
				"ShuffleManager", "GlobalDataManager", "DataParsingManager", "OrderInLayerManager", "TweenManager",
			},
			// Developer map-tool scenes (MapToolManager holds the board).
			["Maptool"] = new[] { "HotKeyManager", "DontMaptool", "MapToolManager" },
			["MapToolScene3"] = new[] { "HotKeyManager", "DontMaptool", "MapToolManager" },
		};

		// Values the inspector held that the code relies on but never sets (a placeholder keeps Unity's defaults).
		static void Inspector(Component c)
		{
			switch (c)
			{
				// The age slider runs 1..100 years (the popup starts it at 30).
				case PrivacyPopup p:
					(p.sliderAge.minValue, p.sliderAge.maxValue) = (1, 100);
					break;
				// The age wheels' slots are 60 units tall.
				case CoppaPopup2 w:
					w.itemHeight = 60;
					break;
				// The restored-purchase popup has nine icon slots: the coins and up to eight bundles.
				case RestorePurchasePopup r:
					Slots((List<UIImageTextPair>)typeof(RestorePurchasePopup).GetField("listIcons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(r), "listIcons", 9);
					break;
				// The language menu offers the languages that have a string table (English's is strings.json, the
				// others' strings_<code>.json beside it): a toggle, lock, check and background each.
				case OptionPopup o:
					o.langCodes = Enum.GetValues<LocaleManager.LOCALE_CODE>().Where(code => code == LocaleManager.LOCALE_CODE.en
						|| Resources.Load<TextAsset>("Locale/strings_" + code) != null).ToList();
					Slots(o.langToggles, "langToggles", o.langCodes.Count);
					Slots(o.listLocks, "listLocks", o.langCodes.Count);
					Slots(o.listCheck, "listCheck", o.langCodes.Count);
					Slots(o.listLanguageBG, "listLanguageBG", o.langCodes.Count);
					break;
				// The welcome-back box effects hold five (A) or seven (B) reward slots.
				case FXWelcomebackRewardBox box:
					while (box.listImgTxtPair.Count < (box.name.Contains("OpenB") ? 7 : 5))
						box.listImgTxtPair.Add(Engine.FillPlaceholder(new ImageTextPair(), box.gameObject));
					break;
				// The mini map slides in from x 400 and out again in 0.3 s.
				case MiniMap m:
					m.curveShow = new AnimationCurve(new Keyframe(0, 400), new Keyframe(0.3f, 0));
					m.curveHide = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.3f, 400));
					break;
				// The piggy's clips call AnimEvtInt on the piggy's object, which holds the popup's event handler: Earn and
				// BeFull 0 (the coins count up) and then 1 (the end); Refuse, whose coins do not count, only 1.
				case PiggyBankPopup p:
					p.animEvent = p.animPiggy.gameObject.AddComponent<AnimEventHandler>();
					p.animPiggy.clipEvents["Earn"] = p.animPiggy.clipEvents["BeFull"] = new[]
					{
						new AnimationEvent { time = 0.5f, functionName = "AnimEvtInt", intParameter = 0 },
						new AnimationEvent { time = 1.5f, functionName = "AnimEvtInt", intParameter = 1 },
					};
					p.animPiggy.clipEvents["Refuse"] = new[] { new AnimationEvent { time = 1f, functionName = "AnimEvtInt", intParameter = 1 } };
					break;
				// The map tool's board: a row of drop cells (Drop_x), then a cell a place of the game board (Tile_x_y),
				// five columns of seven rows, as deep as the deepest level.
				case MapToolManager t:
					for (int x = 0; x < ObjectUtils.BoardWidth; x++)
					{
						MapBoardDropInput drop = new GameObject($"Drop_{x}").AddComponent<MapBoardDropInput>();
						drop.x = x;
						drop.transform.SetParent(t.transform, false);
					}
					for (int y = 0; y < 7; y++)
						for (int x = 0; x < ObjectUtils.BoardWidth; x++)
						{
							MapBoardInput cell = new GameObject($"Tile_{x}_{y}").AddComponent<MapBoardInput>();
							(cell.x, cell.y) = (x, y);
							cell.transform.SetParent(t.transform, false);
						}
					break;
			}
			// A popup's Switch (the part it shows) is saved off; ShowPopup turns it on (TutorialManager's, when a
			// tutorial shows). So is every tutorial object (a field named for a tutorial): the code turns it on when
			// its step comes. String ids set in the inspector (by class and field, or by field alone): the one every
			// level title formats ("Level {0}"), the purchase-failed notices', the inbox rows', the update button's, the
			// life shops', the option popup's Facebook button's, the item shop's item names, the tutorial characters'.
			bool popup = c.GetType().GetMember("ShowPopup").Length > 0 || c is TutorialManager;
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (f.FieldType == typeof(string) && (StringIds.TryGetValue(c.GetType().Name + "." + f.Name, out string id) || StringIds.TryGetValue(f.Name, out id)))
					f.SetValue(c, id);
				else if (popup && f.Name == "Switch" || f.Name.Contains("tuto", StringComparison.OrdinalIgnoreCase))
					foreach (GameObject g in f.GetValue(c) as GameObject[] ?? new[] { f.GetValue(c) as GameObject })
						g?.SetActive(false);
		}

		static readonly Dictionary<string, string> StringIds = new Dictionary<string, string>
		{
			["strID_Level"] = "Popup_Title_Level_Info",
			["strID_IAP"] = "Popup_Description_IAP_Fail",
			["strID_GameServer"] = "Popup_Description_IAP_Server_Fail",
			["strID_LifeReceive"] = "Popup_Description_Message_Life_Receive",
			["strID_LifeRequest"] = "Popup_Description_Message_Life_Request",
			["strID_Button"] = "Popup_Button_Update",
			["strID_Rank"] = "Popup_Description_League_Reward_Rank",
			["strID_ASK"] = "Popup_Button_Ask_Friends_Life",
			["strID_FBLogin"] = "Popup_Description_Life_Shop_Facebook_Login",
			["strID_NextLife"] = "Popup_Description_Next_Life",
			["strID_Full"] = "Popup_Description_Life_Full",
			["OptionPopup.strID_FBLogin"] = "Popup_Button_Facebook_Login",
			["OptionPopup.strID_FBLogout"] = "Popup_Button_Facebook_Logout",
			["strID_Move_Name"] = "add_move_3",
			["strID_UFO_Name"] = "ufo",
			["strID_TURTLE_Name"] = "turtle",
			["strID_PUNCH_Name"] = "punch_gun",
			["strID_SHOVEL_Name"] = "shovel",
			["strID_DART_Name"] = "dart",
			["strID_NETGUN_Name"] = "net_gun",
			["strID_SCISSORS_Name"] = "scissors",
			["strID_Bunny"] = "Tutorial_Name_Bunny",
			["strID_Teddy"] = "Tutorial_Name_Teddy",
		};

		// A list of slots the prefab held that many of: the missing ones made like the first, the extra ones dropped.
		static void Slots<T>(List<T> list, string name, int count) where T : UnityEngine.Object
		{
			Transform parent = list[0] is GameObject g ? g.transform.parent : (list[0] as Component).transform.parent;
			while (list.Count < count)
			{
				T slot = UnityEngine.Object.Instantiate(list[0], parent);
				slot.name = $"{name}[{list.Count}]";
				list.Add(slot);
			}
			while (list.Count > count)
			{
				UnityEngine.Object.Destroy(list[^1] is GameObject extra ? extra : (list[^1] as Component).gameObject);
				list.RemoveAt(list.Count - 1);
			}
		}

		static readonly Assembly game = Assembly.Load("Game");

		/// <summary>A type of the game (or of the stand-ins) by its full name.</summary>
		public static Type FindType(string name) => game.GetType(name) ?? typeof(GameObject).Assembly.GetType(name);

		/// <summary>Registers the table with the engine (build order: the title scene first).</summary>
		public static void Install()
		{
			SceneManager.BuildScenes.Clear();
			SceneManager.BuildScenes.AddRange(Scenes.Keys);
			SceneManager.SceneBuilder = Build;
			Engine.PlaceholderFilled = Inspector;
		}

		// As a scene load does: every root is made and wired first, then all are active and they wake in order.
		public static bool Build(string scene)
		{
			if (!Scenes.TryGetValue(scene, out string[] roots))
				return false;
			var made = new List<GameObject>();
			foreach (string name in roots)
			{
				Type type = game.GetType(name);
				if (type == null || UnityEngine.Object.FindObjectOfType(type) != null || made.Any(g => g.GetComponentsInChildren(type, true).Length > 0))
					continue;
				GameObject go = Engine.CreatePlaceholder(name);
				go.SetActive(false);
				go.AddComponent(type);
				made.Add(go);
			}
			Engine.ActivateTogether(made);
			return true;
		}
	}
}
