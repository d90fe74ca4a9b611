// Stand-in for the game's own server: the commands it answers and the per-player bookkeeping behind them.
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

static partial class GameServer
{
	// Commands answered without an account (sent before auth, or with ca_uid "none").
	static readonly HashSet<string> WithoutAccount = new HashSet<string>
	{
		"auth", "check_version", "check_language", "get_gdpr", "set_gdpr", "set_coppa", "get_tilting_pp", "get_push_setting",
		"appevent", "social_og", "action_ad", "action_rate", "set_ad_log",
	};

	// Reports the client sends for its own statistics or logs: acknowledged, nothing to keep.
	static readonly string[] Acknowledged =
	{
		"appevent", "social_og", "action_ad", "action_rate", "set_ad_log", "game_fail_view_ad", "game_fail_tbox_view_ad",
		"game_continue_success_view_ad", "game_continue_fail_view_ad", "game_quit_view_ad", "game_play_view_ad",
		"honor_double_view_ad", "message_invite",
	};

	static readonly Dictionary<string, Func<Request, JObject>> Handlers = BuildHandlers();

	static Dictionary<string, Func<Request, JObject>> BuildHandlers()
	{
		Dictionary<string, Func<Request, JObject>> h = new Dictionary<string, Func<Request, JObject>>();
		foreach (string name in Acknowledged)
			h[name] = r => Ok();

		// Account and versions
		h["auth"] = Auth;
		h["game_init"] = r => Ok(GameInit(r.Player));
		h["check_version"] = r => Ok(catalogue["version"].DeepClone());
		h["check_language"] = r => new JObject { ["lang"] = catalogue["lang"] };
		h["user_info"] = r => Ok(Strings(UserInfo(r.Player)));
		h["user_item"] = r => Ok(Items(r.Player, true));
		h["user_reset"] = r => { NewPlayer((string)r.Player["device_id"], (string)r.Player["fb_uid"], (string)r.Player["ca_uid"]); return Ok(); };
		h["get_push_setting"] = r => Ok(new JArray());
		h["get_gdpr"] = r => new JObject
		{
			["gdpr_dorteria"] = new JObject { ["status"] = catalogue["gdpr"]["status"], ["text_1"] = "", ["text_2"] = "" },
			["gdpr_status"] = I(r.Player?["gdpr"]), ["gdpr_policy"] = catalogue["gdpr"]["gdpr_policy"], ["is_newmember"] = r.Player == null,
			["coppa_policy"] = catalogue["gdpr"]["coppa_policy"], ["coppa_birth"] = (string)r.Player?["coppa"] ?? "", ["info_shutdown"] = 0,
		};
		h["set_gdpr"] = r => { if (r.Player != null) r.Player["gdpr"] = r.Int("status"); return Ok(); };
		h["set_coppa"] = r => { if (r.Player != null) r.Player["coppa"] = r.Int("year") + "," + r.Int("month"); return Ok(); };
		h["set_tutorial"] = r => { r.Player["flags"][r.Int("type").ToString()] = r.Int("flag"); return Ok(); };
		h["get_aws_reward"] = r => Ok(new JObject { ["reward_notification_url"] = "" });
		h["game_offline_sync"] = OfflineSync;

		// Levels
		h["game_start"] = h["game_tbox_start"] = h["champ_game_start"] = StartLevel;
		h["game_result"] = GameResult;
		h["champ_game_result"] = ChampGameResult;
		h["game_tbox_result"] = TreasureResult;
		h["get_tbox_info"] = r => TreasureInfo(r.Player);
		h["get_level_ranking"] = LevelRanking;
		h["get_world_rank"] = WorldRank;
		h["get_champ_map"] = r => Ok(new JObject
		{
			["game"] = new JArray(Enumerable.Range(r.Int("start_level"), Math.Max(0, r.Int("count"))).Where(levels.ContainsKey).Select(gid => levels[gid])),
			["game_sub"] = new JArray(subLevels.Where(s => I(s["gid"]) >= r.Int("start_level") && I(s["gid"]) < r.Int("start_level") + r.Int("count"))),
		});

		// Coins, items, lives
		h["item_use"] = r => { Add(r.Player["items"], r.Int("iid").ToString(), -1, 0); return Ok(); };
		h["item_buy"] = ItemBuy;
		h["life_buy"] = LifeBuy;
		h["life_view_ad"] = r => { r.Player["life"] = Math.Min(I(catalogue["maxLife"]), I(r.Player["life"]) + 1); return Ok(); };
		h["coin_view_ad"] = r => { Credit(r.Player, 9, OptionInt("ad_coin_reward", 1)); return Ok(); };
		h["game_booster_view_ad"] = BoosterByCoin;
		h["set_life_once"] = r => Once(r.Player, "life_once_received", () => r.Player["life"] = I(r.Player["life"]) + 1);
		h["set_move_once"] = r => Once(r.Player, "move_once_received", () => { });
		h["set_share_reward"] = ShareReward;
		h["get_coin_sale"] = r => Ok(new JObject { ["coinSaleInfo"] = init["coinSaleInfo"], ["coinSaleList"] = init["coinSaleList"] ?? new JArray() });
		h["get_piggy_info"] = r => new JObject { ["piggyInfo"] = PiggyInfo(r.Player) };

		// Purchases: credited only for a well-formed store receipt not seen before
		h["buy_coin"] = r => Purchase(r, Find(init["coinList"], "cid", r.Int("cid")));
		h["buy_coin_sale"] = r => Purchase(r, Find(init["coinSaleList"], "cid", r.Int("cid")));
		h["buy_package"] = r => Purchase(r, Find(init["packageList"], "pid", r.Int("pid")));
		h["buy_labor_package"] = FreePackage;
		h["set_b2g1_bonus"] = B2G1Bonus;
		h["set_b2g1_cooltime"] = r => { r.Player["b2g1_cooltime"] = Now; return Ok(); };
		h["set_ev_optimove_view"] = r => { r.Player["optimove_view"] = Now; return Ok(); };
		h["set_ev_optimove_bonus"] = r => { r.Player["optimove_bonus"] = r.Int("pid"); return Ok(); };

		// Costumes and gacha
		h["get_costume_info"] = r => CostumeInfo(r.Player);
		h["set_wear_costume"] = WearCostume;
		h["set_claim_costume"] = ClaimCostume;
		h["get_gacha_info"] = r => GachaInfo(r.Player);
		h["get_spec_gacha"] = r => Ok(new JArray(catalogue["gacha"]["rewards"].Select(g => new JObject { ["machine_type"] = g["machine_type"], ["tag"] = g["tag"], ["reward_1"] = g["reward_1"] })));
		h["set_gacha"] = Gacha;

		// Quests
		h["quest_process"] = r => QuestState(r.Player);
		h["quest_view_ad"] = r => { JObject p = r.Player; p["quest_ads"] = Math.Max(0, I(p["quest_ads"]) - 1); FillQuests(p); return Ok(); };
		h["quest_claim"] = QuestClaim;
		h["quest_cancel"] = r => { JObject p = r.Player; RemoveQuest(p, r.Str("qid")); p["quest_cancels"] = Math.Max(0, I(p["quest_cancels"]) - 1); FillQuests(p); return Ok(); };
		h["quest_extra_claim"] = QuestExtraClaim;

		// Messages
		h["message_get"] = r => Ok(r.Player["messages"]);
		h["message_receipt"] = ReceiveMessage;
		h["social_life"] = r => SendMessage(r.Player, FindPlayer(r.Str("to")), 1);
		h["message_send"] = MessageSend;

		// Leagues
		h["league_check"] = LeagueCheck;
		h["league_rank"] = LeagueRank;
		h["league_reward"] = LeagueReward;
		h["champ_check_reward"] = ChampCheckReward;
		h["champ_check"] = ChampCheck;
		h["champ_join"] = ChampJoin;
		h["champ_rank"] = r => Ok(ChampRanking(ChampSeason));

		// Events
		h["get_event_mission"] = r => Ok(EventMission(r.Player));
		h["set_event_mission_progress"] = EventProgress;
		h["set_event_mission_claim"] = EventClaim;
		h["set_event_mission_bonus"] = EventBonus;
		h["get_welrolin_happiness"] = r => new JObject { ["happinessInfo"] = Welrolin(r.Player) };
		h["set_welrolin_happiness_start"] = WelrolinStart;
		h["set_welrolin_happiness_reward"] = WelrolinReward;
		h["set_ev_welcomeback_reward"] = Welcomeback;
		h["set_notice_reward"] = NoticeReward;
		h["get_dormant_info"] = r => Ok((JToken)Dormant(r.Player) ?? new JArray());
		h["set_claim_dormant"] = ClaimDormant;
		return h;
	}

