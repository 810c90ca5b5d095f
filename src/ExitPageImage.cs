using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// This script is used to show hide our back button extra layout
/// in game or main menu etc, plus call event if assigned to any object
/// </summary>
public class ExitPageImage : MonoBehaviour
{
	public static ExitPageImage obj;
	public Image img2;
	public GameObject exitPop, ingameExitPop, editorExitPop;

	public static bool isLevelCompleted = false, isLevelFailed = false;
	private void Awake ()
	{
		// Only the most recently awoken instance is kept here; moreGames calls showMoreGames
		// through this field, so it is null until an instance has run Awake.
		obj = this;
	}

	public static event BackPressed BackPressedEvent;

	public static string Linktonavigate = string.Empty;

	public delegate void BackPressed ();

	/// <summary>
	/// This function is used to show exit page extra cavas object
	/// </summary>
	public void Show ()
	{
		Debug.Log(" back show");
		// Time scale is reset in both Show and Hide so a paused game resumes while the popup is up
		// or after it closes.
		Time.timeScale = 1;

		gameObject.SetActive (true);

		// When any handler is subscribed, it takes over the back press entirely and the
		// scene-specific checks below are skipped.
		if (BackPressedEvent != null) {
			BackPressedEvent ();
			return;
		}

		// Only scenes whose name contains "MainMenu" get the popup logic; in other scenes Show
		// just activates this object.
		if (Application.loadedLevelName.Contains ("MainMenu")) {
			// An active matchmaking panel takes priority: back disconnects it instead of opening
			// the exit popup.
			if (GameObject.Find ("ConnectingPlayers") != null && GameObject.Find ("ConnectingPlayers").activeSelf) {
				GameObject.Find ("ConnectingPlayers").SendMessage ("DisconnectAndClose");
			} else if (GameObject.Find ("Menu") != null && GameObject.Find ("Menu").activeSelf) {
				// Store and daily bonus pages are closed through the menu canvas first, so the
				// exit popup appears only when neither is open.
				if (GameObject.Find ("StorePage") != null && GameObject.Find ("StorePage").activeSelf) {
					GameObject.Find ("Canvas_Menu").SendMessage ("CheckBack");
				} else if (GameObject.Find ("DailBonus") && GameObject.Find ("DailBonus").activeSelf) {
					GameObject.Find ("Canvas_Menu").SendMessage ("CheckBack");
				} else {
					exitPop.SetActive (true);
				}
			}
		}
	}

	/// <summary>
	/// This function is used to hide exit page extra cavas object
	/// </summary>
	public void Hide ()
	{
		Debug.Log(" back hide");
		Time.timeScale = 1;

		gameObject.SetActive (false);
		// The match is case-sensitive and uses "MENU", unlike the "MainMenu" check in Show, so a
		// scene named "MainMenu" falls to the else branch and only hides the popup.
		if (Application.loadedLevelName.Contains ("MENU")) {
			if (GameObject.Find ("Menu") != null && GameObject.Find ("Menu").activeSelf) {
				if (GameObject.Find ("SelectMultiPlayerWorld") != null && GameObject.Find ("SelectMultiPlayerWorld").activeSelf) {
					GameObject.Find ("SelectMultiPlayerWorld").SendMessage ("OpenMenu");
				}
				if (GameObject.Find ("StorePage") != null && GameObject.Find ("StorePage").activeSelf) {
					GameObject.Find ("Canvas_Menu").SendMessage ("CheckBack");
				} else {
					exitPop.SetActive (false);
				}
			} else {
				// When Menu is missing or inactive, Canvas_Menu must exist, otherwise the
				// SendMessage call throws.
				GameObject.Find ("Canvas_Menu").SendMessage ("CheckBack");
			}
		} else {
			exitPop.SetActive (false);
		}
	}
	/// <summary>
	/// This function is used to exit the game
	/// </summary>
	public void ExitYes ()
	{
		Application.Quit();

	}

	/// <summary>
	/// This function is used to cancel exit the game
	/// </summary>
	public void ExitNo ()
	{
		Hide();

	}

	/// <summary>
	/// This function is used to show more game page extra canvas object
	/// </summary>
	public void showMoreGames ()
	{
		gameObject.SetActive (true);
	}
}
