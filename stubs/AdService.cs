// A plain stand-in for the ad service's component on the config object: it logs each page ad event it receives.
using UnityEngine;

public class AdService : MonoBehaviour
{
	void onMenuPageAdEvent ()
	{
		Debug.Log ("Ad event: onMenuPageAdEvent");
	}

	void onIngamePageEvent ()
	{
		Debug.Log ("Ad event: onIngamePageEvent");
	}

	void onLevelCompletePageAdEvent ()
	{
		Debug.Log ("Ad event: onLevelCompletePageAdEvent");
	}

	void onOthersPageAdEvent ()
	{
		Debug.Log ("Ad event: onOthersPageAdEvent");
	}
}