	static JObject Once(JObject p, string flag, Action action)
	{
		if (I(p[flag]) == 0)
			action();
		p[flag] = 1;
		return Ok();
	}

	static void Add(JToken o, string key, int amount, int minimum = int.MinValue) => o[key] = Math.Max(minimum, I(o[key]) + amount);

	#region Account
	static JObject NewPlayer(string deviceID, string fbUID, string caUID = null)
	{
		if (caUID == null)
		{
			state["next_uid"] = I(state["next_uid"], 100000) + 1;
			caUID = ((int)state["next_uid"]).ToString();
		}
		JObject start = (JObject)catalogue["newPlayer"];
		JObject p = new JObject
		{
			["ca_uid"] = caUID, ["device_id"] = deviceID ?? "", ["fb_uid"] = fbUID ?? "", ["name"] = "Player " + caUID, ["fname"] = "Player",
			["reg"] = Now, ["last_login"] = Now, ["connect_count"] = 0, ["game_level"] = 1, ["game_level_tbox"] = 1,
			["coin"] = start["coin"], ["life"] = start["life"], ["items"] = start["items"].DeepClone(), ["best"] = new JObject(),
			["messages"] = new JArray(), ["flags"] = new JObject(), ["quests"] = new JArray(), ["quest_time"] = Now,
			["quest_ads"] = catalogue["questAds"], ["quest_cancels"] = catalogue["questCancels"],
			["costumes"] = new JObject { ["30"] = new JObject { ["item_cnt"] = I(Find(catalogue["costumes"], "iid", 30)?["require_card"], 1), ["is_wear"] = 1 } },
			["gacha"] = new JObject { ["free_at"] = 0, ["paid"] = 0, ["draws"] = 0 }, ["piggy"] = new JObject { ["num"] = 1, ["saved"] = 0 },
		};
		FillQuests(p);
		state["players"][caUID] = p;
		return p;
	}

	/// <summary>A Facebook sign-in returns that Facebook user's account (a guest's account takes the Facebook id
	/// the first time); otherwise the account of the ca_uid sent, else of this device, else a new one.</summary>
	static JObject Auth(Request r)
	{
		string device = r.Str("device_id"), fb = r.Str("fb_uid");
		JObject p = r.Player ?? FindPlayer((string)state["devices"][device]);
		if (fb != "")
		{
			JObject fbPlayer = FindPlayer((string)state["facebook"][fb]);
			if (fbPlayer != null)
				p = fbPlayer;
			else if (p != null && (string)p["fb_uid"] != "")
				p = null;
		}
		p ??= NewPlayer(device, fb);
		string caUID = (string)p["ca_uid"];
		if (fb != "")
		{
			p["fb_uid"] = fb;
			state["facebook"][fb] = caUID;
		}
		if (device != "")
			state["devices"][device] = caUID;
		if (Now - (long)p["last_login"] >= I(catalogue["dormantDays"]) * 86400L)
			p["dormant"] = new JObject { ["start"] = Now, ["claimed"] = 0 };
		p["last_login"] = Now;
		Add(p, "connect_count", 1);
		return Ok(new JObject { ["ca_uid"] = caUID });
	}

	static JObject UserInfo(JObject p)
	{
		List<int> stars = ((JObject)p["best"]).Properties().Select(b => I(b.Value["star"])).ToList();
		JObject league = p["league"] as JObject;
		long days(string key) => p[key] == null || (long)p[key] == 0 ? 0 : (Now - (long)p[key]) / 86400;
		JObject info = new JObject
		{
			["ca_uid"] = p["ca_uid"], ["fb_uid"] = FbUID(p), ["fb_imgsrc"] = "", ["fname"] = p["fname"], ["name"] = p["name"],
			["reg_date"] = Date((long)p["reg"]), ["vip_grade"] = "0", ["game_level"] = p["game_level"], ["game_level_tbox"] = p["game_level_tbox"],
			["star_point"] = stars.Sum(s => Math.Min(3, s)), ["gold_star_point"] = stars.Count(s => s >= 3), ["crystal_star_point"] = stars.Count(s => s >= 4),
			["life"] = p["life"], ["coin"] = p["coin"], ["league_honor_point"] = I(league?["honor"]), ["leagueRank"] = 0, ["life_remain_time"] = 0,
			["life_once_received"] = I(p["life_once_received"]), ["move_once_received"] = I(p["move_once_received"]),
			["pay_count"] = I(p["pay_count"]), ["pay_price"] = I(p["pay_price"]), ["is_new"] = I(p["connect_count"]) <= 1 ? 1 : 0,
			["reg_since_ago"] = days("reg"), ["last_pay_since_ago"] = days("last_pay"), ["last_login_since_ago"] = 0,
			["first_fail_level"] = I(p["first_fail_level"]), ["first_pay_level"] = I(p["first_pay_level"]), ["first_login_level"] = 1,
			["league_type"] = league == null ? -1 : I(league["type"]),
		};
		foreach (string key in new[] { "connect_count", "game_success_count", "game_fail_count", "game_again_count", "game_again_success_count", "game_again_fail_count", "total_play" })
			info[key] = I(p[key]);
		return info;
	}

	/// <summary>No Facebook id is a JSON null, which the client's JSONObject readers take as "not a Facebook player".</summary>
	static JToken FbUID(JObject p) => (string)p["fb_uid"] == "" ? JValue.CreateNull() : p["fb_uid"];

	/// <summary>The same object with its numbers as strings, as user_info results are read (Int32.Parse of .str).</summary>
	static JObject Strings(JObject o) => new JObject(o.Properties().Select(x => new JProperty(x.Name, x.Value.Type == JTokenType.Integer ? (JToken)x.Value.ToString() : x.Value)));

	static JArray Items(JObject p, bool asStrings)
	{
		JObject items = (JObject)p["items"];
		IEnumerable<int> iids = catalogue["inventory"].Select(i => (int)i).Union(items.Properties().Select(x => int.Parse(x.Name))).OrderBy(i => i);
		return new JArray(iids.Select(iid => asStrings
			? new JObject { ["iid"] = iid.ToString(), ["item_cnt"] = I(items[iid.ToString()]).ToString() }
			: new JObject { ["iid"] = iid, ["item_cnt"] = I(items[iid.ToString()]) }));
	}

