using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Keeps the more games of config.xml with their images,
/// and counts the users, level completes and level fails
/// </summary>
public class GameConfigs2015 : MonoBehaviour
{
	public static GameConfigs2015 mee;

	public static List<string> allMoregamesImgData = new List<string> ();
	public static Dictionary<string, Texture2D> MoreGameImages = new Dictionary<string, Texture2D> ();

	void Awake ()
	{
		GameConfigs2015.mee=this;
	}

	/// <summary>
	/// Reads the more games node of config.xml, one game node per game with its image link,
	/// and downloads their images
	/// </summary>
	public void setMoreGames ()
	{
		XmlNode moreGamesNode = gameConfigs.mee.xmlDoc.SelectNodes ("gameconfigs/moregames")[0];
		allMoregamesImgData.Clear ();
		foreach (XmlNode game in moreGamesNode.SelectNodes ("game")) {
			allMoregamesImgData.Add (game.Attributes.GetNamedItem ("img").Value);
		}
		StartCoroutine (loadMoreGamesImages ());
	}

	IEnumerator loadMoreGamesImages ()
	{
		foreach (string imgLink in allMoregamesImgData.ToArray ()) {
			WWW www = new WWW (imgLink);
			yield return www;
			if (www.error == null) {
				MoreGameImages [imgLink] = www.texture;
			} else {
				Debug.Log ("more games image ERROR: " + imgLink + " " + www.error);
			}
		}
	}

	public static void myUniquefun ()
	{
		if (!PlayerPrefs.HasKey ("uniqueUsers")) {
			PlayerPrefs.SetInt ("uniqueUsers", 1);
			Debug.Log ("uniqueUsers = 1");
		}
	}

	public static void myAllUsersfun ()
	{
		countUp ("allUsers");
	}

	public static void myLCsfun ()
	{
		countUp ("levelCompletes");
	}

	public static void myLFsfun ()
	{
		countUp ("levelFails");
	}

	static void countUp (string countKey)
	{
		int count = PlayerPrefs.GetInt (countKey, 0) + 1;
		PlayerPrefs.SetInt (countKey, count);
		Debug.Log (countKey + " = " + count);
	}
}
