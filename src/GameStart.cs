using System.Collections;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// The title scene's start object. It lives for the whole run and carries the cross-scene managers
/// wired in the inspector (MetaContentsManager with its league, STM, piggy-bank and event-mission
/// parts). It makes the managers that must run from the start, sets up the consent check, the
/// strings, Facebook and the version check, and signs a returning player in, which the title waits
/// for.
/// </summary>
public class GameStart : Singleton<GameStart>
{
	public MetaContentsManager metaContentsManager;

	protected GameStart() { }

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		// The play session, timed by the app events, starts with the app.
		GameGlobalData.SessionStartTime = System.DateTime.Now;

		// Made now rather than on first use: the store starts up, stashed receipts load, play
		// queued offline syncs once online, and local pushes start.
		_ = Singleton<InAppManager>.Instance;
		_ = Singleton<ReceiptStash>.Instance;
		_ = Singleton<OfflineDataManager>.Instance;
		_ = Singleton<LocalPushManager>.Instance;
	}

	void Start()
	{
		Singleton<CoppaGDPRChecker>.Instance.Initialize();
		// The title's consent step (Login) waits for this answer.
		Singleton<NetworkManager>.Instance.ReqTiltingPP(value => CoppaGDPRChecker.tiltingPP = value);
		Singleton<LocaleManager>.Instance.Initialize();
		// FacebookManager starts Facebook's init in its Awake.
		_ = Singleton<FacebookManager>.Instance;
		Singleton<NetworkManager>.Instance.SendCheckVersionOnly();
		StartCoroutine(SignInReturningPlayer());
	}

	/// <summary>
	/// A player who has passed the title before enters on their own (Login.moveToLobby), waiting for
	/// the sign-in; once Facebook's init tells whether they are logged in, sign in and load the game
	/// init. A first-time player signs in from the title's buttons instead.
	/// </summary>
	IEnumerator SignInReturningPlayer()
	{
		if (Singleton<LocalDataManager>.Instance.GetFirstTitleShow() == 0)
		{
			yield break;
		}
		yield return new WaitUntil(() => FB.IsInitialized);
		Singleton<NetworkManager>.Instance.proxy.SetGameInitDataAfterSendAuth(null);
	}
}
