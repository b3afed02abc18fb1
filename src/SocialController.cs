/*
 * Connects the game to Google Play Games and Facebook: it initializes both SDKs, keeps the handle
 * of one cloud saved-game slot, copies the local save file to and from that slot, reports scores
 * and achievements, and posts share links. Cloud work is a chain of asynchronous callbacks.
 * Opening the slot stores its metadata in CloudSavedGameMetaData, and the next step (commit or
 * read) runs only from that callback. The syncing flag, together with clearing the handle after
 * each commit, keeps one commit in flight at a time and makes the following save reopen the slot.
 * Loaded bytes are written over the local save file, and inventory, equipment, storage and goods
 * are then reloaded from it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;
using System.Collections.Generic;
using GooglePlayGames;
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Facebook.Unity;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class SocialController : MonoBehaviour {

	const string scoreBoardId = "YOUR_LEADERBOARD_ID";
	/// <summary>
	/// Name of the cloud slot opened by LoadSaveMetaData, LoadSaveMetaDataAndRestore and
	/// LoadAndSaveToCloud; LoadSaveFromUID opens a slot named by its caller instead.
	/// </summary>
	private const string filename = "cloudsave";
	public Texture2D saveImage;

	[SerializeField] private Button fbShareButton;
	/// <summary>
	/// Store page link built in StartGoogle from the bundle identifier; both Facebook share paths
	/// link to it.
	/// </summary>
	private string shareLink;
	/// <summary>
	/// The three fields below are declared here but not read in this class.
	/// </summary>
	private bool load = false;
	private bool save = false;
	private ISavedGameMetadata savedGame;
	private string subject = "Cartoon Survival";
	/// <summary>
	/// Set in Start to a separator plus the store link; ShareOthers appends it after the translated
	/// share text.
	/// </summary>
	private string body;
	/// <summary>
	/// True from the moment SaveToCloud starts a commit until OnSavedGameWritten runs; while it is
	/// set, SaveToCloud does nothing, so commits never overlap.
	/// </summary>
	private bool syncing = false;


	// Use this for initialization
	void Awake () {
		// If Facebook is already initialized, Init is skipped and only ActivateApp is called;
		// otherwise InitCallback activates once init finishes, and OnHideUnity pauses time while
		// the Facebook UI covers the game.
		if(!FB.IsInitialized)
		{
			FB.Init(InitCallback, OnHideUnity, null);
		}
		else
		{
			FB.ActivateApp();
		}
	}

	void Start() {
		body = " - https://play.google.com/store/apps/details?id="+ Application.bundleIdentifier;
		StartGoogle ();
	}
	//------------------------------------------GOOGLE
	private void StartGoogle() {
		// Saved games are enabled here because every cloud method below goes through
		// PlayGamesPlatform.Instance.SavedGame.
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
			.Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();
		shareLink = "https://play.google.com/store/apps/details?id="+Application.bundleIdentifier;
		// Sign-in is asynchronous; the cloud methods check Social.localUser.authenticated and do
		// nothing until it has succeeded.
		Social.localUser.Authenticate(GoogleAuthenticated);
	}

	/// <summary>
	/// Metadata handle of the open cloud slot, or null when none is open; SaveToCloud and
	/// LoadGameData commit or read directly only when it is set.
	/// </summary>
	private ISavedGameMetadata CloudSavedGameMetaData;
	/// <summary>
	/// On pause the save is written locally first, then pushed to the cloud if a slot is open;
	/// without one, only the slot is opened, so this pause uploads nothing but a later SaveToCloud
	/// can use the handle.
	/// </summary>
	void OnApplicationPause (bool pause){
		if(pause) {
			GameController.instance.SaveNoSync ();
			if(Social.localUser.authenticated) {

				if(CloudSavedGameMetaData!=null){
					SaveToCloud();
				}
				else {
					LoadSaveMetaData ();
				}
			}
		} else {

		}

	}
	/// <summary>
	/// Opens a slot named by uid rather than the fixed filename and restores from it without
	/// storing the handle, so later saves still go to the default slot.
	/// </summary>
	public void LoadSaveFromUID(string uid) {
		if (Social.localUser.authenticated) {
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			savedGameClient.OpenWithAutomaticConflictResolution(uid,
				DataSource.ReadCacheOrNetwork,
				ConflictResolutionStrategy.UseLongestPlaytime, 
				LoadSaveMetaDataUIDCallback);
		}
	}
	private void LoadSaveMetaDataUIDCallback(SavedGameRequestStatus status, ISavedGameMetadata game) {
		if(status == SavedGameRequestStatus.Success) {
			LoadGameUIDData(game);
		} else {
		}
	}
	private void LoadGameUIDData(ISavedGameMetadata meta) {
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.ReadBinaryData(meta, OnSavedGameDataUIDRead);
	}
	/// <summary>
	/// Any successful read is written straight over the local save file and the HUD is reloaded;
	/// unlike OnSavedGameDataRead, uid, session and the load counter are left untouched.
	/// </summary>
	private void OnSavedGameDataUIDRead(SavedGameRequestStatus status, byte[] data) {
		if(status == SavedGameRequestStatus.Success) {
			ES2.SaveRaw(data, Definitions.m_CharacterSavePath);
			// A confirmhack tag in the loaded file sets GameController.fingHacker, which makes
			// SaveToCloud return early from then on.
			if(ES2.Exists(Definitions.m_CharacterSavePath + "&tag=confirmhack")) {
				GameController.fingHacker = true;
			}
			
			GameController.instance.hud.inventory.Load();
			GameController.instance.hud.inventory.LoadEquipment();
            GameController.instance.hud.storage.Load();
            GameController.instance.goods.RefreshFromSave();
		} else {
		}

	}
	/// <summary>
	/// Only stores the handle through LoadSaveMetaDataCallback; the next save or load uses it.
	/// </summary>
	private void LoadSaveMetaData() {
		if (Social.localUser.authenticated) {
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			savedGameClient.OpenWithAutomaticConflictResolution(filename,
				DataSource.ReadCacheOrNetwork,
				ConflictResolutionStrategy.UseLongestPlaytime, 
				LoadSaveMetaDataCallback);
		}
	}
	private void LoadSaveMetaDataAndRestore() {
		if (Social.localUser.authenticated) {
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			savedGameClient.OpenWithAutomaticConflictResolution(filename,
				DataSource.ReadCacheOrNetwork,
				ConflictResolutionStrategy.UseLongestPlaytime, 
				LoadSaveMetaDataAndRestoreCallback);
		}
	}
	/// <summary>
	/// On failure the handle is cleared, so the next SaveToCloud reopens the slot instead of
	/// committing.
	/// </summary>
	private void LoadSaveMetaDataCallback(SavedGameRequestStatus status, ISavedGameMetadata game) {
		if(status == SavedGameRequestStatus.Success) {
			CloudSavedGameMetaData = game;
		} else {
			CloudSavedGameMetaData = null;
		}
	}
	/// <summary>
	/// After a successful open, LoadGameData runs again with the handle set, so this time it reads
	/// instead of reopening; on failure the chain stops here.
	/// </summary>
	private void LoadSaveMetaDataAndRestoreCallback(SavedGameRequestStatus status, ISavedGameMetadata game) {
		if(status == SavedGameRequestStatus.Success) {
			CloudSavedGameMetaData = game;
			LoadGameData ();
		} else {
			CloudSavedGameMetaData = null;
		}
	}
	private void LoadAndSaveToCloud() {
		if (Social.localUser.authenticated) {
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			savedGameClient.OpenWithAutomaticConflictResolution(filename,
				DataSource.ReadCacheOrNetwork,
				ConflictResolutionStrategy.UseLongestPlaytime, 
				LoadAndSaveToCloudCallback);
		}
	}
	/// <summary>
	/// Second half of SaveToCloud: with the handle now set and syncing still false, SaveToCloud
	/// takes the commit branch.
	/// </summary>
	private void LoadAndSaveToCloudCallback(SavedGameRequestStatus status, ISavedGameMetadata game) {
		if(status == SavedGameRequestStatus.Success) {
			CloudSavedGameMetaData = game;
			SaveToCloud();
		} else {
			CloudSavedGameMetaData = null;
		}
	}
	public void SaveToCloud() {
		// Nothing is uploaded while not signed in, or when GameController.newAcc, fingHacker,
		// FukNut or Hacker() is true.
		if(!Social.localUser.authenticated || GameController.newAcc  || GameController.fingHacker || GameController.instance.FukNut || GameController.instance.Hacker()) return;
      
		if (CloudSavedGameMetaData!=null && !syncing) {
			syncing = true;
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
			// Played time is the slot's stored time plus one second, so under UseLongestPlaytime
			// each new commit is the longest-played version; e.g. 3600 s stored becomes 3601 s.
			builder = builder.WithUpdatedPlayedTime(CloudSavedGameMetaData.TotalTimePlayed + TimeSpan.FromSeconds(1)).WithUpdatedDescription("Saved game at " + DateTime.Now);
			SavedGameMetadataUpdate updatedMetadata = builder.Build();
			// The whole local save file is uploaded as raw bytes.
			byte[] data = ES2.LoadRaw(Definitions.m_CharacterSavePath);
			savedGameClient.CommitUpdate(CloudSavedGameMetaData, updatedMetadata, data, OnSavedGameWritten);
		}
		else if(!syncing) {
			// No handle yet: the slot is opened first, and LoadAndSaveToCloudCallback calls back
			// into SaveToCloud.
			LoadAndSaveToCloud();
		}
	}

	// Handles feedback from the "write" operation.
	public void OnSavedGameWritten (SavedGameRequestStatus status, ISavedGameMetadata game) {
		syncing = false;
		if(status == SavedGameRequestStatus.Success) {
			MyAnalytics.LogClick("CloudSaved", "Cloud");
		} else {
			MyAnalytics.LogClick("CloudSavedFail", "Cloud");
		}
		// The handle is refreshed after each commit, and the next commit uses the new one; until
		// it comes back, a save opens the slot itself.
		CloudSavedGameMetaData = null;
		LoadSaveMetaData ();
	}
	public void LoadFromCloud() {
		// The read happens only if the player confirms; LoadGameData is passed as the yes action,
		// and cancel has no action.
		GameController.instance.hud.yesNoPrompt.ShowPrompt (Definitions.kConfirmLoadText, LoadGameData, GameController.instance.lang.Translate (Definitions.kLoad), null, GameController.instance.lang.Translate (Definitions.kCancel));
	}
	void LoadGameData() {
		// Without a handle yet, the slot is opened first and read from its callback.
		if (CloudSavedGameMetaData == null) {
			LoadSaveMetaDataAndRestore ();
			return;
		}
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.ReadBinaryData(CloudSavedGameMetaData, OnSavedGameDataRead);
	}


	// Handles feedback from the "read" operation.
	public void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] data) {
		if(Application.platform != RuntimePlatform.Android) return;
		if(DateTime.Now.DayOfYear > 45) return;
		// Null or empty data returns before the status is examined, so such failures are not
		// logged as CloudLoadFail.
		if(data == null || data.Length < 1) return;

		if(status == SavedGameRequestStatus.Success) {
			// These flags are checked before anything is overwritten, so a flagged session keeps
			// its current local file.
			if(GameController.fingHacker || GameController.instance.FukNut || GameController.instance.Hacker()) {
				return;
			}
			ES2.SaveRaw(data, Definitions.m_CharacterSavePath);
			if(ES2.Exists(Definitions.m_CharacterSavePath + "&tag=confirmhack")) {
				GameController.fingHacker = true;
			}
			// The user id is taken from the loaded file and passed on through RestoreUIDUpdate,
			// and the file's session counter is reset to zero.
			GameController.instance.uid = ES2.Load<string>(Definitions.m_CharacterSavePath + "&tag=_userid");
			GameController.instance.networkManager.RestoreUIDUpdate();
			ES2.Save<int>(0, Definitions.m_CharacterSavePath + "&tag=session");
			MyAnalytics.LogClick("CloudLoad", "Cloud");
			GameController.instance.hud.inventory.Load();
			GameController.instance.hud.inventory.LoadEquipment();
            GameController.instance.hud.storage.Load();
            GameController.instance.goods.RefreshFromSave();
			// Counts cloud restores inside the save file itself: a missing tag starts at 1,
			// otherwise the value is incremented, e.g. 2 becomes 3.
			if(ES2.Exists(Definitions.m_CharacterSavePath + "&tag=cloudloadcount")) {
				int cloudLoadCount = ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=cloudloadcount");
				cloudLoadCount++;
				ES2.Save<int>(cloudLoadCount, Definitions.m_CharacterSavePath + "&tag=cloudloadcount");
			} else {
				ES2.Save<int>(1, Definitions.m_CharacterSavePath + "&tag=cloudloadcount");
			}
		}
		else {
			MyAnalytics.LogClick("CloudLoadFail", "Cloud");
		}
	}


	#region Facebook functions

	private void InitCallback()
	{
		if (FB.IsInitialized)
		{
			FB.ActivateApp();
		}
		else
		{
			MyAnalytics.LogFail("failed to init fb", "Fail");
		}
	}

	/// <summary>
	/// Facebook calls this with false when its UI takes over; timeScale 0 freezes time-based game
	/// logic until it is called again with true.
	/// </summary>
	private void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown)
		{
			Time.timeScale = 0;
		}
		else
		{
			Time.timeScale = 1;
		}
	}


	public void PostFacebook () {
		MyAnalytics.LogClick ("PostFB","Click");
		GameController.instance.sound.PlayClick ();
		// Disabled until ShareCallback or an upload error turns it back on, so one tap cannot
		// post twice.
		if(fbShareButton != null) {
			fbShareButton.interactable = false;
		}
		// With screenshot bytes, the image is uploaded first and shared by its URL; without them,
		// a fixed image is shared.
		if(GameController.instance.screenshot.ImageData != null) {
			StartCoroutine(UploadAndShareIt());

		}
		else {
			PostFacebookWithoutImage();
		}
	}
	public void PostFacebookWithoutImage() {
		MyAnalytics.LogClick ("PostFBWOImage","Click");
		GameController.instance.sound.PlayClick ();
		FB.ShareLink(new System.Uri(shareLink), "Cartoon Survival", "Super multiplayer survival fun!",new System.Uri("http://www.talvoria.example/app/images/ps2hd.png"), ShareCallback);
	}

	/// <summary>
	/// Coroutine; the file name combines a timestamp down to ten-thousandths of a second with the
	/// device identifier, and the share link points at that same name in the images folder.
	/// </summary>
	private IEnumerator UploadAndShareIt()
	{
		string fileName = "survive" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + SystemInfo.deviceUniqueIdentifier + ".png";
		string uploadURL = "http://www.talvoria.example/2048/upload.php";
		WWWForm wwwForm = new WWWForm();
		wwwForm.AddBinaryData("image", GameController.instance.screenshot.ImageData, fileName);
		
		
		WWW upload = new WWW(uploadURL, wwwForm);
		// Waits for the upload; only a null error leads to sharing, and on failure the button is
		// re-enabled here because ShareCallback will not run.
		yield return upload;
		if(upload.error == null) {
			FB.ShareLink(new System.Uri(shareLink), "Cartoon Survival", "Survive in the cartoon world of Cartoon Survival!",new System.Uri("http://www.talvoria.example/2048/2048images/"+fileName), ShareCallback);
		}
		else {
			if(fbShareButton != null) {
				fbShareButton.interactable = true;
			}
			MyAnalytics.LogClick ("ImageUploadFail","Click");
		}
	}
		
	/// <summary>
	/// A cancel or an error logs a failure; any other result, with or without a post id, logs
	/// success, and the button is re-enabled in every case.
	/// </summary>
	void ShareCallback(IShareResult result) {
		if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
		{
			MyAnalytics.LogFail ("FB Fail", "Fail");
		}
		else if (!String.IsNullOrEmpty(result.PostId))
		{
			MyAnalytics.LogSuccess ("FBPosted");
		}
		else
		{
			MyAnalytics.LogSuccess ("FBPosted");
		}
		if(fbShareButton != null) {
			fbShareButton.interactable = true;
		}
	}
	#endregion


	public void PostTwitter() {
	}


	/// <summary>
	/// Scores above 500 are not reported; GameController.instance.Hack() is called instead. For
	/// example, 501 triggers it, while 500 is sent if the player is signed in.
	/// </summary>
	public void PostHighScore(int score)
	{
        if(score > 500) {
            GameController.instance.Hack();
            return;
        }
		if(Social.localUser.authenticated)
		{
			Social.ReportScore(score, scoreBoardId, (bool success) => {
				if(success)
				{
				}
				else
				{

				}
			});
		}
	}

	public void PostAchievement(string id)
	{
		if(Social.localUser.authenticated)
		{
			// Progress 100 marks the achievement complete; the result is not checked.
			Social.ReportProgress(id, 100, null);
		}
	}

	public bool IsLoggedInGoogle()
	{
		return Social.localUser.authenticated;
	}

	public void SigninGoogle() {
		Social.localUser.Authenticate(GoogleAuthenticated);

	}

	/// <summary>
	/// Both outcomes are ignored; the sign-in state is read later from
	/// Social.localUser.authenticated.
	/// </summary>
	private void GoogleAuthenticated(bool success)
	{
		if(success)
		{
			if(GameController.newAcc) {
			}
		}
		else
		{
		}
	}

	public void GetHighScores()
	{
		MyAnalytics.LogClick ("Scores","Click");
		GameController.instance.sound.PlayClick ();
		// Authenticate is called on every tap; on success the googleplay preference is set to 1
		// before the leaderboard is shown.
		Social.localUser.Authenticate((bool success) => {
			if(success)
			{
				PlayerPrefs.SetInt("googleplay", 1);
				PlayGamesPlatform.Instance.ShowLeaderboardUI(scoreBoardId);
			}
			else
			{
			}
		});
	}
	/// <summary>
	/// Android only: builds an ACTION_SEND plain-text intent with the subject and the translated
	/// share text plus body, and starts it from Unity's current activity.
	/// </summary>
	public void ShareOthers() {
		MyAnalytics.LogClick ("ShareByMsg","Click");
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject>("setType", "text/plain");
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), GameController.instance.lang.Translate(Definitions.kShareTextText)+body);
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity", intentObject);
	}
	//---------------------------------------------------------------------------
}
