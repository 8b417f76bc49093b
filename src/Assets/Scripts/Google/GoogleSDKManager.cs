/*
 * Keeps a key-value snapshot of locally saved game values in a Google Play Games saved-game slot
 * and restores it. signIn initializes the platform once and then authenticates, and a coroutine
 * records the result. Saving and reading both call cloudOpenGameData and poll _openingSaveData
 * each frame until OnSavedGameOpened stores the slot metadata in _game; only then are bytes
 * committed or read. The data travels as keys and values joined by '|' and encoded as UTF-8. A
 * save requested while no scene manager exists, or while a scene is loading, is deferred until the
 * battle map loads.
 */
using UnityEngine;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using System.Text;
using System.Collections.Generic;
using GameEventGame;

public class GoogleSDKManager : Singleton<GoogleSDKManager>
{
	/// <summary>
	/// Written to the local key CLOUD_SAVE_DATA_FILE after each sign-in attempt to record whether
	/// it succeeded.
	/// </summary>
	public const string CLOUD_SAVE_DATA_FILE_TRUE = ("SaveDataTrue");
    public const string CLOUD_SAVE_DATA_FILE_FALSE = ("SaveDataFalse");

    #region delegate and event

    public delegate void OnReadCredentials(bool sucessful);

	public delegate void OnSignIn(bool signIn);

	#endregion

	#region Variables

	/// <summary>
	/// Set by cloudOpenGameData; cloudSaveGameDataCo commits through this field rather than
	/// fetching the client again.
	/// </summary>
	private ISavedGameClient _savedGameClient;

	/// <summary>
	/// Metadata of the opened slot, set on a successful open and replaced after a successful
	/// commit; read and delete use it.
	/// </summary>
	private ISavedGameMetadata _game;

	private bool _isInit = false;

	private bool _waitingForSignIn = false;

	private bool _signIn = false;

	/// <summary>
	/// True from the moment cloudOpenGameData starts until OnSavedGameOpened runs; the coroutines
	/// poll it before touching _game.
	/// </summary>
	private bool _openingSaveData = false;

	private bool _openSaveData = false;

	private bool _readingSaveData = false;

	private bool _writingSaveData = false;

    /// <summary>
    /// Set when collectDataWhenSave finds a scene loading; onBattleMapLoaded then retries the save.
    /// </summary>
    private bool _saveWhenLoad = false;

    private bool _canCheckAchievement = false;

  	private OnReadCredentials _toInvokeWhenReadData;

	private OnSignIn _toInvokeWhenSignIn;

	private AchievementManager _achievementMan;

	/// <summary>
	/// Created empty by init, rebuilt by collectDataWhenSave and replaced by a successful read; the
	/// getters rely on init having created it.
	/// </summary>
	private Dictionary<string, string> _dataSavedInGoogle;

    #endregion

    public string DEBUG_STATUS;

    /// <summary>
    /// If no SceneManager exists yet, onBattleMapLoaded is invoked by name after 10 seconds instead
    /// of being subscribed.
    /// </summary>
    void Start()
    {
        if (Singleton<SceneManager>.Instance != null)
        {
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
        }
        else
        {
            Invoke("onBattleMapLoaded", 10);
        }
    }

    void debug()
    {
        Debug.LogWarning("DEBUG_STATUS: " + DEBUG_STATUS);
    }

    /// <summary>
    /// InitializeInstance followed by Activate makes PlayGamesPlatform the Social backend, so
    /// Social.localUser.Authenticate in signIn goes through it. signOut clears _isInit, so the next
    /// signIn runs this again.
    /// </summary>
    void init()

	{

		_dataSavedInGoogle = new Dictionary<string, string>();

		PlayGamesPlatform.DebugLogEnabled = false;

		var config = new PlayGamesClientConfiguration.Builder()

			.EnableSavedGames()

            .Build();

		PlayGamesPlatform.InitializeInstance(config);

		PlayGamesPlatform.Activate();

		_isInit = true;

	}

