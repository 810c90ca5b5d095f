// The start: plays Unity's part. It builds the first scene's objects, runs the first frame so the
// config loads, then runs one command a line from standard input.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	/// The first scene as a scene would hold it: the config object and the exit page.
	public static gameConfigs BuildScene (string configUrl)
	{
		GameObject exitPage = new GameObject ("ExitPage");
		ExitPageImage exit = exitPage.AddComponent<ExitPageImage> ();
		exit.exitPop = new GameObject ("ExitPopup");
		exit.exitPop.SetActive (false);
		exitPage.SetActive (false);

		GameObject configObject = new GameObject ("gameConfigs");
		gameConfigs configs = configObject.AddComponent<gameConfigs> ();
		configObject.AddComponent<GameConfigs2015> ();
		configObject.AddComponent<AdService> ();
		configs.backupLink = configUrl;
		configs.testingBuild = false;
		configs.newExitObjectU5 = exitPage;
		configs.AsyncLoaderObj = new GameObject ("AsyncLoader");
		new GameObject ("Menu");
		new GameObject ("Canvas_Menu");
		return configs;
	}

	static void Main (string[] args)
	{
		if (args.Length < 1) {
			Console.WriteLine ("usage: CONFIG_URL [REFERRER]");
			return;
		}
		// With no second argument the referrer is the empty string.
		AndroidJavaClass.referrer = args.Length > 1 ? args[1] : string.Empty;
		gameConfigs configs = BuildScene (args[0]);
		ExitPageImage exit = configs.newExitObjectU5.GetComponent<ExitPageImage> ();
		EngineHost.RunFrame ();

		string line;
		// Stops at end of input, or once Application.Quit has been called, as "yes" does.
		while (!Application.hasQuit && (line = Console.ReadLine ()) != null) {
			string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			try {
				switch (words[0]) {
				case "page":
					// Level and theme default to 0; a page command without a name throws and is
					// logged below.
					configs.runActions (words[1], words.Length > 2 ? int.Parse (words[2]) : 0, words.Length > 3 ? int.Parse (words[3]) : 0);
					break;
				case "back":
					EngineHost.RunFrame (0.02f, KeyCode.Escape);
					break;
				case "yes":
					exit.ExitYes ();
					break;
				case "no":
					exit.ExitNo ();
					break;
				case "moregames":
					gameConfigs.moreGames ();
					break;
				case "loader":
					configs.showAsyncLoader ();
					break;
				case "wait":
					// Runs 0.02 s frames past the mark so due Invokes fire; "wait 1" at timeScale
					// 1 is about 50 frames.
					float end = Time.time + float.Parse (words[1]);
					while (Time.time < end)
						EngineHost.RunFrame ();
					break;
				case "scene":
					SceneManager.LoadSceneAsync (words[1]);
					break;
				case "open":
				case "close":
					(GameObject.Find (words[1]) ?? new GameObject (words[1])).SetActive (words[0] == "open");
					break;
				default:
					Console.WriteLine ("unknown command: " + line);
					continue;
				}
			} catch (Exception e) {
				// Any failing command is logged and the loop goes on.
				Debug.Log (e);
			}
			Console.WriteLine ("scene: " + Application.loadedLevelName + " | timeScale: " + Time.timeScale
				+ " | exit page: " + (exit.gameObject.activeSelf ? "shown" : "hidden")
				+ " | exit popup: " + (exit.exitPop.activeSelf ? "open" : "closed"));
		}
	}
}