	/// <summary>Reward ids: 9 coins, 30 and up costume cards, 10–12 and 16–22 timed buffs the client keeps, others items.</summary>
	static void Credit(JObject p, int id, int count)
	{
		if (id == 0 || count == 0)
			return;
		if (id == 9)
			Add(p, "coin", count);
		else if (id >= 30)
		{
			if (p["costumes"][id.ToString()] == null)
				p["costumes"][id.ToString()] = new JObject { ["item_cnt"] = 0, ["is_wear"] = 0 };
			Add(p["costumes"][id.ToString()], "item_cnt", count);
		}
		else if (!(id >= 10 && id <= 12) && !(id >= 16 && id <= 22))
			Add(p["items"], id.ToString(), count);
	}

	/// <summary>The whole game init: the catalogue part and this player's own.</summary>
	static JObject GameInit(JObject p)
	{
		JObject result = (JObject)init.DeepClone();
		JObject user = UserInfo(p);
		user["myItemList"] = new JArray();
		result["userInfo"] = user;
		result["myItemList"] = Items(p, false);
		int top = Math.Max(I(p["game_level"]) - 1, ((JObject)p["best"]).Properties().Select(b => int.Parse(b.Name)).DefaultIfEmpty(0).Max());
		result["starPointList"] = new JArray(Enumerable.Range(1, top).Select(gid => I(p["best"][gid.ToString()]?["star"])));
		result["gameLevelRankingList"] = new JArray();
		result["messageInfo"] = p["messages"].DeepClone();
		// A notice whose reward this player took is not shown again.
		if (result["notice"] is JArray notices && p["notices"] is JArray taken)
			notices.Children<JObject>().Where(n => taken.Any(t => (int)t == I(n["nid"]))).ToList().ForEach(n => n.Remove());
		result["friendsList"] = new JArray(Friends(p).Select(f => { JObject u = UserInfo(f); u["myItemList"] = new JArray(); return u; }));
		JObject quests = QuestState(p);
		result["questProcessList"] = quests["questProcessInfo"];
		result["questBasicInfo"] = quests["questBasicInfo"];
		result["questExtraInfo"] = quests["questExtraInfo"];
		result["logTutorial"] = new JArray(((JObject)p["flags"]).Properties().Select(f => new JObject { ["type"] = int.Parse(f.Name), ["flag"] = f.Value }));
		result["receiveHWShareReward"] = I(p["share"]);
		// The one-try step: the player's own once a result has set it, else the catalogue's.
		result["oneClearInfo"]["oneClearStep"] = I(p["oneclear"], I(init["oneClearInfo"]["oneClearStep"]));
		JObject treasure = TreasureInfo(p);
		foreach (string key in new[] { "tboxGameRankList", "subTboxGameList", "tboxRemainTime", "tboxRewardList", "tboxID" })
			result[key] = treasure[key];
		return result;
	}