    /// <summary>
    /// Runs a deferred save if one is pending. Removing the handler before adding it keeps a single
    /// subscription. Without a SceneManager it reschedules itself every 10 seconds.
    /// </summary>
    void onBattleMapLoaded()
    {
        if (_saveWhenLoad && isSignInSuccessful())
        {
            cloudSaveGameData();
        }

        if(Singleton<SceneManager>.Instance != null)
        {
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
        }
        else
        {
            Invoke("onBattleMapLoaded", 10);
        }
    }

    /// <summary>
    /// The callback and achievement flag are stored in fields, so a second call before the response
    /// arrives replaces the first callback.
    /// </summary>
    public void signIn(OnSignIn onSignIn = null, bool canCheckAchievement = true)

	{
        DEBUG_STATUS += " ja ";

        if (!_isInit) { init(); }

        _toInvokeWhenSignIn = onSignIn;

        _waitingForSignIn = true;

        _canCheckAchievement = canCheckAchievement;

        Social.localUser.Authenticate(signInResponse);

	}

    void debug2()
    {
        bool success = Social.localUser.authenticated;
        Debug.Log("success?: " + success);
    }

    void signInResponse (bool success)

	{

        StartCoroutine(signInResponseCo(success));
    }

    IEnumerator signInResponseCo(bool success)
    {
        // After a one-frame wait, the callback argument is overwritten with
        // Social.localUser.authenticated, so the result reported is the user's state at that
        // point.
        yield return 0;

        success = Social.localUser.authenticated;

        if (success)

		{
            _signIn = true;

			// collectDataWhenSave later copies this key into the cloud snapshot as well.
			SaveSys.setString("CLOUD_SAVE_DATA_FILE", CLOUD_SAVE_DATA_FILE_TRUE, SaveSys.Mode.Local);

			_waitingForSignIn = false;

			if (_toInvokeWhenSignIn != null)

			{

				_toInvokeWhenSignIn(true);

			}

			if (_canCheckAchievement)

			{

				// When achievement checks are disabled, getAchievementMan creates the manager
				// lazily instead.
				_achievementMan = new AchievementManager();

			}
		}
		else

		{
            _signIn = false;

			SaveSys.setString("CLOUD_SAVE_DATA_FILE", CLOUD_SAVE_DATA_FILE_FALSE, SaveSys.Mode.Local);

			_waitingForSignIn = false;

			if (_toInvokeWhenSignIn != null)

			{

				_toInvokeWhenSignIn(false);

			}

		}
    }

	/// <summary>
	/// Unlike the sign-in paths, which write in Local mode, this writes the flag in
	/// LocalGoogleCloud mode.
	/// </summary>
	public void signOut()

	{

		_isInit = false;

		_signIn = false;

		PlayGamesPlatform.Instance.SignOut();

		SaveSys.setString("CLOUD_SAVE_DATA_FILE", CLOUD_SAVE_DATA_FILE_FALSE, SaveSys.Mode.LocalGoogleCloud);

	}

	/// <summary>
	/// Opens the slot named CLOUD_SAVE_DATA_FILE from the network only and routes conflicts to
	/// manualConflict. When no client exists, it completes at once with InternalError, so the
	/// polling loops still end.
	/// </summary>
	public void cloudOpenGameData()

	{

        DEBUG_STATUS += "  cloudOpenGameData  ";
        _openSaveData = false;

		_openingSaveData = true;

		_savedGameClient = PlayGamesPlatform.Instance.SavedGame;

		if (_savedGameClient != null)

		{
            _savedGameClient.OpenWithManualConflictResolution("CLOUD_SAVE_DATA_FILE" , DataSource.ReadNetworkOnly, true, manualConflict, OnSavedGameOpened);

        }
		else

		{

			OnSavedGameOpened(SavedGameRequestStatus.InternalError, null);

		}

	}

    /// <summary>
    /// Keeps whichever version has the later LastModifiedTimestamp; on a tie, the original wins.
    /// The byte contents are not compared.
    /// </summary>
    private void manualConflict(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData)
    {
        Debug.Log("--original to string: " + original.ToString());
        Debug.Log("--unmerged to string: " + unmerged.ToString());
        Debug.Log("--Resolver " + resolver.ToString());

        if (original.LastModifiedTimestamp < unmerged.LastModifiedTimestamp)
        {
            resolver.ChooseMetadata(unmerged);
        }
        else
        {
            resolver.ChooseMetadata(original);
        }
    }

