/// <summary>
/// Sound names for AudioManager: each is the name of a clip under Resources/Sound.
/// </summary>
public static class SoundCommon
{
	/// <summary>
	/// Each value is the string used to look the clip up, so a clip renamed under Resources/Sound
	/// needs its value changed to match; the constant name alone does not matter.
	/// </summary>
	public const string BRONZE_TROPHY_CLEAR = "BRONZE_TROPHY_CLEAR";
	public const string BUNNY_QUEST = "BUNNY_QUEST";
	/// <summary>
	/// QuestPopup and Stage play this through AudioManager.PlayEffect as the first step of an
	/// accepted click, after their guard checks have passed.
	/// </summary>
	public const string BUTTON_CLICK = "BUTTON_CLICK";
	public const string BUTTON_CLOSE_CLICK = "BUTTON_CLOSE_CLICK";
	/// <summary>
	/// The champ league crown has four separate clips: appear, collect, and two numbered get
	/// sounds, each its own file.
	/// </summary>
	public const string CHAMP_LEAGUE_CROWN_APPEAR = "CHAMP_LEAGUE_CROWN_APPEAR";
	public const string CHAMP_LEAGUE_CROWN_COLLECT = "CHAMP_LEAGUE_CROWN_COLLECT";
	public const string CHAMP_LEAGUE_CROWN_GET_1 = "CHAMP_LEAGUE_CROWN_GET_1";
	public const string CHAMP_LEAGUE_CROWN_GET_2 = "CHAMP_LEAGUE_CROWN_GET_2";
	/// <summary>
	/// The trophy clears come as four clips, one per trophy kind: bronze, silver, gold and crystal.
	/// </summary>
	public const string CRYSTAL_TROPHY_CLEAR = "CRYSTAL_TROPHY_CLEAR";
	public const string FAIL_ANIMATION = "FAIL_ANIMATION";
	public const string FINALE_TOYPARTY = "FINALE_TOYPARTY";
	public const string GACHA_BALL_OPEN = "GACHA_BALL_OPEN";
	public const string GACHA_MACHINE = "GACHA_MACHINE";
	public const string GET_COIN_UI = "GET_COIN_UI";
	public const string GIFT_BOX_LAND = "GIFT_BOX_LAND";
	public const string GIFT_BOX_OPEN = "GIFT_BOX_OPEN";
	public const string GOLD_TROPHY_CLEAR = "GOLD_TROPHY_CLEAR";
	/// <summary>
	/// Background music is two plain tracks plus a treasure track for in-game, and the same three
	/// for the lobby; each is a distinct clip name.
	/// </summary>
	public const string INGAME_BGM = "INGAME_BGM";
	public const string INGAME_BGM_2 = "INGAME_BGM_2";
	public const string INGAME_BGM_TREASURE = "INGAME_BGM_TREASURE";
	public const string INGAME_FAIL_POPUP = "INGAME_FAIL_POPUP";
	public const string INGAME_START_POPUP = "INGAME_START_POPUP";
	/// <summary>
	/// These two values keep the mixed case of their constant names, because the value is the clip
	/// name itself.
	/// </summary>
	public const string Icon_Move = "Icon_Move";
	public const string Icon_Move_Crystal = "Icon_Move_Crystal";
	public const string LEAGUE_DEMOTION = "LEAGUE_DEMOTION";
	public const string LEAGUE_PROMOTION = "LEAGUE_PROMOTION";
	public const string LEAGUE_STAY = "LEAGUE_STAY";
	public const string LOBBY_BGM = "LOBBY_BGM";
	public const string LOBBY_BGM_2 = "LOBBY_BGM_2";
	public const string LOBBY_BGM_TREASURE = "LOBBY_BGM_TREASURE";
	public const string MAP_MOVE = "MAP_MOVE";
	/// <summary>
	/// Used as spelled; each of these two values names its own clip.
	/// </summary>
	public const string ONE_CELAR_LEVEL_BALL = "ONE_CELAR_LEVEL_BALL";
	public const string ONE_CLEAR_HAT_OFF = "ONE_CLEAR_HAT_OFF";
	public const string PIGGY_COIN_REJECT = "PIGGY_COIN_REJECT";
	public const string POPUP_CLOSE = "POPUP_CLOSE";
	public const string POPUP_OPEN = "POPUP_OPEN";
	public const string SILVER_TROPHY_CLEAR = "SILVER_TROPHY_CLEAR";
	public const string TR_CLEARCHECK = "TR_CLEARCHECK";
	public const string TUTORIAL = "TUTORIAL";
	public const string WELCOMEBACK_BOX_OPEN = "WELCOMEBACK_BOX_OPEN";
	public const string WELCOMEBACK_COMPLETE = "WELCOMEBACK_COMPLETE";
	/// <summary>
	/// The WELROLIN sounds go with the mascot that Stage spawns according to its feeling; the
	/// feeling change and gauge change are separate clips.
	/// </summary>
	public const string WELROLIN_FEELING_CHANGE = "WELROLIN_FEELING_CHANGE";
	public const string WELROLIN_GAGE_CHANGE = "WELROLIN_GAGE_CHANGE";
}