	// Who is whose Facebook friend, as Facebook answers for a player's access token: the Facebook stand-in's account
	// (its fb-account.json, copied beside the server) and the friends it lists, each of them a friend of it.
	static readonly JObject facebook = File.Exists(Path.Combine(AppContext.BaseDirectory, "fb-account.json"))
		? JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "fb-account.json"))) : new JObject();

	static bool FacebookFriends(string a, string b)
	{
		string account = (string)facebook["id"] ?? "";
		bool listed(string id) => facebook["friends"]?.Any(f => (string)f["id"] == id) == true;
		return account != "" && (a == account && listed(b) || b == account && listed(a));
	}

	/// <summary>Friends: the accounts of this player's Facebook friends.</summary>
	static IEnumerable<JObject> Friends(JObject p) => state["players"].Children<JProperty>().Select(x => (JObject)x.Value)
		.Where(o => o != p && FacebookFriends((string)p["fb_uid"], (string)o["fb_uid"]));

	/// <summary>Queued offline play: each game_start and item_use entry is applied as if it had been sent then.</summary>
	static JObject OfflineSync(Request r)
	{
		foreach (string key in new[] { "game_start", "item_use" })
			foreach (JObject queued in (r.Params[key] as JArray ?? new JArray()).Children<JObject>())
				Handlers[key](new Request { Command = r.Command, Params = queued, Player = r.Player });
		return Ok();
	}
	#endregion

	#region Levels
	static JObject StartLevel(Request r)
	{
		for (int k = 1; k <= 3; k++)
			if (r.Int("item_" + k) != 0)
				Add(r.Player["items"], r.Int("item_" + k).ToString(), -1, 0);
		Add(r.Player, "life", -1, 0);
		return Ok();
	}

	/// <summary>Stars of a score: the level map's thresholds passed (at least one on a clear).</summary>
	static int Stars(int gid, int score) => levels.TryGetValue(gid, out JObject map)
		? Math.Max(1, Enumerable.Range(1, 3).Count(k => score >= I(map["star_point_" + k]))) : 1;

	static JObject GameResult(Request r)
	{
		JObject p = r.Player;
		int gid = r.Int("gid"), level = I(p["game_level"]);
		bool again = gid < level;
		Add(p, "total_play", 1);
		if (again)
			Add(p, "game_again_count", 1);
		if (r.Int("clear") == 1)
		{
			Add(p, again ? "game_again_success_count" : "game_success_count", 1);
			int stars = Stars(gid, r.Int("score"));
			JObject best = p["best"][gid.ToString()] as JObject ?? new JObject { ["score"] = 0, ["star"] = 0 };
			int before = I(best["star"]);
			best["score"] = Math.Max(I(best["score"]), r.Int("score"));
			best["star"] = Math.Max(before, stars);
			p["best"][gid.ToString()] = best;
			if (p["league"] is JObject league && (long)league["period"] == LeaguePeriod && gid >= Math.Max(16, OptionInt("league_start_level", 16)))
				for (int clearType = before + 1; clearType <= stars; clearType++)
					Add(league, "honor", I(Find(init["leagueHonorPointInfo"], "clear_type", clearType)?["honor_point"]));
			if (gid == level)
			{
				p["game_level"] = Math.Min(level + 1, OptionInt("MAX_LEVEL", int.MaxValue - 1) + 1);
				JObject bank = PiggyInfo(p);
				if (OptionInt("piggy_on", 0) == 1 && gid >= OptionInt("piggy_start_level", 15))
					p["piggy"]["saved"] = Math.Min(I(bank["piggyNeedCoin"]), I(bank["piggySavedCoin"]) + I(bank["piggyEachCoin"]));
			}
		}
		else
		{
			Add(p, again ? "game_again_fail_count" : "game_fail_count", 1);
			if (I(p["first_fail_level"]) == 0)
				p["first_fail_level"] = gid;
		}
		JArray quests = (JArray)p["quests"];
		for (int k = 1; k <= 3 && k <= quests.Count; k++)
			Add(quests[k - 1], "process_value", r.Int("quest_cnt_" + k));
		// The one-try event (on while the catalogue gives it time): a clear from its start level on puts on the next hat
		// (up to 3), a loss takes them all off.
		int oneClearTime = I(init["oneClearInfo"]["oneClearReainTime"]), step = I(p["oneclear"], I(init["oneClearInfo"]["oneClearStep"]));
		if (oneClearTime > 0 && gid >= OptionInt("one_clear_start_level", 0))
			p["oneclear"] = step = r.Int("clear") == 1 ? Math.Min(3, step + 1) : 0;
		return Ok().Merge2("ev_oneclear_result", new JObject { ["available"] = oneClearTime > 0, ["step"] = step, ["oneClearReainTime"] = oneClearTime });
	}

	static JObject ChampGameResult(Request r)
	{
		if (r.Int("clear") == 1 && r.Player["champ"] is JObject champ && (long)champ["season"] == ChampSeason)
		{
			Add(champ, "level", 1);
			Add(champ, "point", 1);
		}
		return Ok();
	}

	static JObject LevelRanking(Request r)
	{
		string gid = r.Int("gid").ToString();
		var rows = Friends(r.Player).Append(r.Player).Where(o => o["best"][gid] != null)
			.OrderByDescending(o => I(o["best"][gid]["score"])).ToList();
		return Ok(new JArray(rows.Select((o, i) => new JObject
		{
			["rank"] = i + 1, ["ca_uid"] = o["ca_uid"], ["fb_uid"] = o["fb_uid"], ["best_score"] = I(o["best"][gid]["score"]).ToString(),
			["star_point"] = I(o["best"][gid]["star"]), ["nBestScore"] = I(o["best"][gid]["score"]),
		})));
	}

	/// <summary>Every account by level, gold or crystal trophies: "ca_uid|fb_uid|name": "value", best first.</summary>
	static JObject WorldRank(Request r)
	{
		string key = r.Str("type") == "gold" ? "gold_star_point" : r.Str("type") == "crystal" ? "crystal_star_point" : "game_level";
		var rows = state["players"].Children<JProperty>().Select(x => UserInfo((JObject)x.Value)).OrderByDescending(u => I(u[key])).ThenBy(u => (string)u["ca_uid"]).ToList();
		JObject result = new JObject();
		foreach (JObject u in rows)
			result[u["ca_uid"] + "|" + u["fb_uid"] + "|" + u["name"]] = I(u[key]).ToString();
		JObject champ = new JObject();
		foreach (JObject row in ChampRanking(ChampSeason))
			champ[(string)row["ca_uid"]] = I(row["league_point"]).ToString();
		return new JObject { ["result"] = result, ["champ"] = champ, ["my_rank"] = rows.FindIndex(u => (string)u["ca_uid"] == (string)r.Player["ca_uid"]) + 1 };
	}
	#endregion

	#region Treasure island
	static long TreasureLength => I(catalogue["tbox"]["time"], 259200);

	/// <summary>The treasure maps are the listed level maps, numbered from 1; a new window restarts the player's progress.</summary>
	static JObject TreasureInfo(JObject p)
	{
		int tboxID = (int)(Now / TreasureLength);
		if (I(p["tbox_id"]) != tboxID)
		{
			p["tbox_id"] = tboxID;
			p["game_level_tbox"] = 1;
		}
		List<int> gids = catalogue["tbox"]["levels"].Select(g => (int)g).Where(levels.ContainsKey).ToList();
		JArray maps = new JArray(), subs = new JArray();
		for (int i = 0; i < gids.Count; i++)
		{
			JObject map = (JObject)levels[gids[i]].DeepClone();
			map["gid"] = i + 1;
			map["star_point"] = map["star_point_1"];
			maps.Add(map);
			foreach (JObject sub in subLevels.Where(s => I(s["gid"]) == gids[i]))
			{
				JObject copy = (JObject)sub.DeepClone();
				copy["gid"] = i + 1;
				subs.Add(copy);
			}
		}
		return new JObject
		{
			["tboxGameRankList"] = maps, ["subTboxGameList"] = subs, ["tboxRemainTime"] = maps.Count == 0 ? 0 : (tboxID + 1) * TreasureLength - Now,
			["tboxRewardList"] = catalogue["tbox"]["rewards"].DeepClone(), ["tboxID"] = tboxID,
		};
	}

	static JObject TreasureResult(Request r)
	{
		JObject p = r.Player;
		TreasureInfo(p);
		JArray rewards = new JArray();
		if (r.Int("clear") == 1 && r.Int("tbox_id") == I(p["tbox_id"]) && r.Int("gid") == I(p["game_level_tbox"]))
		{
			Add(p, "game_level_tbox", 1);
			foreach (JObject reward in catalogue["tbox"]["rewards"].Children<JObject>().Where(x => I(x["gid"]) == r.Int("gid")))
			{
				Credit(p, I(reward["reward_1"]), I(reward["reward_1_num"]));
				rewards.Add(reward.DeepClone());
			}
		}
		return Ok(new JObject { ["rewardInfo"] = rewards });
	}
	#endregion

	#region Coins, items, purchases
	static JObject Spend(JObject p, int price)
	{
		if (I(p["coin"]) < price)
			return new JObject { ["success"] = false, ["result"] = new JObject(), ["result_code"] = "0", ["message"] = "not enough coins" };
		Add(p, "coin", -price);
		return new JObject { ["success"] = true, ["result"] = new JObject(), ["result_code"] = "1" };
	}

	/// <summary>Items for coins at the item list's bundle price; iid 1 (five moves) is used at once, not kept.</summary>
	static JObject ItemBuy(Request r)
	{
		JObject item = Find(init["itemList"], "iid", r.Int("iid"));
		int bundle = r.Int("bundle_id", 1);
		if (item == null || I(item["bundle_" + bundle + "_cnt"]) == 0)
			return Fail("no such item");
		JObject reply = Spend(r.Player, I(item["bundle_" + bundle + "_price"]));
		if ((bool)reply["success"] && r.Int("iid") != 1)
			Add(r.Player["items"], r.Int("iid").ToString(), I(item["bundle_" + bundle + "_cnt"]));
		return reply;
	}

	static JObject LifeBuy(Request r)
	{
		JObject life = Find(init["lifeList"], "iid", r.Int("iid", 1));
		if (life == null)
			return Fail("no such life pack");
		JObject reply = Spend(r.Player, I(life["price"]));
		if ((bool)reply["success"])
			r.Player["life"] = Math.Max(I(r.Player["life"]), I(catalogue["maxLife"]));
		return reply;
	}

	static JObject ShareReward(Request r)
	{
		if (I(r.Player["share"]) != 0)
			return new JObject { ["success"] = false, ["code"] = 400 };
		r.Player["share"] = 1;
		Credit(r.Player, 9, OptionInt("share_function_coin_reward", 30));
		return new JObject { ["success"] = true, ["code"] = 200 };
	}

	static JObject BoosterByCoin(Request r) => r.Int("flag") == 1 ? Spend(r.Player, OptionInt("game_booster_require_coin", 0)) : Ok();

	static readonly Regex OrderID = new Regex(@"^GPA\.\d{4}-\d{4}-\d{4}-\d{5}$");
	static readonly Regex ProductID = new Regex(@"^[a-z0-9_.]{1,100}$");

	/// <summary>A store purchase: credited only when signed_data is a Google purchase json whose orderId and productId are
	/// well formed and whose orderId was never credited (restore codes: 102 bad receipt, 103 duplicated). No signature
	/// is checked: the stand-in has no store key.</summary>
	static JObject Purchase(Request r, JObject product)
	{
		JObject purchase = null;
		try
		{
			purchase = JObject.Parse(r.Str("signed_data"));
		}
		catch (Newtonsoft.Json.JsonException) { }
		string orderID = (string)purchase?["orderId"] ?? "";
		if (product == null || r.Str("signature") == "" || !OrderID.IsMatch(orderID) || !ProductID.IsMatch((string)purchase["productId"] ?? ""))
			return new JObject { ["success"] = false, ["result"] = new JObject { ["code"] = "102" }, ["message"] = "no valid receipt" };
		if (state["receipts"][orderID] != null)
			return new JObject { ["success"] = false, ["result"] = new JObject { ["code"] = "103" }, ["message"] = "receipt already used" };

		JObject p = r.Player;
		state["receipts"][orderID] = new JObject { ["ca_uid"] = p["ca_uid"], ["productId"] = purchase["productId"], ["time"] = Now };
		int pid = I(product["pid"]);
		if (catalogue["piggyPids"].Any(x => (int)x == pid))
		{
			Credit(p, 9, I(p["piggy"]["saved"]));
			p["piggy"] = new JObject { ["num"] = Math.Min(catalogue["piggy"].Count(), I(p["piggy"]["num"]) + 1), ["saved"] = 0 };
		}
		else
			Credit(p, 9, I(product["coin"]));
		for (int k = 1; k <= 8; k++)
			Credit(p, I(product["bundle_" + k + "_id"]), I(product["bundle_" + k + "_cnt"]));
		Add(p, "pay_count", 1);
		Add(p, "pay_price", I(product["price"]));
		p["last_pay"] = Now;
		if (I(p["first_pay_level"]) == 0)
			p["first_pay_level"] = p["game_level"];
		return Ok(new JObject { ["code"] = "200", ["tester"] = "no" });
	}

	/// <summary>The buy-2-get-1 bonus (type 1 a coin pack, 0 a package): its coins and items, one bonus a paid purchase
	/// (code 200 = given, 400 = no such product or no purchase left to reward).</summary>
	static JObject B2G1Bonus(Request r)
	{
		JObject p = r.Player, bonus = r.Int("type") == 1 ? Find(init["coinList"], "cid", r.Int("bonus_id")) : Find(init["packageList"], "pid", r.Int("bonus_id"));
		if (bonus == null || I(p["b2g1_bonuses"]) >= I(p["pay_count"]))
			return new JObject { ["success"] = false, ["code"] = 400 };
		Add(p, "b2g1_bonuses", 1);
		Credit(p, 9, I(bonus["coin"]));
		for (int k = 1; k <= 8; k++)
			Credit(p, I(bonus["bundle_" + k + "_id"]), I(bonus["bundle_" + k + "_cnt"]));
		return new JObject { ["code"] = 200 };
	}

	/// <summary>A free event package: given once, and only when the event lists it at price 0.</summary>
	static JObject FreePackage(Request r)
	{
		JObject package = Find(init["ev_labor_expose_list"], "pid", r.Int("pid"));
		JArray taken = r.Player["free_packages"] as JArray ?? new JArray();
		if (package == null || I(package["price"]) != 0 || taken.Any(x => (int)x == r.Int("pid")))
			return Fail("not a free package");
		taken.Add(r.Int("pid"));
		r.Player["free_packages"] = taken;
		Credit(r.Player, 9, I(package["coin"]));
		for (int k = 1; k <= 8; k++)
			Credit(r.Player, I(package["bundle_" + k + "_id"]), I(package["bundle_" + k + "_cnt"]));
		return Ok(new JObject());
	}

	static JObject PiggyInfo(JObject p)
	{
		int num = Math.Max(1, I(p["piggy"]["num"], 1));
		JToken bank = catalogue["piggy"][Math.Min(num, catalogue["piggy"].Count()) - 1];
		return new JObject { ["code"] = 200, ["piggyNum"] = num, ["piggyEachCoin"] = bank["each"], ["piggyNeedCoin"] = bank["need"], ["piggySavedCoin"] = I(p["piggy"]["saved"]) };
	}
	#endregion

	#region Costumes and gacha
	static JObject CostumeInfo(JObject p) => new JObject
	{
		["specCostume"] = catalogue["costumes"].DeepClone(),
		["myCostumeList"] = new JArray(((JObject)p["costumes"]).Properties().Select(c => new JObject { ["iid"] = int.Parse(c.Name), ["item_cnt"] = c.Value["item_cnt"], ["is_wear"] = c.Value["is_wear"] })),
		["chargeRemainTime"] = Math.Max(0, I(p["costume_claim"]) - Now),
	};

	static bool OwnsCostume(JObject p, int iid) => I(p["costumes"][iid.ToString()]?["item_cnt"]) >= I(Find(catalogue["costumes"], "iid", iid)?["require_card"], int.MaxValue);

	static JObject WearCostume(Request r)
	{
		if (!OwnsCostume(r.Player, r.Int("iid")))
			return new JObject { ["success"] = false, ["message"] = "costume not complete" };
		foreach (JProperty costume in ((JObject)r.Player["costumes"]).Properties())
			costume.Value["is_wear"] = costume.Name == r.Int("iid").ToString() ? 1 : 0;
		return new JObject { ["success"] = true, ["message"] = "" };
	}

	/// <summary>The worn costume's item, once per charge time.</summary>
	static JObject ClaimCostume(Request r)
	{
		JObject p = r.Player;
		int iid = r.Int("iid");
		JObject spec = Find(catalogue["costumes"], "iid", iid);
		bool worn = I(p["costumes"][iid.ToString()]?["is_wear"]) == 1 && OwnsCostume(p, iid);
		if (spec == null || !worn || I(p["costume_claim"]) > Now)
			return new JObject { ["success"] = false, ["history_claim"] = "", ["chargeRemainTime"] = Math.Max(0, I(p["costume_claim"]) - Now) };
		p["costume_claim"] = Now + I(catalogue["costumeChargeTime"]);
		Credit(p, I(spec["reward_1"]), I(spec["reward_1_num"]));
		return new JObject
		{
			["success"] = true, ["history_claim"] = Date(Now), ["chargeRemainTime"] = I(catalogue["costumeChargeTime"]),
			["reward"] = new JObject { ["iid"] = iid, ["reward_1"] = spec["reward_1"], ["reward_1_num"] = spec["reward_1_num"] },
		};
	}

	static JObject GachaInfo(JObject p) => new JObject
	{
		["gacha_remain_time"] = Math.Max(0, I(p["gacha"]["free_at"]) - Now), ["sale_pay_gacha"] = 0, ["paid_gacha_count"] = I(p["gacha"]["paid"]),
		["is_tutorial"] = I(p["gacha"]["draws"]) == 0 ? 1 : 0, ["gacha_free_since_ago"] = (I(p["gacha"]["free_last"]) == 0 ? 0 : (Now - I(p["gacha"]["free_last"])) / 86400).ToString(),
	};

	/// <summary>flag 1 free draw (once per free time), 2 coin draw (every coin_gacha_free_available-th after a paid one
	/// is free, as the client shows), 3 free premium draw; the rewards are drawn from the machine's list.</summary>
	static JObject Gacha(Request r)
	{
		JObject p = r.Player, g = (JObject)p["gacha"];
		int flag = r.Int("flag"), paid = I(g["paid"]);
		if (flag == 1 && I(g["free_at"]) > Now)
			return Fail("free draw not ready");
		if (flag == 1)
		{
			g["free_last"] = Now;
			g["free_at"] = Now + I(catalogue["gacha"]["freeTime"]);
		}
		else if (flag == 2)
		{
			int price = paid > 0 && paid % OptionInt("coin_gacha_free_available", 5) == 0 ? 0 : OptionInt("coin_gacha_price", 59);
			if (!(bool)Spend(p, price)["success"])
				return Fail("not enough coins");
			g["paid"] = paid + 1;
		}
		else if (flag != 3)
			return Fail("unknown gacha");
		List<JToken> machine = catalogue["gacha"]["rewards"].Where(x => I(x["machine_type"]) == (flag == 1 ? 1 : 2)).ToList();
		JArray rewards = new JArray();
		for (int i = 0; i < I(catalogue["gacha"]["draws"], 3) && machine.Count > 0; i++)
		{
			JToken pick = machine[random.Next(machine.Count)];
			Credit(p, I(pick["reward_1"]), I(pick["reward_1_num"]));
			rewards.Add(new JObject { ["mid"] = i + 1, ["reward_id"] = pick["reward_1"], ["reward_num"] = pick["reward_1_num"] });
		}
		Add(g, "draws", 1);
		JObject info = GachaInfo(p);
		return new JObject { ["gacha_remain_time"] = info["gacha_remain_time"], ["sale_pay_gacha"] = 0, ["paid_gacha_count"] = g["paid"], ["reward"] = rewards };
	}
	#endregion

	#region Quests
	static JObject QuestDefinition(string qid) => catalogue["quests"].Children<JObject>().FirstOrDefault(q => (string)q["qid"] == qid);

	/// <summary>Empty slots get the next quests of the list, in turn.</summary>
	static void FillQuests(JObject p)
	{
		JArray quests = (JArray)p["quests"];
		JArray all = (JArray)catalogue["quests"];
		for (int tries = 0; quests.Count < 3 && tries < all.Count; tries++)
		{
			string qid = (string)all[I(p["quest_next"]) % all.Count]["qid"];
			p["quest_next"] = I(p["quest_next"]) + 1;
			if (!quests.Any(q => (string)q["qid"] == qid))
				quests.Add(new JObject { ["qid"] = qid, ["process_value"] = 0 });
		}
	}

	static void RemoveQuest(JObject p, string qid) => ((JArray)p["quests"]).Where(q => (string)q["qid"] == qid).ToList().ForEach(q => q.Remove());

	/// <summary>The quest_process element; when the quest timer has run out, the slots are filled and the day's counts restart.</summary>
	static JObject QuestState(JObject p)
	{
		long questTime = I(catalogue["questTime"], 86400);
		if (Now >= (long)p["quest_time"] + questTime)
		{
			p["quest_time"] = Now;
			p["quest_ads"] = catalogue["questAds"];
			p["quest_cancels"] = catalogue["questCancels"];
			FillQuests(p);
		}
		JArray info = new JArray(p["quests"].Select(q =>
		{
			JObject quest = (JObject)QuestDefinition((string)q["qid"]).DeepClone();
			quest["process_value"] = Math.Min(I(q["process_value"]), I(quest["q_goal_num"]));
			return quest;
		}));
		return new JObject
		{
			["result"] = "ok", ["questProcessInfo"] = info,
			["questBasicInfo"] = new JObject
			{
				["newQuestRemainTime"] = (long)p["quest_time"] + questTime - Now, ["quest_status_code"] = 1, ["quest_status_message"] = "",
				["ad_available_cnt"] = I(p["quest_ads"]), ["no_more_quest"] = "N", ["quest_cancel_able_cnt"] = I(p["quest_cancels"]),
			},
			["questExtraInfo"] = new JObject { ["extraGoalNum"] = catalogue["questExtra"]["goal"], ["extraGoalProcess"] = I(p["quest_extra"]) },
		};
	}

	/// <summary>A finished quest's reward (doubled after an ad); its slot stays empty until the quest timer runs out.</summary>
	static JObject QuestClaim(Request r)
	{
		JObject p = r.Player;
		JToken quest = p["quests"].FirstOrDefault(q => (string)q["qid"] == r.Str("qid"));
		JObject definition = QuestDefinition(r.Str("qid"));
		if (quest == null || I(quest["process_value"]) < I(definition["q_goal_num"]))
			return Fail("quest not finished");
		RemoveQuest(p, r.Str("qid"));
		Credit(p, I(definition["q_reward_1"]), I(definition["q_reward_1_num"]) * (r.Int("ad_watch") == 1 ? 2 : 1));
		p["quest_extra"] = Math.Min(I(catalogue["questExtra"]["goal"]), I(p["quest_extra"]) + 1);
		return Ok(new JObject());
	}
	static JObject QuestExtraClaim(Request r)
	{
		if (I(r.Player["quest_extra"]) < I(catalogue["questExtra"]["goal"]))
			return Fail("extra goal not reached");
		r.Player["quest_extra"] = 0;
		Credit(r.Player, I(catalogue["questExtra"]["reward"]), I(catalogue["questExtra"]["reward_num"]));
		return Ok(new JObject());
	}
	#endregion

	#region Messages
	static JObject SendMessage(JObject from, JObject to, int form)
	{
		if (to == null)
			return Fail("no such account");
		state["next_mid"] = I(state["next_mid"]) + 1;
		((JArray)to["messages"]).Add(new JObject
		{
			["mid"] = state["next_mid"], ["message_type"] = 1, ["message_form"] = form, ["sender"] = from["ca_uid"], ["fb_uid"] = from["fb_uid"],
			["name"] = from["name"], ["fname"] = from["fname"], ["sender_cid"] = "", ["sender_c_name"] = "", ["sender_c_emblem"] = "", ["reg_date"] = Date(Now),
		});
		return Ok();
	}

	/// <summary>A Facebook app request (recvURL is its raw result, {"request", "to": [fb ids]}); message_type is what was sent:
	/// 1 a life, 2 a request for one.</summary>
	static JObject MessageSend(Request r)
	{
		JArray to = null;
		try
		{
			to = JObject.Parse(r.Str("recvURL"))["to"] as JArray;
		}
		catch (Newtonsoft.Json.JsonException) { }
		foreach (JToken fb in to ?? new JArray())
			SendMessage(r.Player, FindPlayer((string)state["facebook"][(string)fb ?? ""]), r.Int("message_type", 1));
		return Ok();
	}

	/// <summary>Accepting a gift gives a life; an answered request only leaves the inbox (the client's app request,
	/// message_send, sends the life to the friend who asked).</summary>
	static JObject ReceiveMessage(Request r)
	{
		JToken message = r.Player["messages"].FirstOrDefault(m => I(m["mid"]) == r.Int("mid"));
		if (message == null)
			return Fail("no such message");
		message.Remove();
		if (I(message["message_form"]) != 2)
			Add(r.Player, "life", 1);
		return Ok();
	}
	#endregion

	#region League (medals) and champion league
	static long LeagueLength => I(catalogue["leagueDays"], 7) * 86400L;
	static long LeaguePeriod => Now / LeagueLength;

	static List<JObject> LeagueMembers(long period, int type) => state["players"].Children<JProperty>().Select(x => (JObject)x.Value)
		.Where(o => o["league"] is JObject e && (long)e["period"] == period && I(e["type"]) == type)
		.OrderByDescending(o => I(o["league"]["honor"])).ThenBy(o => (string)o["ca_uid"]).ToList();

	/// <summary>Joins this week's league; a finished league whose reward is not taken answers without "message", so the
	/// client asks for the reward first.</summary>
	static JObject LeagueCheck(Request r)
	{
		JObject p = r.Player;
		if (I(p["game_level"]) < Math.Max(16, OptionInt("league_start_level", 16)))
			return new JObject { ["message"] = "no league", ["league_available"] = "N", ["join_available"] = "N" };
		JObject entry = p["league"] as JObject;
		if (entry != null && (long)entry["period"] < LeaguePeriod && I(entry["rewarded"]) == 0)
			return new JObject { ["league_end_time"] = ((long)entry["period"] + 1) * LeagueLength, ["join_league_type"] = entry["type"], ["max_league_type"] = I(p["max_league_type"], 1) };
		if (entry == null || (long)entry["period"] < LeaguePeriod)
			p["league"] = entry = new JObject { ["period"] = LeaguePeriod, ["type"] = I(p["next_league_type"], 1), ["honor"] = 0, ["rewarded"] = 0 };
		p["max_league_type"] = Math.Max(I(p["max_league_type"], 1), I(entry["type"]));
		return new JObject
		{
			["league_end_time"] = (LeaguePeriod + 1) * LeagueLength, ["join_league_type"] = entry["type"], ["league_end_level"] = I(p["game_level"]) + 5,
			["gap_time"] = 0, ["max_league_type"] = p["max_league_type"], ["message"] = "joined", ["league_available"] = "Y", ["join_available"] = "N",
		};
	}

	static JObject LeagueRank(Request r)
	{
		if (!(r.Player["league"] is JObject entry) || (long)entry["period"] != LeaguePeriod)
			return new JObject { ["message"] = "not joined" };
		List<JObject> members = LeagueMembers(LeaguePeriod, I(entry["type"]));
		return Ok(new JArray(members.Select((o, i) => new JObject
		{
			["ca_uid"] = o["ca_uid"], ["fb_uid"] = FbUID(o), ["honor_point"] = I(o["league"]["honor"]), ["fb_name"] = o["fname"], ["rank"] = i + 1,
		}))).Merge2("league_type", entry["type"]);
	}

	static JObject Merge2(this JObject o, string key, JToken value)
	{
		o[key] = value;
		return o;
	}

	/// <summary>The reward of the player's finished league: rank in it, promotion band (leagueResultInfo) and reward row
	/// (leagueRewardInfo: the first row whose rank reaches the player's).</summary>
	static JObject LeagueReward(Request r)
	{
		JObject p = r.Player;
		if (!(p["league"] is JObject entry))
			return new JObject { ["message"] = "no league" };
		if (I(entry["rewarded"]) == 1)
			return new JObject { ["message"] = "already received reward" };
		if ((long)entry["period"] >= LeaguePeriod)
			return new JObject { ["message"] = "league in progress" };
		int type = I(entry["type"]);
		int rank = LeagueMembers((long)entry["period"], type).FindIndex(o => o == p) + 1;
		JObject band = init["leagueResultInfo"].Children<JObject>().FirstOrDefault(b => I(b["league_type"]) == type && rank >= I(b["rank_s"]) && rank <= I(b["rank_e"]));
		int result = I(band?["league_result"]);
		int after = Math.Clamp(type + (result == 1 ? 1 : result == 2 ? -1 : 0), 1, I(catalogue["leagueMaxType"], 5));
		JObject reward = RewardRow(type, rank);
		int coins = I(reward?["reward_1"]) == 9 ? I(reward?["reward_1_num"]) : 0;
		Credit(p, 9, coins);
		Credit(p, I(reward?["reward_2"]), I(reward?["reward_2_num"]));
		entry["rewarded"] = 1;
		p["next_league_type"] = after;
		return new JObject
		{
			["league_rank"] = rank, ["reward_value"] = coins, ["league_before_type"] = type, ["league_after_type"] = after, ["league_result"] = result,
			["extra_reward_type"] = I(reward?["reward_2"]), ["extra_reward_value"] = I(reward?["reward_2_num"]), ["at_honor_point"] = I(entry["honor"]),
			["at_level"] = p["game_level"].ToString(), ["league_day_spent"] = Math.Min(I(catalogue["leagueDays"], 7), (Now - (long)entry["period"] * LeagueLength) / 86400).ToString(),
		};
	}

	static JObject RewardRow(int type, int rank) => rank <= 0 ? null : init["leagueRewardInfo"].Children<JObject>()
		.Where(x => I(x["league_type"]) == type && I(x["rank"]) >= rank).OrderBy(x => I(x["rank"])).FirstOrDefault();

	static long ChampLength => I(catalogue["champDays"], 7) * 86400L;
	static long ChampSeason => Now / ChampLength;

	static JArray ChampRanking(long season)
	{
		var members = state["players"].Children<JProperty>().Select(x => (JObject)x.Value).Where(o => o["champ"] is JObject c && (long)c["season"] == season)
			.OrderByDescending(o => I(o["champ"]["point"])).ThenBy(o => I(o["champ"]["seq"]));
		return new JArray(members.Select(o => new JObject
		{
			["mem_seq"] = o["champ"]["seq"], ["ca_uid"] = o["ca_uid"], ["fb_uid"] = o["fb_uid"], ["fname"] = o["fname"],
			["league_level"] = I(o["champ"]["level"]) + 1, ["league_point"] = I(o["champ"]["point"]),
		}));
	}

	/// <summary>The season now; only a player past the last normal level (MAX_LEVEL) may join it.</summary>
	static JObject ChampCheck(Request r)
	{
		bool joined = r.Player["champ"] is JObject c && (long)c["season"] == ChampSeason;
		string joinable = I(r.Player["game_level"]) > OptionInt("MAX_LEVEL", int.MaxValue - 1) ? "Y" : "N";
		return new JObject
		{
			["league_id"] = ChampSeason.ToString(), ["league_available"] = "Y", ["remain_time"] = (ChampSeason + 1) * ChampLength - Now, ["join_available"] = joinable,
			["join_league_id"] = joined ? ChampSeason.ToString() : "", ["league_level"] = (joined ? I(r.Player["champ"]["level"]) + 1 : 1).ToString(),
			["message"] = "", ["prev_rank_info"] = ChampRanking(ChampSeason - 1),
		};
	}

	static JObject ChampJoin(Request r)
	{
		JObject p = r.Player;
		if (p["champ"] is JObject old && (long)old["season"] == ChampSeason)
			return new JObject { ["success"] = true, ["message"] = "already joined" };
		if (p["champ"] is JObject previous && I(previous["rewarded"]) == 0)
			p["champ_unrewarded"] = previous;
		state["next_seq"] = I(state["next_seq"]) + 1;
		p["champ"] = new JObject { ["season"] = ChampSeason, ["seq"] = state["next_seq"], ["level"] = 0, ["point"] = 0, ["rewarded"] = 0 };
		return new JObject { ["success"] = true, ["message"] = "" };
	}

	/// <summary>The reward of a finished season the player took part in (leagueRewardInfo rows of league_type 99).</summary>
	static JObject ChampCheckReward(Request r)
	{
		JObject p = r.Player;
		JObject entry = p["champ"] is JObject c && (long)c["season"] < ChampSeason && I(c["rewarded"]) == 0 ? c : p["champ_unrewarded"] as JObject;
		if (entry == null)
			return new JObject { ["reward_available"] = "N", ["message"] = "no reward", ["rankInfo"] = new JArray() };
		JArray ranking = ChampRanking((long)entry["season"]);
		int rank = ranking.ToList().FindIndex(x => (string)x["ca_uid"] == (string)p["ca_uid"]) + 1;
		JObject reward = RewardRow(99, rank);
		Credit(p, I(reward?["reward_1"]), I(reward?["reward_1_num"]));
		Credit(p, I(reward?["reward_2"]), I(reward?["reward_2_num"]));
		entry["rewarded"] = 1;
		p.Remove("champ_unrewarded");
		return new JObject
		{
			["reward_available"] = "Y", ["league_rank"] = rank, ["league_point"] = I(entry["point"]),
			["reward_1_num"] = I(reward?["reward_1"]), ["reward_1_value"] = I(reward?["reward_1_num"]),
			["reward_2_num"] = I(reward?["reward_2"]), ["reward_2_value"] = I(reward?["reward_2_num"]), ["rankInfo"] = ranking, ["message"] = "",
		};
	}
	#endregion

	#region Event mission, daily mission, welcome-back, notices
	static long EventLength => I(catalogue["eventMission"]["days"], 7) * 86400L;

	static JObject EventState(JObject p)
	{
		int evID = (int)(Now / EventLength);
		if (!(p["event"] is JObject e) || I(e["ev_id"]) != evID)
			p["event"] = e = new JObject { ["ev_id"] = evID, ["counts"] = new JObject(), ["claimed"] = new JObject(), ["bonus"] = 0 };
		return e;
	}

	static JObject EventMission(JObject p)
	{
		JObject e = EventState(p), definition = (JObject)catalogue["eventMission"];
		return new JObject
		{
			["ev_id"] = e["ev_id"], ["remain_time"] = (I(e["ev_id"]) + 1) * EventLength - Now, ["completeRewardID"] = definition["completeRewardID"],
			["completeRewardCount"] = definition["completeRewardCount"], ["key_desc"] = definition["key_desc"],
			["missions"] = new JArray(definition["missions"].Select(m => new JObject
			{
				["ev_id"] = e["ev_id"], ["mid"] = m["mid"], ["type"] = m["type"], ["goalCount"] = m["goalCount"], ["currentCount"] = I(e["counts"][(string)m["mid"]]),
				["rewardID"] = m["rewardID"], ["rewardCount"] = m["rewardCount"], ["clear_date"] = (string)e["claimed"][(string)m["mid"]] ?? "",
			})),
		};
	}

	static JToken Mission(int mid) => catalogue["eventMission"]["missions"].FirstOrDefault(m => I(m["mid"]) == mid);

	static JObject EventProgress(Request r)
	{
		JObject e = EventState(r.Player);
		JToken mission = Mission(r.Int("mid"));
		if (mission == null || r.Int("ev_id") != I(e["ev_id"]))
			return new JObject { ["success"] = false, ["result"] = "no such mission" };
		e["counts"][r.Int("mid").ToString()] = Math.Min(I(mission["goalCount"]), I(e["counts"][r.Int("mid").ToString()]) + r.Int("count"));
		return Ok(I(e["counts"][r.Int("mid").ToString()]).ToString());
	}

	static JObject EventClaim(Request r)
	{
		JObject e = EventState(r.Player);
		string mid = r.Int("mid").ToString();
		JToken mission = Mission(r.Int("mid"));
		if (mission == null || r.Int("ev_id") != I(e["ev_id"]) || e["claimed"][mid] != null || I(e["counts"][mid]) < I(mission["goalCount"]))
			return Fail("mission not finished");
		e["claimed"][mid] = Date(Now);
		Credit(r.Player, I(mission["rewardID"]), I(mission["rewardCount"]));
		return Ok();
	}

	static JObject EventBonus(Request r)
	{
		JObject e = EventState(r.Player), definition = (JObject)catalogue["eventMission"];
		if (r.Int("ev_id") != I(e["ev_id"]) || I(e["bonus"]) == 1 || definition["missions"].Any(m => e["claimed"][(string)m["mid"]] == null))
			return Fail("missions not all claimed");
		e["bonus"] = 1;
		Credit(r.Player, I(definition["completeRewardID"]), I(definition["completeRewardCount"]));
		return Ok();
	}

	/// <summary>The daily mission: the day's gift levels (the player's next levels, once started) and those rewarded.</summary>
	static JObject Welrolin(JObject p)
	{
		long day = Now / 86400;
		if (!(p["welrolin"] is JObject w) || (long)w["day"] != day)
			p["welrolin"] = w = new JObject { ["day"] = day, ["gids"] = new JArray(), ["rewarded"] = new JArray() };
		return new JObject
		{
			["code"] = 200, ["happinessGids"] = string.Join(",", w["gids"]), ["happinessRewardedGids"] = string.Join(",", w["rewarded"]),
			["happinessRemainTime"] = (day + 1) * 86400 - Now, ["happinessRewardInfo"] = catalogue["welrolin"]["rewards"].DeepClone(),
		};
	}

	static JObject WelrolinStart(Request r)
	{
		Welrolin(r.Player);
		JObject w = (JObject)r.Player["welrolin"];
		int level = I(r.Player["game_level"]), last = OptionInt("MAX_LEVEL", int.MaxValue - 1);
		if (!w["gids"].Any())
			w["gids"] = new JArray(Enumerable.Range(level + 1, I(catalogue["welrolin"]["gids"], 3)).Where(g => g <= last));
		return Ok().Merge2("happinessGids", string.Join(",", w["gids"]));
	}

	/// <summary>Rewards the next of the day's levels the player has reached; its step's rewards are credited.</summary>
	static JObject WelrolinReward(Request r)
	{
		Welrolin(r.Player);
		JObject w = (JObject)r.Player["welrolin"];
		JToken gid = w["gids"].FirstOrDefault(g => I(g) <= I(r.Player["game_level"]) && !w["rewarded"].Any(x => I(x) == I(g)));
		if (gid == null)
			return new JObject { ["success"] = false, ["code"] = "400" };
		((JArray)w["rewarded"]).Add(I(gid));
		JToken step = catalogue["welrolin"]["rewards"].FirstOrDefault(s => I(s["step"]) == w["rewarded"].Count());
		for (int k = 1; k <= 5 && step != null; k++)
			Credit(r.Player, I(step["reward_" + k]), I(step["reward_" + k + "_num"]));
		return new JObject { ["code"] = "200" };
	}

	static JObject Welcomeback(Request r)
	{
		JToken offer = init["welcomeback"];
		if (I(offer?["sid"]) <= 0 || I(r.Player["welcomeback"]) == I(offer["sid"]))
			return Fail("no welcome-back reward");
		r.Player["welcomeback"] = offer["sid"];
		Credit(r.Player, I(offer["reward_1"]), I(offer["reward_1_num"]));
		Credit(r.Player, I(offer["reward_2"]), I(offer["reward_2_num"]));
		return Ok();
	}

	static JObject NoticeReward(Request r)
	{
		JToken notice = Find(init["notice"], "nid", r.Int("nid"));
		JArray taken = r.Player["notices"] as JArray ?? new JArray();
		if (notice == null || taken.Any(x => (int)x == r.Int("nid")))
			return Fail("no notice reward");
		taken.Add(r.Int("nid"));
		r.Player["notices"] = taken;
		for (int k = 1; k <= 3; k++)
			Credit(r.Player, I(notice["reward_" + k]), I(notice["reward_" + k + "_num"]));
		return Ok();
	}

	/// <summary>After dormantDays away, a daily reward for each of the next seven days; null when none runs.</summary>
	static JObject Dormant(JObject p)
	{
		if (!(p["dormant"] is JObject d) || Now - (long)d["start"] >= 7 * 86400L)
			return null;
		long days = (Now - (long)d["start"]) / 86400 + 1;
		return new JObject
		{
			["days_num"] = days, ["can_receive"] = I(d["claimed"]) < days ? 1 : 0, ["remain_time"] = (long)d["start"] + days * 86400 - Now,
			["rewardInfo"] = catalogue["dormantRewards"].DeepClone(),
		};
	}

	static JObject ClaimDormant(Request r)
	{
		JObject info = Dormant(r.Player);
		if (info == null || I(info["can_receive"]) == 0)
			return Fail("nothing to claim");
		Add(r.Player["dormant"], "claimed", 1);
		JToken day = Find(catalogue["dormantRewards"], "days", I(r.Player["dormant"]["claimed"]));
		for (int k = 1; k <= 7 && day != null; k++)
			Credit(r.Player, I(day["reward_" + k]), I(day["reward_" + k + "_num"]));
		return Ok();
	}
	#endregion
}