    void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)

	{

		if (status == SavedGameRequestStatus.Success)

		{

			_openSaveData = true;

			_game = game;

		}

		else

		{

			_openSaveData = false;

		}

		// Cleared last, after _game and _openSaveData are set, because clearing it releases the
		// waiting coroutines.
		_openingSaveData = false;

	}

	/// <summary>
	/// Each call replaces the stored callback, which OnReadGameData invokes without a null check,
	/// so callers must pass one.
	/// </summary>
	public void cloudReadGameData(OnReadCredentials toInvokeWhenReadData)

	{
        DEBUG_STATUS += "  cloudReadGameData  ";

        _toInvokeWhenReadData = toInvokeWhenReadData;

        StartCoroutine(cloudReadGameDataCo());
	}

    IEnumerator cloudReadGameDataCo()
    {
        _readingSaveData = true;

        cloudOpenGameData();

        while (isOpeningSaveData())

        {

            yield return null;

        }

        if (_openSaveData)

        {

            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

            savedGameClient.ReadBinaryData(_game, OnReadGameData);



        }
        else
        {
            // A failed open is reported through the same handler, so the callback always receives
            // false.
            OnReadGameData(SavedGameRequestStatus.InternalError, null);
        }
    }

    /// <summary>
    /// If parsing throws, the error is logged, the callback gets false and the user is signed out.
    /// </summary>
    void OnReadGameData(SavedGameRequestStatus status, byte[] data)

	{

		_readingSaveData = false;

		if (status == SavedGameRequestStatus.Success)

		{

			bool sucess = true;

			try

			{

				_dataSavedInGoogle = unserializeCredentials(data);

			}

			catch (Exception e)

			{

				Debug.LogError(e.ToString());

				sucess = false;

				signOut();

			}

			_toInvokeWhenReadData(sucess);

		}

		else

		{

			_toInvokeWhenReadData(false);

		}

	}

	

	public void cloudSaveGameData()

	{

        DEBUG_STATUS += "  cloudSaveGameData ";

        if (!isSignInSuccessful())

		{

			return;

		}

        StartCoroutine(cloudSaveGameDataCo());

	}

    IEnumerator cloudSaveGameDataCo()
    {
        byte[] credentialSerialized = serializedCredentials();

        // A deferred or failed collection returns an empty array, and this check skips the write.
        // Any real pair is longer than 2 bytes; for example, "A|b|" is 4.
        if (credentialSerialized.Length > 2)

        {

            _writingSaveData = true;

            cloudOpenGameData();

            while (isOpeningSaveData())

            {

                yield return null;

            }

            if (_openSaveData)

            {

                // An update built with no changes, so only the data bytes are replaced.
                SavedGameMetadataUpdate.Builder builderSavedMetadata = new SavedGameMetadataUpdate.Builder();

                SavedGameMetadataUpdate savedMetadata = builderSavedMetadata.Build();

                ISavedGameClient saveGameClient = PlayGamesPlatform.Instance.SavedGame;
                Debug.Log("trying to save: " + credentialSerialized.Length + " bytes");

                _savedGameClient.CommitUpdate(_game, savedMetadata, credentialSerialized, onSavedWritten);



            }

        }
    }

    /// <summary>
    /// On success, the returned metadata replaces _game; on failure, the old metadata is kept.
    /// </summary>
    void onSavedWritten(SavedGameRequestStatus status, ISavedGameMetadata game)

	{

		if (status == SavedGameRequestStatus.Success)

		{

			_game = game;

		}

		else

		{

		}

		_writingSaveData = false;

	}

	/// <summary>
	/// Each pair is written as key|value|; for example, {A:1, B:2} gives "A|1|B|2|".
	/// </summary>
	private byte[] serializedCredentials()

	{
		bool sucess = collectDataWhenSave();

		if (!sucess) {

			return new byte[0];
		}

		string dataString = string.Empty;

		string splitter = "|";

		foreach (KeyValuePair<string,string> row in _dataSavedInGoogle)

		{

			dataString += row.Key + splitter + row.Value + splitter;

		}

		return Encoding.UTF8.GetBytes(dataString);

	}

	/// <summary>
	/// Walks the split parts two at a time, key then value. "A|1|B|2|" splits into A,1,B,2 and a
	/// trailing empty part, which is skipped at index 4. A duplicate key makes Add throw, and
	/// OnReadGameData catches that.
	/// </summary>
	private Dictionary<string, string> unserializeCredentials(byte[] data)

	{

		string stringSerialized = Encoding.UTF8.GetString(data);

		string[] rows = stringSerialized.Split('|');

		Dictionary<string, string> tempDic = new Dictionary<string, string>();

		for (int i = 0; i < rows.Length; i = i+2)

		{

			if (string.IsNullOrEmpty(rows[i].Trim()))

			{

				continue;

			}

			Debug.Log(rows[i]);

			tempDic.Add(rows[i], rows[i+1]);

		}

		return tempDic;

	}

	/// <summary>
	/// These flags let callers poll the asynchronous sign-in, open, read and write steps.
	/// </summary>
	public bool isWaitingForSignIn()

	{

		return _waitingForSignIn;

	}

	public bool isSignInSuccessful()

	{

		return _signIn;

	}

	public bool isOpeningSaveData()

	{

		return _openingSaveData;

	}

	public bool isOpenSaveDataSuccessful()

	{

		return _openSaveData;

	}

	public bool isReadingSaveData()

	{

		return _readingSaveData;

	}

	public bool isWritingSaveData()

	{

		return _writingSaveData;

	}

	/// <summary>
	/// When the key is absent, TryGetValue sets result to null, so null is returned rather than an
	/// empty string.
	/// </summary>
	public string getGoogleDataID()

	{

		string result = string.Empty;

		_dataSavedInGoogle.TryGetValue("LOGIN_USER_ID", out result);

		return result;

	}

	public string getGoogleDataFbToken()

	{

		string result = string.Empty;

		_dataSavedInGoogle.TryGetValue("LOGIN_FB_TOKEN", out result);

		return result;

	}

	/// <summary>
	/// Both the user ID and the token must be present and non-empty.
	/// </summary>
	public bool hasGoogleData()

	{

		return (!string.IsNullOrEmpty(getGoogleDataID()) && !string.IsNullOrEmpty(getGoogleDataFbToken()));

	}

	public string getGoogleDataName()

	{

		string result = string.Empty;

		_dataSavedInGoogle.TryGetValue("LOGIN_USER_NAME", out result);

		return result;

	}

	public string getGoogleDataLevel()

	{

		string result = string.Empty;

		_dataSavedInGoogle.TryGetValue("LOGIN_USER_LEVEL", out result);

		return result;

	}

	public AchievementManager getAchievementMan()

	{

		if (_achievementMan == null)

		{

			_achievementMan = new AchievementManager();

		}

		return _achievementMan;

	}

	public void checkAllAchievement()

	{

		getAchievementMan().checkAllAchievement();

	}

	/// <summary>
	/// Rebuilds the dictionary from scratch. Name and level come from the main player in
	/// DataPersistent; every other key comes from local storage. Any exception aborts the
	/// collection and returns false without deferring.
	/// </summary>
	private bool collectDataWhenSave()

	{
        if (Singleton<SceneManager>.Instance == null || Singleton<SceneManager>.Instance.isLoadingScene()) {

            _saveWhenLoad = true;

            return false;

		}

        // Collection is proceeding now, so any pending deferral is cancelled.
        _saveWhenLoad = false;



		try

		{
            _dataSavedInGoogle = new Dictionary<string, string>();

            collectDataWhenSaveAux("LOGIN_FB_TOKEN");

			collectDataWhenSaveAux("LOGIN_USER_ID");

			collectDataWhenSaveAux("LOGIN_USER_NAME", Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName());

			collectDataWhenSaveAux("LOGIN_USER_LEVEL", Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel().ToString());

			collectDataWhenSaveAux("BATTLEMAP_SAVED_KEY");

			collectDataWhenSaveAux("MAIN_PLAYER_BATTLEMAP_SAVED");

			collectDataWhenSaveAux("INDEXER_MAP_KEY");

			collectDataWhenSaveAux("BIGMAP_SAVED_KEY");

			collectDataWhenSaveAux("MAIN_PLAYER");

			collectDataWhenSaveAux("OTHER_PLAYER");

			collectDataWhenSaveAux("GAME_STATE_SAVED");

			collectDataWhenSaveAux("MAIN_PLAYER_NODE_ID_CHANGED");

			collectDataWhenSaveAux("GARNOVIK_ANALYTICS_CLIENT_ID");

			collectDataWhenSaveAux("GARNOVIK_ANALYTICS_CLIENT_NAME");

			collectDataWhenSaveAux("DEBUG_RECENT_MAPLOADED");

			collectDataWhenSaveAux("GOOGLE_SHEETS_FOLDER_PATH");

			collectDataWhenSaveAux("ITEM_INVENTORY");

            collectDataWhenSaveAux("CHEST_COLLECTED");

            collectDataWhenSaveAux("TUTURIAL_STEPS");

            collectDataWhenSaveAux("REPLAY_SEEN");

            collectDataWhenSaveAux("CURRENT_LEVEL");

			collectDataWhenSaveAux("QUEST_FIRST_GET");

			collectDataWhenSaveAux("QUEST_FIRST_FINISH");

			collectDataWhenSaveAux("TUTORIAL_EQUIP_SPELL");

			collectDataWhenSaveAux("NOTIFICATION_ENABLE");

			collectDataWhenSaveAux("CLOUD_SAVE_DATA_FILE");

			collectDataWhenSaveAux("OFFERS_BUILDER_SEEN");

			collectDataWhenSaveAux("CLICK_IN_QUEST_GUY");

			collectDataWhenSaveAux("SFXVolume");

			collectDataWhenSaveAux("MusicVolume");

			collectDataWhenSaveAux("QUEST_AREA_FIRST_GET");

			collectDataWhenSaveAux("QUEST_AREA_BOSS_ARROW_FIRST_TIME");

			collectDataWhenSaveAux("QUEST_AREA_FIRST_FINISH");

            collectDataWhenSaveAux("EQUIP_SPELL_FIRST_TIME");

            collectDataWhenSaveAux("RECHARGE_MANA_FIRST_TIME");

            collectDataWhenSaveAux("JOIN_CLAN_FIRST_TIME");
            Debug.Log("Data collected");



		}

		catch (Exception)

		{

            _saveWhenLoad = false;

            return false;

		}

		return true;

	}

	/// <summary>
	/// An empty data argument means KEY is read from local storage, defaulting to a single space.
	/// An empty player name therefore also falls back to the stored value.
	/// </summary>
	private void collectDataWhenSaveAux(string KEY, string data = "")

	{

		data = string.IsNullOrEmpty(data) ? SaveSys.getString(KEY, " ", SaveSys.Mode.Local) : data;

		if (!_dataSavedInGoogle.ContainsKey(KEY)) {

			_dataSavedInGoogle.Add(KEY, data);

		} else {

			_dataSavedInGoogle[KEY] = data;

		}

	}

	/// <summary>
	/// Copies every pair back to local storage, trimmed so that the single-space default becomes
	/// empty. It should run after cloudReadGameData reports success; otherwise it writes whatever
	/// the dictionary last held.
	/// </summary>
	public void saveDataGoogleInPlayerPref()
    {
        Debug.Log("saving ...");

		foreach (KeyValuePair<string,string> data in _dataSavedInGoogle) {


			Debug.Log("saving " + data.Key);
			
			SaveSys.setString(data.Key, data.Value.Trim(), SaveSys.Mode.Local);




		}

	}

	/// <summary>
	/// Opens the slot the same way a read does, then deletes it using the opened metadata.
	/// </summary>
	public void DebugDeleteGameData()

	{

		StartCoroutine (DebugDeleteGameDataCo ());

	}

	IEnumerator DebugDeleteGameDataCo()

	{

		_readingSaveData = true;

		cloudOpenGameData();

		while (isOpeningSaveData())

		{

			yield return null;

		}



		if (_openSaveData)

		{

			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

			savedGameClient.Delete(_game);

		}

	}

}
