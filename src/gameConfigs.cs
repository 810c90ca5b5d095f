/*
 * Loads the game's configuration XML, first from the backup URL and, if that request fails, from
 * the "config" text asset in Resources. It then parses the XML into per-page action lists, popup
 * values and a few static settings. Start begins the download coroutine; xmlparseNSetData reads
 * the mpad and gamedata nodes, routes the promo action through checkpages into the static lists,
 * calls GameConfigs2015 and then setDynamicValuesForPopups, which reads the same xmlDoc. Later,
 * runActions replays a page's list and sends that page's event message to this GameObject. Update
 * watches Escape every frame and asks the ExitPageImage on newExitObjectU5 to show itself.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;




/// <summary>
/// This script handles all in-game related configurations,
/// it reads the config xml file.
/// config.xml can be modified depending upon the requirement of game
/// </summary>
public class gameConfigs : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. setDynamicValuesForPopups reads xmlDoc through this field, so it must point at
	/// this instance before any parse.
	/// </summary>
	public static gameConfigs mee;
	/// <summary>
	/// When true, the menu ad counts as needed even if the XML's mpad need attribute is not "true",
	/// which also skips the timed MainMenu load.
	/// </summary>
	public bool testingBuild=true;
	/// <summary>
	/// When false, runActions only stores the level and theme numbers and returns before doing any
	/// page work.
	/// </summary>
	public static bool ForMobile=true;
	public int gameXML_ID=0;
	public static bool LoadedNextScene=false;

	/// <summary>
	/// One action list per page, filled by checkpages and read by runActions. They are static and
	/// only appended to, so parsing twice adds duplicate entries.
	/// </summary>
	public static List<string> MENUfs = new List<string> ();
	public static List<string> INGAMEfs = new List<string> ();
	public static List<string> LEVELCOMPLETEfs = new List<string> ();
	public static List<string> LEVELFAILfs = new List<string> ();
	public static List<string> OTHERSfs = new List<string> ();

	/// <summary>
	/// Page keys compared by runActions; a caller must pass exactly one of these strings or nothing
	/// happens beyond storing level and theme.
	/// </summary>
	public static string MENU_page = "menupage";
	public static string INGAME_page = "ingamepage";
	public static string LEVELCOMPLETE_page = "levelcompletpage";
	public static string LEVELFAIL_page = "levelfailpage";
	public static string OTHER_page = "otherspage";

	public static string ACTION_Promo="Actionpromo";

	bool needMenuAd=false;
	bool needAdRotation=false;

	public static string myReferrer=string.Empty;
	public static string imgLinkTo=string.Empty;

	string menuAdImgPath=string.Empty;

	public static string menuAdClickLink=string.Empty;

	bool firstTimeImpression=false;

	public static string NoAdsDone="noadsdata";


	public string backupLink="yourcompanypath/allcomman.xml";
	public string xmlPaths3=@"s3bucketpath/allcomman.xml";
	public GameObject newExitObjectU5;

	/// <summary>
	/// Loop counter shared as a field by loadActions and checkpages rather than a local.
	/// </summary>
	int k=0;

	public static int currentLevelNumberU5=0;
	public static int currentLevelThemeNoU5=0;
	public static string gamePackageID=string.Empty;

	public GameObject updatePopup;
	string myversionCode="1.0";
	float adshowenAt=-90;
	int requestAt=75;

	string currentAction=string.Empty;
	int nextRotAdIs=1;

	public GameObject AsyncLoaderObj;

	private TextAsset textAsset;

	public XmlDocument xmlDoc;

	void Awake ()
	{
		// Both this object and the exit popup object persist across scene loads, so the back key
		// keeps working in every scene.
		DontDestroyOnLoad (gameObject);
		DontDestroyOnLoad (newExitObjectU5);

		gameConfigs.mee=this;
	}

	void Start ()
	{
		// Loaded before the download starts so forlocalXML already has the fallback text if the
		// request fails.
		textAsset = Resources.Load ("config") as TextAsset;
		StartCoroutine (loadBackupUrl ());
	}

	/// <summary>
	/// load configuration from backup URL
	/// </summary>
	IEnumerator loadBackupUrl(){
		WWW  www = new WWW(backupLink);
		yield return www;
		// On success only the downloaded text is parsed; on any request error the bundled config
		// is parsed instead.
		if(www.error==null){
			Debug.Log("Balutm xml is loading from backup path");
			xmlparseNSetData(www.text);
		}else {
			Debug.Log("Unity XMl Backup ERROR22: " + www.error);
			forlocalXML();
		}
	}
	void myreferrer(string referrer){
		myReferrer=referrer;
	}
	// load next screen for-forfully
	void loadNextSceneForceFully(){
		SceneManager.LoadSceneAsync("MainMenu");
	}

	/// <summary>
	/// Runs every frame from Update; on Escape it hands off to ExitPageImage.Show, which either
	/// raises its static back event or picks a menu action.
	/// </summary>
	void  checkBackKey(){
		if (Input.GetKeyDown (KeyCode.Escape)) {
			newExitObjectU5.GetComponent<ExitPageImage>().Show();
			return;
		}
	}




	/// <summary>
	/// Run actions configured in config.xml for each pages
	/// </summary>
	/// <param name="page">Page.</param>
	/// <param name="levelNumber">Level number.</param>
	/// <param name="themeNumber">Theme number.</param>
	public void runActions(string page,int levelNumber=0,int themeNumber=0)
	{
		// Level and theme are stored before the ForMobile check, so they update on every call.
		currentLevelNumberU5=levelNumber;
		currentLevelThemeNoU5=themeNumber;
		if (!ForMobile)
			return;
		
		
		if(page==MENU_page)
		{
			loadActions(MENUfs);
			
			// Asks the Android activity class for a referrer and routes it through SendMessage to
			// myreferrer, which stores it in the static myReferrer; AndroidJavaClass only works on
			// Android.
			AndroidJavaClass mainActivityClass = new AndroidJavaClass("com.example.passmsg.MainActivity"); 
			string referrer = mainActivityClass.CallStatic<string>("getReferrernow");
			this.gameObject.SendMessage("myreferrer",referrer);
			
			this.gameObject.SendMessage("onMenuPageAdEvent");
		}
		else if(page==INGAME_page)
		{
			loadActions(INGAMEfs);
			print("prirovex in Inmgame_________________");
			// SendMessage without DontRequireReceiver logs an error if no component on this
			// GameObject has a method with this name.
			gameObject.SendMessage("onIngamePageEvent");
			GameConfigs2015.myUniquefun();
			GameConfigs2015.myAllUsersfun();
		}
		else if(page==LEVELCOMPLETE_page)
		{
			loadActions(LEVELCOMPLETEfs);
			print("prirovex in LEVELCOMPLETE_page_____________________");
			gameObject.SendMessage("onLevelCompletePageAdEvent");
			GameConfigs2015.myLCsfun();
		}
		else if(page==LEVELFAIL_page)
		{
			loadActions(LEVELFAILfs);
			print("prirovex in LEVELFAIL_page__________________");
			// The fail page sends the same message name as the level complete page, so one
			// receiver handles both.
			gameObject.SendMessage("onLevelCompletePageAdEvent");
			GameConfigs2015.myLFsfun();
		}
		else if(page==OTHER_page)
		{
			loadActions(OTHERSfs);
			print("prirovex in OTHERS_page__________________");
			gameObject.SendMessage("onOthersPageAdEvent");
		}
		
	}
	/// <summary>
	/// Goes through the actions configured for a page and logs each of them
	/// </summary>
	/// <param name="allActions">All actions.</param>
	private void loadActions(List<string> allActions)
	{
		Debug.Log ("Balutm LoadActions Count = " + allActions.Count);
		// Only logs each action; afterwards currentAction holds the last entry, or stays unchanged
		// for an empty list.
		for(k=0;k<allActions.Count;k++)
		{
			currentAction=allActions[k];
			Debug.Log("Balutm unity Run Action****************"+currentAction);
		}
	}
	/// <summary>
	/// This method is used for more games section, it shows the more games page
	/// when the image of the first more game is loaded.
	/// </summary>
	public static void moreGames()
	{
		Debug.Log ("moregames...");
		// Indexing allMoregamesImgData[0] requires at least one entry. The page is shown only once
		// that first image key is in MoreGameImages.
		if(GameConfigs2015.MoreGameImages.ContainsKey(GameConfigs2015.allMoregamesImgData[0])){
			Texture2D tex = GameConfigs2015.MoreGameImages [GameConfigs2015.allMoregamesImgData[0]];
			Sprite img = Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), Vector2.zero);
			ExitPageImage.obj.showMoreGames ();
		}
	}

	/// <summary>
	/// This method is used to check particular pages contains action or not if action is available for any page add that action tag type
	/// </summary>
	/// <param name="pageKeys">Page keys.</param>
	/// <param name="action">Action.</param>
	void checkpages(string pageKeys, string action)
	{
		// Each character routes the action: '1' menu, '2' in-game, '3' level complete, '4' level
		// fail, '5' others, 'r' sets needAdRotation; other characters are ignored. For "13r" the
		// action joins the menu and level complete lists and rotation turns on. A repeated digit
		// adds the action twice.
		for(k=0;k<pageKeys.Length;k++)
		{
			if(pageKeys[k]=='1'){
				MENUfs.Add(action);
			}
			else if(pageKeys[k]=='2'){
				INGAMEfs.Add(action);
			}
			else if(pageKeys[k]=='3'){
				LEVELCOMPLETEfs.Add(action);
			}
			else if(pageKeys[k]=='4'){
				LEVELFAILfs.Add(action);
			}
			else if(pageKeys[k]=='5'){
				OTHERSfs.Add(action);
			}
			else if(pageKeys[k]=='r'){
				needAdRotation=true;
			}
		}
	}

	/// <summary>
	/// After each scene load the async loader, if assigned, is told to hide; DontRequireReceiver
	/// keeps a missing handler silent.
	/// </summary>
	void OnLevelWasLoaded(int level) {
		if (AsyncLoaderObj) {
			AsyncLoaderObj.SendMessage ("hideme",SendMessageOptions.DontRequireReceiver);
		}
	}

	public void showAsyncLoader() {
		if (AsyncLoaderObj) {
			AsyncLoaderObj.SendMessage ("showme",SendMessageOptions.DontRequireReceiver);
		}
	}

	void forlocalXML(){
		// Text of two characters or fewer is skipped, so nothing is parsed and no MainMenu load is
		// scheduled.
		if (textAsset != null && textAsset.text.Length > 2) {
			xmlparseNSetData (textAsset.text);
		}
	}
	void xmlparseNSetData(string xmlText ){
		xmlDoc = new XmlDocument();
		// A null resolver stops XmlDocument from fetching external resources that the XML refers
		// to.
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml (xmlText);

		// The first mpad node is taken; if the node or its need attribute is missing, a
		// NullReferenceException ends the parse.
		XmlNode menuAdNode = xmlDoc.SelectNodes ("gameconfigs/mpad")[0];
		if(menuAdNode.Attributes.GetNamedItem ("need").Value=="true" || testingBuild){
			needMenuAd = true;
			menuAdClickLink=menuAdNode.Attributes.GetNamedItem ("linkto").Value;
			print("menu link to "+menuAdClickLink);
		}
		/*
		 * Games 
		 */
		XmlNode myXMLDATA = xmlDoc.SelectNodes ("gameconfigs/gamedata")[0];
		// The st attribute is split on '_' and only the first part is used as page keys; "12_x"
		// routes the promo action to the menu and in-game lists.
		string[] tmpST=myXMLDATA.Attributes.GetNamedItem ("st").Value.Split('_');
		checkpages(tmpST[0], ACTION_Promo);

		try {
			if(myXMLDATA.Attributes.GetNamedItem ("adtoaddelay")!=null){
				string myADdelay=myXMLDATA.Attributes.GetNamedItem ("adtoaddelay").Value;
			}
		} catch (Exception e) {
			Debug.Log("BalutmU5 error no adtoaddelay found in xml..");
		}

		print ("Pellato(TM) Adsetup_200 (23 July 2015),ONE time only");
		if (!PlayerPrefs.HasKey (NoAdsDone)) {
			PlayerPrefs.SetString (NoAdsDone, "false");
		}
		if (!PlayerPrefs.HasKey ("rated")) {
			PlayerPrefs.SetString ("rated", "false");
		}

		// Without a menu ad, MainMenu is loaded asynchronously two seconds later through Invoke.
		if (!needMenuAd) {
			this.Invoke("loadNextSceneForceFully",2f);
		}

		GameConfigs2015.mee.setMoreGames ();
		setDynamicValuesForPopups ();

		// Each optional attribute overrides its static default only when present and non-empty; a
		// non-numeric fetchCount makes int.Parse throw.
		if(myXMLDATA.Attributes.GetNamedItem ("fetchCount")!=null && myXMLDATA.Attributes.GetNamedItem ("fetchCount").Value!=string.Empty){
			countToFetchTopLevels=int.Parse(myXMLDATA.Attributes.GetNamedItem ("fetchCount").Value);
		}
		if(myXMLDATA.Attributes.GetNamedItem ("videotut")!=null && myXMLDATA.Attributes.GetNamedItem ("videotut").Value!=string.Empty){
			TutorialVideo=myXMLDATA.Attributes.GetNamedItem ("videotut").Value;
		}
		if(myXMLDATA.Attributes.GetNamedItem ("isMulti")!=null && myXMLDATA.Attributes.GetNamedItem ("isMulti").Value!=string.Empty){
			// Any non-empty value other than "true" sets the flag to false.
			if(myXMLDATA.Attributes.GetNamedItem ("isMulti").Value=="true"){
				isMultiPlayerFunRequire=true;
			}else{
				isMultiPlayerFunRequire=false;
			}
		}
	}

	public int RateCoins=1000;
	public string unlockAllBikeText="Unlock All Bikes now..!";
	public string unlockAllBikeID="com.timuzsolutions.unlockallbikes";

	/// <summary>
	/// Reads the popup values defiend in xml,
	/// sets the coins given for rating
	/// </summary>
	void setDynamicValuesForPopups(){
		// The discountpopup, rate, unlockallbikes and share nodes must exist, or reading their
		// Attributes throws. Only the ratingPopupInThisLevels and ratecoins checks act.
		XmlNode discountNode = mee.xmlDoc.SelectNodes ("gameconfigs/discountpopup")[0];
		if(discountNode.Attributes.GetNamedItem("DiscountText")!=null && discountNode.Attributes.GetNamedItem("DiscountText").Value.Length> 1 ){
		}
		if(discountNode.Attributes.GetNamedItem("DiscountID")!=null && discountNode.Attributes.GetNamedItem("DiscountID").Value.Length> 1 ){
		}
		if(discountNode.Attributes.GetNamedItem("coins")!=null && discountNode.Attributes.GetNamedItem("coins").Value.Length> 1 ){
		}

		XmlNode rateNode = mee.xmlDoc.SelectNodes ("gameconfigs/rate")[0];
		if(rateNode.Attributes.GetNamedItem("ratingPopupInThisLevels")!=null && rateNode.Attributes.GetNamedItem("ratingPopupInThisLevels").Value.Length> 1 ){
			Debug.Log("rate values added..");
		}
		if(rateNode.Attributes.GetNamedItem("rateText")!=null && rateNode.Attributes.GetNamedItem("rateText").Value.Length> 1 ){
		}
		// The value must have at least two characters, so "5" leaves the default 1000 while "500"
		// sets RateCoins to 500.
		if(rateNode.Attributes.GetNamedItem("ratecoins")!=null && rateNode.Attributes.GetNamedItem("ratecoins").Value.Length> 1 ){
			RateCoins=int.Parse(rateNode.Attributes.GetNamedItem("ratecoins").Value);
		}
		if(rateNode.Attributes.GetNamedItem("rateTittle")!=null && rateNode.Attributes.GetNamedItem("rateTittle").Value.Length> 1 ){
		}

		XmlNode unlockAllBikesNode = mee.xmlDoc.SelectNodes ("gameconfigs/unlockallbikes")[0];
		if(unlockAllBikesNode.Attributes.GetNamedItem("unlockAllBikeText")!=null && unlockAllBikesNode.Attributes.GetNamedItem("unlockAllBikeText").Value.Length>1){
		}
		if(unlockAllBikesNode.Attributes.GetNamedItem("unlockAllBikeID")!=null && unlockAllBikesNode.Attributes.GetNamedItem("unlockAllBikeID").Value.Length>1){
		}


		XmlNode shareNode = mee.xmlDoc.SelectNodes ("gameconfigs/share")[0];
		if(shareNode.Attributes.GetNamedItem("sharePopupInThisLevels")!=null && shareNode.Attributes.GetNamedItem("sharePopupInThisLevels").Value.Length> 1 ){
		}
		if(shareNode.Attributes.GetNamedItem("shareText")!=null && shareNode.Attributes.GetNamedItem("shareText").Value.Length> 1 ){
		}
	}

	/// <summary>
	/// Defaults that stay in effect when gamedata lacks these attributes; being static, they carry
	/// across scenes.
	/// </summary>
	public static string TutorialVideo="http://videos.example/createvideo.html";
	public static int countToFetchTopLevels=950;
	public static bool isMultiPlayerFunRequire = true;

	void Update ()
	{	
		checkBackKey ();
	}
	
}
