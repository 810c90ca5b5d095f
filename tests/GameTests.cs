/*
 * Tests drive the game's scripts through the engine classes and check what they leave behind. The
 * constructor sends Console output to a per-test log and resets engine and script statics. Start
 * builds the scene with Program.BuildScene, using config XML written to a temp file, adds
 * Recorders and runs the first frame, which loads the config. Each test then runs frames, loads
 * scenes or calls script methods. It checks statics, object activity, TakeLog output and the
 * messages that Recorder lists for its objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The scripts keep their state in statics: one test at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Stands for the scene scripts that receive the messages.
public class Recorder : MonoBehaviour
{
	/// <summary>
	/// Shared by every Recorder, with entries such as "AsyncLoader.showme"; the constructor clears
	/// it so each test sees only its own messages.
	/// </summary>
	public static List<string> got = new List<string> ();
	void showme () { got.Add (gameObject.name + ".showme"); }
	void hideme () { got.Add (gameObject.name + ".hideme"); }
	void CheckBack () { got.Add (gameObject.name + ".CheckBack"); }
	void DisconnectAndClose () { got.Add (gameObject.name + ".DisconnectAndClose"); }
	void OpenMenu () { got.Add (gameObject.name + ".OpenMenu"); }
}

public class GameTests
{
	/// <summary>
	/// The rate node's 250 is the RateCoins the first test expects; one theory case drops that node
	/// to make loading fail.
	/// </summary>
	const string Popups = "<discountpopup/><rate ratecoins='250'/><unlockallbikes/><share/>";
	/// <summary>
	/// Debug.Log writes to Console, so once SetOut points here, everything the scripts log collects
	/// in this writer.
	/// </summary>
	readonly StringWriter log = new StringWriter ();
	gameConfigs configs;

	// Play starts anew from the first scene.
	public GameTests ()
	{
		// Redirected before Reset and Start so that output logged while the scene loads lands in
		// this test's log.
		Console.SetOut (log);
		EngineHost.Reset ();
		// These page lists are static and outlive a test; without clearing them, promo entries
		// from earlier configs would pile up and break the count asserts.
		foreach (List<string> page in new[] { gameConfigs.MENUfs, gameConfigs.INGAMEfs, gameConfigs.LEVELCOMPLETEfs, gameConfigs.LEVELFAILfs, gameConfigs.OTHERSfs })
			page.Clear ();
		// A known baseline: 950 and true are the values the failure tests expect to survive when
		// config loading stops early.
		gameConfigs.ForMobile = true;
		gameConfigs.countToFetchTopLevels = 950;
		gameConfigs.isMultiPlayerFunRequire = true;
		GameConfigs2015.MoreGameImages.Clear ();
		Recorder.got.Clear ();
		// Emptied so the menu page test can see it filled from AndroidJavaClass.referrer.
		gameConfigs.myReferrer = string.Empty;
		AndroidJavaClass.referrer = "utm_source=test";
	}

	/// <summary>
	/// With every default, the path is "&lt;gameconfigs&gt;&lt;mpad need='false'
	/// linkto='L'/&gt;&lt;gamedata st='13r_x'/&gt;" plus the popups and a moregames node whose one
	/// image is missing.png, which WWW cannot read from disk, so no image is stored.
	/// </summary>
	static string Config (string gamedata = "st='13r_x'", string mpad = "need='false' linkto='L'", string popups = Popups, string img = "missing.png")
	{
		return "<gameconfigs><mpad " + mpad + "/><gamedata " + gamedata + "/>" + popups
			+ "<moregames><game img='" + img + "'/></moregames></gameconfigs>";
	}

	// The first scene, as the start builds it, with the config at a file; the first frame loads it.
	void Start (string config, bool testingBuild = false)
	{
		// GetTempFileName creates an empty file; with no config it is deleted so that the download
		// fails.
		string path = Path.GetTempFileName ();
		if (config != null)
			File.WriteAllText (path, config);
		else
			File.Delete (path);
		configs = Program.BuildScene (path);
		// Set after BuildScene but before the first frame, so the Start calls in that frame
		// already see it.
		configs.testingBuild = testingBuild;
		// Added before the first frame, so hideme and showme sent to these objects during loading
		// are recorded too.
		configs.AsyncLoaderObj.AddComponent<Recorder> ();
		GameObject.Find ("Canvas_Menu").AddComponent<Recorder> ();
		EngineHost.RunFrame ();
	}

	// A PNG header of a 3 x 2 image.
	static string Png ()
	{
		string png = Path.GetTempFileName ();
		File.WriteAllBytes (png, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 3, 0, 0, 0, 2 });
		return png;
	}

	/// <summary>
	/// Clearing after reading lets each assert look only at output since the previous call.
	/// </summary>
	string TakeLog ()
	{
		string text = log.ToString ();
		log.GetStringBuilder ().Clear ();
		return text;
	}

	GameObject ExitPage { get { return configs.newExitObjectU5; } }
	GameObject ExitPopup { get { return ExitPage.GetComponent<ExitPageImage> ().exitPop; } }

	GameObject Open (string name, bool active = true)
	{
		// Reuses an object of that name or creates one, and adds a Recorder only once; a second
		// Recorder would record every message twice.
		GameObject o = GameObject.Find (name) ?? new GameObject (name);
		o.SetActive (active);
		if (o.GetComponent<Recorder> () == null)
			o.AddComponent<Recorder> ();
		return o;
	}

	[Fact]
	public void ConfigAtStartAppliesItsValues ()
	{
		string png = Png ();
		// A rating saved before loading is expected to survive the config load.
		PlayerPrefs.SetString ("rated", "true");
		Start (Config ("st='2' fetchCount='123' videotut='V' isMulti='false'", "need='true' linkto='L'", Popups, png));

		Assert.Equal ("L", gameConfigs.menuAdClickLink);
		Assert.Equal ("false", PlayerPrefs.GetString (gameConfigs.NoAdsDone));
		Assert.Equal ("true", PlayerPrefs.GetString ("rated"));
		Assert.Equal (new[] { "Actionpromo" }, gameConfigs.INGAMEfs);
		Assert.Equal (250, configs.RateCoins);
		Assert.Equal (123, gameConfigs.countToFetchTopLevels);
		Assert.Equal ("V", gameConfigs.TutorialVideo);
		Assert.False (gameConfigs.isMultiPlayerFunRequire);
		Assert.Equal (new[] { png }, GameConfigs2015.allMoregamesImgData);
		Assert.Equal (3, GameConfigs2015.MoreGameImages[png].width);
	}

	[Fact]
	public void FailedDownloadParsesTheBundledConfig ()
	{
		// With no file the download fails; the test expects the backup error logged and 500 for
		// both counts.
		Start (null);

		Assert.Contains ("Unity XMl Backup ERROR22", TakeLog ());
		Assert.Equal (500, configs.RateCoins);
		Assert.Equal (500, gameConfigs.countToFetchTopLevels);
		Assert.False (gameConfigs.isMultiPlayerFunRequire);
	}

	[Theory]
	[InlineData ("false", false, "MainMenu")]
	[InlineData ("true", false, "")]
	[InlineData ("false", true, "")]
	public void MenuLoadsTwoSecondsLaterOnlyWithoutMenuAd (string need, bool testingBuild, string scene)
	{
		Start (Config (mpad: "need='" + need + "' linkto='L'"), testingBuild);
		// Start's frame already moved time to 0.02, so this reaches 1.92 with no scene yet, and
		// the next frame brings it to 2.02.
		EngineHost.RunFrame (1.9f);
		Assert.Equal ("", Application.loadedLevelName);

		EngineHost.RunFrame (0.1f);
		Assert.Equal (scene, Application.loadedLevelName);
		// When the menu loads, AsyncLoader is expected to get hideme and nothing else.
		Assert.Equal (scene == "" ? new string[0] : new[] { "AsyncLoader.hideme" }, Recorder.got);
	}

	[Fact]
	public void RunActionsRunsEachPagesActionsCountsAndAdEvents ()
	{
		Start (Config ());
		// Drops the startup output so that each page's log stands alone.
		TakeLog ();

		configs.runActions (gameConfigs.MENU_page);
		string menu = TakeLog ();
		Assert.Contains ("Run Action****************Actionpromo", menu);
		Assert.Contains ("Ad event: onMenuPageAdEvent", menu);
		Assert.Equal ("utm_source=test", gameConfigs.myReferrer);

		// The two calls are expected to leave uniqueUsers at 1, because myUniquefun sets it only
		// when the key is absent, while allUsers gains one per call.
		configs.runActions (gameConfigs.INGAME_page, 4, 2);
		configs.runActions (gameConfigs.INGAME_page, 4, 2);
		string ingame = TakeLog ();
		Assert.DoesNotContain ("Run Action", ingame);
		Assert.Contains ("Ad event: onIngamePageEvent", ingame);
		Assert.Equal (1, PlayerPrefs.GetInt ("uniqueUsers"));
		Assert.Equal (2, PlayerPrefs.GetInt ("allUsers"));

		configs.runActions (gameConfigs.LEVELCOMPLETE_page);
		string complete = TakeLog ();
		Assert.Contains ("Run Action****************Actionpromo", complete);
		Assert.Contains ("Ad event: onLevelCompletePageAdEvent", complete);
		Assert.Equal (1, PlayerPrefs.GetInt ("levelCompletes"));

		configs.runActions (gameConfigs.LEVELFAIL_page);
		// The level fail page is expected to log the level complete ad event.
		Assert.Contains ("Ad event: onLevelCompletePageAdEvent", TakeLog ());
		Assert.Equal (1, PlayerPrefs.GetInt ("levelFails"));

		configs.runActions (gameConfigs.OTHER_page);
		string others = TakeLog ();
		Assert.DoesNotContain ("Run Action", others);
		Assert.Contains ("Ad event: onOthersPageAdEvent", others);
	}

	[Fact]
	public void PromoGoesToThePagesOfTheFirstPartOfSt ()
	{
		// Each digit before the r adds one promo entry to a page: 1 menu, 2 ingame, 3 level
		// complete, 4 level fail, 5 others. The two 1s give the menu two entries.
		Start (Config ("st='112345r9_6'"));

		Assert.Equal (2, gameConfigs.MENUfs.Count);
		Assert.Single (gameConfigs.INGAMEfs);
		Assert.Single (gameConfigs.LEVELCOMPLETEfs);
		Assert.Single (gameConfigs.LEVELFAILfs);
		Assert.Single (gameConfigs.OTHERSfs);
	}

	[Fact]
	public void NotForMobileOnlyKeepsLevelAndTheme ()
	{
		Start (Config ());
		TakeLog ();
		// Turned off after loading; runActions is then expected only to store level 7 and theme 3,
		// logging nothing.
		gameConfigs.ForMobile = false;

		configs.runActions (gameConfigs.INGAME_page, 7, 3);

		Assert.Equal (7, gameConfigs.currentLevelNumberU5);
		Assert.Equal (3, gameConfigs.currentLevelThemeNoU5);
		Assert.Equal ("", TakeLog ());
	}

	/// <summary>
	/// The cases are, in order: no st, no need, no rate node, and fetchCount 95o, which is not a
	/// number. Each is expected to log an exception and leave the later values at the constructor's
	/// baseline.
	/// </summary>
	[Theory]
	[InlineData ("fetchCount='5' isMulti='false'", "need='false' linkto='L'", Popups)]
	[InlineData ("st='1' fetchCount='5' isMulti='false'", "linkto='L'", Popups)]
	[InlineData ("st='1' fetchCount='5' isMulti='false'", "need='false' linkto='L'", "<discountpopup/><unlockallbikes/><share/>")]
	[InlineData ("st='1' fetchCount='95o' isMulti='false'", "need='false' linkto='L'", Popups)]
	public void MissingRequiredValueOrBadFetchCountStopsTheRest (string gamedata, string mpad, string popups)
	{
		Start (Config (gamedata, mpad, popups));

		Assert.Contains ("Exception", TakeLog ());
		Assert.Equal (950, gameConfigs.countToFetchTopLevels);
		Assert.True (gameConfigs.isMultiPlayerFunRequire);
	}

	[Fact]
	public void ShortRateCoinsEmptyFetchCountAndIsMultiOtherThanTrue ()
	{
		// The test expects a ratecoins of 5 to give 1000, an empty fetchCount to keep 950, and
		// True with a capital letter to count as not true.
		Start (Config ("st='1' fetchCount='' isMulti='True'", popups: "<discountpopup/><rate ratecoins='5'/><unlockallbikes/><share/>"));

		Assert.Equal (1000, configs.RateCoins);
		Assert.Equal (950, gameConfigs.countToFetchTopLevels);
		Assert.False (gameConfigs.isMultiPlayerFunRequire);
	}

	[Fact]
	public void BackKeyInMainMenuOpensTheExitPopup ()
	{
		Start (Config ());
		SceneManager.LoadSceneAsync ("MainMenu");
		// Paused before the back key, which is expected to set timeScale back to 1.
		Time.timeScale = 0;

		EngineHost.RunFrame (0.02f, KeyCode.Escape);

		Assert.Equal (1, Time.timeScale);
		Assert.True (ExitPage.activeSelf);
		Assert.True (ExitPopup.activeSelf);
	}

	[Theory]
	[InlineData ("MainMenu", "ConnectingPlayers", "ConnectingPlayers.DisconnectAndClose")]
	[InlineData ("MainMenu", "StorePage", "Canvas_Menu.CheckBack")]
	[InlineData ("MainMenu", "DailBonus", "Canvas_Menu.CheckBack")]
	[InlineData ("Level1", "StorePage", null)]
	public void BackKeyGoesBackInsteadOfThePopup (string scene, string open, string message)
	{
		Start (Config ());
		SceneManager.LoadSceneAsync (scene);
		// ConnectingPlayers is made inactive first, so it counts as open only in the case that
		// opens it again.
		Open ("ConnectingPlayers", false);
		Open (open);

		EngineHost.RunFrame (0.02f, KeyCode.Escape);

		Assert.True (ExitPage.activeSelf);
		Assert.False (ExitPopup.activeSelf);
		// hideme messages are filtered out, leaving only the back routing message, which the
		// Level1 case expects to be absent.
		Assert.Equal (message == null ? new string[0] : new[] { message }, Recorder.got.FindAll (m => !m.EndsWith ("hideme")));
	}

	[Fact]
	public void BackPressedHandlerTakesOverTheBackKey ()
	{
		Start (Config ());
		SceneManager.LoadSceneAsync ("MainMenu");
		int called = 0;
		ExitPageImage.BackPressed handler = () => called++;
		// The event is static, so the handler is removed in finally to keep it from reaching later
		// tests.
		ExitPageImage.BackPressedEvent += handler;
		try {
			EngineHost.RunFrame (0.02f, KeyCode.Escape);
		} finally {
			ExitPageImage.BackPressedEvent -= handler;
		}

		Assert.Equal (1, called);
		Assert.False (ExitPopup.activeSelf);
	}

	[Fact]
	public void ExitPopupButtonsQuitOrClose ()
	{
		Start (Config ());
		SceneManager.LoadSceneAsync ("MainMenu");
		EngineHost.RunFrame (0.02f, KeyCode.Escape);
		ExitPageImage exit = ExitPage.GetComponent<ExitPageImage> ();

		exit.ExitNo ();
		Assert.False (ExitPage.activeSelf);
		Assert.False (ExitPopup.activeSelf);
		Assert.False (Application.hasQuit);

		exit.ExitYes ();
		Assert.True (Application.hasQuit);
	}

	[Theory]
	[InlineData (true, "StorePage", "Canvas_Menu.CheckBack", true)]
	[InlineData (true, "SelectMultiPlayerWorld", "SelectMultiPlayerWorld.OpenMenu", false)]
	[InlineData (false, "Shop", "Canvas_Menu.CheckBack", true)]
	[InlineData (true, "Shop", null, false)]
	public void HideInMenuSceneRoutesByOpenObjects (bool menuActive, string open, string message, bool popupStaysOpen)
	{
		Start (Config ());
		SceneManager.LoadSceneAsync ("MENU");
		Open ("Menu", menuActive);
		Open (open);
		// The popup is opened by hand and the recordings cleared, so only Hide's effect and
		// messages are checked.
		ExitPopup.SetActive (true);
		Recorder.got.Clear ();

		ExitPage.GetComponent<ExitPageImage> ().Hide ();

		Assert.False (ExitPage.activeSelf);
		Assert.Equal (popupStaysOpen, ExitPopup.activeSelf);
		Assert.Equal (message == null ? new string[0] : new[] { message }, Recorder.got);
	}

	[Theory]
	[InlineData (true)]
	[InlineData (false)]
	public void MoreGamesShowsOnlyOnceTheFirstImageIsDownloaded (bool downloaded)
	{
		// missing.png fails to download, so only the PNG case stores the first image that
		// moreGames is expected to need.
		Start (Config (img: downloaded ? Png () : "missing.png"));

		gameConfigs.moreGames ();

		Assert.Equal (downloaded, ExitPage.activeSelf);
	}

	[Fact]
	public void ShowAsyncLoaderSendsShowme ()
	{
		Start (Config ());

		configs.showAsyncLoader ();

		Assert.Equal (new[] { "AsyncLoader.showme" }, Recorder.got);
	}
}
