/*
 * Runs one dialog in two modes: creating a new clan, or editing the current clan's settings.
 * `setChangeSetting` picks the mode before `updateData` fills the widgets. Input callbacks and the
 * icon selectors write into `_clanInfo`, and a live server check confirms the tag. Creating then
 * goes through checks, an optional gem purchase of missing gold, a second tag check and the
 * `CreateClan` command, while editing sends `ChangeClanInfo`. While a request is pending,
 * `setRequesting` locks the create button and mirrors that state to the clan dialog, and server
 * calls also turn off the `EventSystem`. Hiding reopens the clan dialog and returns the dialog to
 * create mode.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GarnoVik.Game;

public class GUICreateClanDialog : GUIDialog {

    // ipnut fields
    private TMP_InputField _clanNameInput;
    private TMP_InputField _clanTagInput;
    private TextMeshProUGUI _clanTagCheck;
    private LoadingImg _clanTagLoading;
    private TMP_InputField _clanDetailsInput;
    private TextMeshProUGUI _crownButtonText;
    private TextMeshProUGUI _countryText;

    private GameObject _createClanObj;
    private UIButton _createClanButton;
    private GameObject _settingClanButton;

    // banners
    private Image _iconBgImage;
    private Image _iconSymbolImage;

    private ClanInfo _clanInfo;

    private Transform _selectionCrownRequired;
    private Transform _selectionCountry;

    private TextMeshProUGUI _amountText;

    /// <summary>
    /// Only server tag answers set this. `clickInCreateClan` refuses to continue until it is true.
    /// </summary>
    private bool _clanTagCorrect = false;
    /// <summary>
    /// True while a live tag check is pending, so `clickInCreateClan` returns early instead of
    /// using a stale answer.
    /// </summary>
    private bool _requestingTag = false;


    private Countries _countries;

    private EventSystem _eventSystem;

    /// <summary>
    /// Chooses the `updateData` branch. `hide` resets it, so the next opening defaults to creating.
    /// </summary>
    private bool _changingSettings = false;


    /// <summary>
    /// Looked up on first use in `setRequesting` and then cached.
    /// </summary>
    private GUIClanDialog _clanDialog;
    private LoadingImg _loadingImg;

    private BaseEventData onSubmit;


    /// <summary>
    /// Caches every widget and fills the crown and country pickers once. It also subscribes to the
    /// icon selectors. `_clanInfo` starts as a fresh record that `updateDataSettings` may replace.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        // find the input fields
        _clanNameInput = transform.Find( "Dialog/Content/LeftContent/ClanNameInput" ).GetComponent<TMP_InputField>();
        _clanTagInput = transform.Find( "Dialog/Content/LeftContent/ClanTagInput" ).GetComponent<TMP_InputField>();
        _clanTagCheck = transform.Find( "Dialog/Content/LeftContent/ClanTagCheck" ).GetComponent<TextMeshProUGUI>();
        // Hidden until a server tag answer arrives.
        _clanTagCheck.gameObject.SetActive( false );

        _clanTagLoading = transform.Find( "Dialog/Content/LeftContent/ClanTagLoading" ).GetComponent<LoadingImg>();
        _clanTagLoading.gameObject.SetActive( false );


        _clanDetailsInput = transform.Find( "Dialog/Content/LeftContent/ClanDetailsInput" ).GetComponent<TMP_InputField>();
        _crownButtonText = transform.Find( "Dialog/Content/LeftContent/CownRequiredButton/Text" ).GetComponent<TextMeshProUGUI>();
        _countryText = transform.Find( "Dialog/Content/LeftContent/CountryButton/Text" ).GetComponent<TextMeshProUGUI>();

        // find the graphics for create
        _iconBgImage = transform.Find( "Dialog/Content/RightContent/FinalIcon/IconBg" ).GetComponent<Image>();
        _iconSymbolImage = transform.Find( "Dialog/Content/RightContent/FinalIcon/IconSymbol" ).GetComponent<Image>();

        // find required selections
        _selectionCrownRequired = transform.Find( "Dialog/Content/CownRequiredSelection" );
        // The pickers stay hidden until their buttons open them.
        _selectionCrownRequired.gameObject.SetActive( false );
        _selectionCountry = transform.Find( "Dialog/Content/CountrySelection" );
        _selectionCountry.gameObject.SetActive( false );

        // prepare country list
        _selectionCountry = transform.Find( "Dialog/Content/CountrySelection" );

        // find creation requirements
        _amountText = transform.Find( "Dialog/Content/CreateClanButton/AmountText" ).GetComponent<TextMeshProUGUI>();

        _createClanObj = transform.Find( "Dialog/Content/CreateClanButton" ).gameObject;
        _createClanButton = _createClanObj.GetComponent<UIButton>();
        _settingClanButton = transform.Find( "Dialog/Content/SettingClanButton" ).gameObject;

        _loadingImg = transform.Find( "Dialog/Content/LoadingCreatingClan" ).GetComponent<LoadingImg>();
        _loadingImg.hide();

        // prepare new clan info
        _clanInfo = new ClanInfo();

        // prepare countries
        _countries = new Countries();

        initCrownsSelections();
        initCountriesSelections();

        initIconListeners();
    }

    /// <summary>
    /// Uses the first child as a template and clones it for every further league row. With 5
    /// leagues, that gives the template plus 4 clones, each labelled with that league's minimum
    /// crowns. `selectMinCrowns` parses these labels back into numbers.
    /// </summary>
    public void initCrownsSelections() {
        Transform contentParent = _selectionCrownRequired.Find( "AllButtons" );

        // set the first crown
        GameObject testElem = contentParent.GetChild( 0 ).gameObject;
        List<LeaguesModel> allLeagues = LeaguesModel.getAllExcelRows();
        testElem.GetComponentInChildren<TextMeshProUGUI>( true ).text = allLeagues[0].MinCrownReq.ToString();

        // rest of crown requireds
        GameObject item;
        for ( int i = 1; i < allLeagues.Count; i++ ) {
            item = Instantiate<GameObject>( testElem );

            item.transform.SetParent( contentParent );
            // Reparenting keeps world scale by default, so the clone's local scale is set back to
            // one.
            item.transform.localScale = Vector3.one;

            item.GetComponentInChildren<TextMeshProUGUI>( true ).text = allLeagues[i].MinCrownReq.ToString();
        }
    }


    /// <summary>
    /// Labels the buttons already in the scroll with country names by index. The infinite scroll is
    /// told the number of countries, and `onNewCountryElemntInScroll` relabels buttons as they are
    /// reused.
    /// </summary>
    public void initCountriesSelections() {
        Transform contentParent = _selectionCountry.Find( "Dialog/Mask/AllButtons" );
        List<string> countries = _countries.getCountries();

        int numElem = countries.Count;
        GameObject elem;
        for ( int i = 0; i < contentParent.childCount; i++ ) {
            elem = contentParent.GetChild( i ).gameObject;
            elem.GetComponentInChildren<TextMeshProUGUI>( true ).text = countries[i];
        }

        _selectionCountry.Find( "Dialog/Mask" ).GetComponent<UIInfiniteScroll>().SetNumElements( numElem + 1/*adiciona o blank*/);
    }


    /// <summary>
    /// Each selector's `OnNewIndex` event drives one of the `select...` methods, which update both
    /// the preview image and `_clanInfo`.
    /// </summary>
    public void initIconListeners() {
        transform.Find( "Dialog/Content/RightContent/IconSelector/FlagColorSelector" ).GetComponent<GUICreateClanSelector>().OnNewIndex += selectBgColor;
        transform.Find( "Dialog/Content/RightContent/IconSelector/IconSelector" ).GetComponent<GUICreateClanSelector>().OnNewIndex += selectIcon;
        transform.Find( "Dialog/Content/RightContent/IconSelector/IconColorSelector" ).GetComponent<GUICreateClanSelector>().OnNewIndex += selectIconColor;
    }


    public override void updateData() {
        if ( !_changingSettings ) {
            updateDataCreating();
        } else {
            updateDataSettings();
        }
    }

    /// <summary>
    /// Restores creation defaults. Each selector's starting index is passed to the matching
    /// `select...` call too, so the preview, the selectors and `_clanInfo` agree. The inputs are
    /// emptied and unlocked.
    /// </summary>
    private void updateDataCreating() {
        transform.Find( "Dialog/Content/RightContent/IconSelector/FlagColorSelector" ).GetComponent<GUICreateClanSelector>().initElements( 1 );
        transform.Find( "Dialog/Content/RightContent/IconSelector/IconSelector" ).GetComponent<GUICreateClanSelector>().initElements( 1 );
        transform.Find( "Dialog/Content/RightContent/IconSelector/IconColorSelector" ).GetComponent<GUICreateClanSelector>().initElements( 5 );
        transform.Find( "Dialog/Content/RightContent/IconSelector/IconColorSelector" ).GetComponent<GUICreateClanSelectorIconColor>().onChangeIcon( 1, 0 );
        selectBgColor( 1, 0 );
        selectIcon( 1, 0 );
        selectIconColor( 5, 0 );

        _clanTagCheck.gameObject.SetActive( false );

        _clanNameInput.text = string.Empty;
        _clanNameInput.interactable = true;
        _clanTagInput.text = string.Empty;
        _clanTagInput.interactable = true;
        _clanDetailsInput.text = string.Empty;

        _crownButtonText.text = "0";
        _countryText.text = _countries.getCountries()[0];
        // These values match the labels just set: 0 crowns and the first country.
        _clanInfo.reqCrowns = 0;
        _clanInfo.country = 0;

        // Re-enables the create button in case an earlier attempt left it locked.
        setRequesting( false );

        _createClanObj.SetActive( true );
        _settingClanButton.SetActive( false );

        int cost = BaseModel<GlobalsModel>.FindByName( "CREATE_CLAN_COST" ).NumberValue;
        _amountText.text = cost.ToString();
        // A red amount only warns the player; clicking still works and leads to the gem offer in
        // `notEnoughResource`.
        if ( Requirements.Instance.haveEnoughResource( EResource.GOLD, cost ) ) {
            _amountText.color = Color.white;
        } else {
            _amountText.color = Color.red;
        }

        // reset country scroll
        _selectionCountry.Find( "Dialog/Mask" ).GetComponent<UIInfiniteScroll>().moveTop();
    }


    /// <summary>
    /// Works on the player's existing clan record instead of the fresh one, so selector and field
    /// changes write into it. Name and tag are locked because `clickInSettingClan` sends only
    /// description, country and required crowns.
    /// </summary>
    private void updateDataSettings() {
        ClanInfo clanInfo = DataPersistent.Instance.getMainPlayer().getClanSys().getClanInfo();
        _clanInfo = clanInfo;

        transform.Find( "Dialog/Content/RightContent/IconSelector/FlagColorSelector" ).GetComponent<GUICreateClanSelector>().initElements( clanInfo.iconBannerColor, true );
        transform.Find( "Dialog/Content/RightContent/IconSelector/IconSelector" ).GetComponent<GUICreateClanSelector>().initElements( clanInfo.iconSymbol, true );
        transform.Find( "Dialog/Content/RightContent/IconSelector/IconColorSelector" ).GetComponent<GUICreateClanSelector>().initElements( clanInfo.iconSymbolColor, true );
        transform.Find( "Dialog/Content/RightContent/IconSelector/IconColorSelector" ).GetComponent<GUICreateClanSelectorIconColor>().onChangeIcon( clanInfo.iconSymbol, 0 );
        selectBgColor( clanInfo.iconBannerColor, 0 );
        selectIcon( clanInfo.iconSymbol, 0 );
        selectIconColor( clanInfo.iconSymbolColor, 0 );

        _clanTagCheck.gameObject.SetActive( false );

        _clanNameInput.text = clanInfo.name;
        _clanNameInput.interactable = false;
        _clanTagInput.text = clanInfo.tag;
        _clanTagInput.interactable = false;
        _clanDetailsInput.text = clanInfo.description;

        _crownButtonText.text = clanInfo.reqCrowns.ToString();
        _countryText.text = _countries.getCountries()[clanInfo.country];

        _createClanObj.SetActive( false );
        _settingClanButton.SetActive( true );

        // reset country scroll
        _selectionCountry.Find( "Dialog/Mask" ).GetComponent<UIInfiniteScroll>().moveTop();
    }


    /// <summary>
    /// Unless `_hideCall` is set, hiding brings the clan dialog back. The mode is reset after the
    /// base hide, so the next opening starts in create mode.
    /// </summary>
    public override void hide() {
        if ( !_hideCall ) {
            Singleton<GUIManager>.Instance.openDialog( "ClanDialog" );
        }

        base.hide();

        _changingSettings = false;
    }


    /// <summary>
    /// Keeps a name of 3 to 20 characters and clears anything else. `clickInCreateClan` checks the
    /// same range again against the input text.
    /// </summary>
    public void onFinishWriteClanName( string name ) {
        if ( _clanNameInput.text.Length >= 3 && _clanNameInput.text.Length <= 20 ) {
            _clanInfo.name = _clanNameInput.text;
        } else {
            _clanInfo.name = string.Empty;
        }
    }


    /// <summary>
    /// A tag of 2 to 4 characters, such as "AB", starts a server check and shows the spinner; the
    /// answer goes to `onTagAnswer`. "A" or "ABCDE" shows the length message and clears the tag.
    /// </summary>
    public void onFinishWriteClanTag( string tag ) {
        if ( _clanTagInput.text.Length > 1 && _clanTagInput.text.Length <= 4 ) {
            _requestingTag = true;
            _clanTagLoading.gameObject.SetActive( true );
            _clanTagLoading.show( 0f );
            _clanTagCheck.text = string.Empty;
            Client.sendCmd( CMD.CheckTagAvailable, onTagAnswer, _clanTagInput.text );
        } else {
            string message = TextModel.findByNameAndReplaceLbs( TID.TID_CLAN_TAG_MUST_BE_2_TO_4 );
            BothGUIManager.Instance.showMessage( message, Color.red );
            _clanInfo.tag = string.Empty;
            _clanTagCorrect = false;
            _clanTagCheck.text = string.Empty;
        }
    }


    /// <summary>
    /// A negative `status` means the tag is not available. If the request itself fails, the check
    /// label and `_clanTagCorrect` are left unchanged. In every case the spinner is hidden and
    /// `_requestingTag` is cleared, which unblocks `clickInCreateClan`.
    /// </summary>
    private void onTagAnswer( ClientAction clientAction ) {
        if ( clientAction.success() ) {
            var response = clientAction.getResponse();
            _clanTagCheck.gameObject.SetActive( true );

            if ( response[ "status" ].AsInt < 0 ) {
                _clanTagCorrect = false;
                _clanTagCheck.text = TextModel.findByNameAndReplaceLbs( TID.TID_CLAN_TAG_NOT_VALID );
                _clanTagCheck.color = Color.red;
                _clanInfo.tag = string.Empty;
            } else {
                _clanInfo.tag = _clanTagInput.text;
                _clanTagCheck.text = TextModel.findByNameAndReplaceLbs( TID.TID_CLAN_TAG_VALID );
                _clanTagCheck.color = Color.green;
                _clanTagCorrect = true;
            }
        }

        _clanTagLoading.hide();
        _clanTagLoading.gameObject.SetActive( false );
        _requestingTag = false;        
    }


    public void onFinishWriteDetails( string details ) {
        _clanInfo.description = _clanDetailsInput.text;
    }


    public void clickInRequiredCrown( bool open ) {
        _selectionCrownRequired.gameObject.SetActive( open );
    }


    public void clickInCountry( bool open ) {
        if ( open ) {
            // Opening always starts the country list at the top.
            _selectionCountry.Find( "Dialog/Mask" ).GetComponent<UIInfiniteScroll>().moveTop();
        }
        _selectionCountry.gameObject.SetActive( open );
    }


    /// <summary>
    /// Copies the raw text of all three inputs so the checks after it see what is typed now.
    /// Whether the tag is valid then depends only on `_clanTagCorrect`.
    /// </summary>
    private void collectInfo() {
        _clanInfo.name = _clanNameInput.text;
        _clanInfo.tag = _clanTagInput.text;
        _clanInfo.description = _clanDetailsInput.text;
    }


    /// <summary>
    /// Checks in order: name length 3 to 20, tag present, tag at least 2 characters, tag confirmed
    /// by the server. The first failure shows its message and stops.
    /// </summary>
    public void clickInCreateClan() {
        collectInfo();
        if ( _requestingTag ) { return; }

        if ( _clanNameInput.text.Length < 3 || _clanNameInput.text.Length > 20 ) {
            // missing clan name
            string message = TextModel.findByNameAndReplaceLbs( TID.TID_MESSAGE_CLAN_MISSING_NAME );
            BothGUIManager.Instance.showMessage( message, Color.red );
        } else if ( string.IsNullOrEmpty( _clanInfo.tag ) ) {
            // missing clan tag
            string message = TextModel.findByNameAndReplaceLbs( TID.TID_MESSAGE_CLAN_MISSING_TAG );
            BothGUIManager.Instance.showMessage( message, Color.red );
        } else if ( _clanTagInput.text.Length < 2 ) {
            // min tag is 2
            string message = TextModel.findByNameAndReplaceLbs( TID.TID_CLAN_TAG_MUST_BE_2_TO_4 );
            BothGUIManager.Instance.showMessage( message, Color.red );
        } else if ( !_clanTagCorrect ) {
            // tag not valid
            string message = TextModel.findByNameAndReplaceLbs( TID.TID_MESSAGE_CLAN_TAG_ERROR );
            BothGUIManager.Instance.showMessage( message, Color.red );
        } else {
            int resourceToBuy = BaseModel<GlobalsModel>.FindByName( "CREATE_CLAN_COST" ).NumberValue;
            // Locks the button before either branch so a second click cannot start another
            // attempt. Each later path, failure or success, calls `setRequesting(false)`.
            setRequesting( true );
            if ( Requirements.Instance.haveEnoughResource( EResource.GOLD, resourceToBuy ) ) {
                checkTagAvailable();
            } else {
                notEnoughResource( EResource.GOLD, resourceToBuy, getResourceAndCreateClan );
            }
        }
    }


    /// <summary>
    /// Builds a one-button offer to buy the missing resource with gems, where missing means cost
    /// minus current balance. The button's gem amount comes from `getGemsByCost` when the dialog
    /// asks for it. Cancelling unlocks the button again.
    /// </summary>
    public void notEnoughResource( EResource res, int cost, GUIConfirmationDialog.AcceptButton onAccept ) {
        int costResource = cost - DataPersistent.Instance.getMainPlayer().getResourceM().getCurrentValue( res );
        int costGems = DataPersistent.Instance.getMainPlayer().getResourceM().gemsForResource( res, costResource );

        GUIConfirmationDialogInfo dialogInfo = new GUIConfirmationDialogInfo();
        dialogInfo.oneButton = true;

        dialogInfo.headerText = TID.TID_BUY_MISSING_RESOURCE_HEADER;
        dialogInfo.headerParameters.Add( new KeyValuePair<string, string>( "<resource>", res.ToString() ) );
        dialogInfo.mainText = TID.TID_BUY_MISSING_RESOURCE;
        dialogInfo.mainTextParameters.Add( new KeyValuePair<string, string>( "<resource>", res.ToString() ) );
        dialogInfo.acceptMethod = onAccept;
        dialogInfo.cancelMethod = cancelGetResources;
        dialogInfo.buttonAmountMethod = getGemsByCost;

        BothGUIManager.Instance.showConfirmationDialog( dialogInfo );
    }


    private void cancelGetResources() {
        setRequesting( false );
    }


    /// <summary>
    /// Recomputes from the current gold each time. With a cost of 40000 and 30000 gold held, it
    /// prices 10000 gold in gems.
    /// </summary>
    private int getGemsByCost() {
        int createCost = BaseModel<GlobalsModel>.FindByName( "CREATE_CLAN_COST" ).NumberValue;
        int missingGold = createCost - DataPersistent.Instance.getMainPlayer().getResourceM().getCurrentValue( EResource.GOLD );
        return DataPersistent.Instance.getMainPlayer().getResourceM().gemsForResource( EResource.GOLD, missingGold );
    }


    /// <summary>
    /// Runs when the gem offer is accepted. It stops with the button unlocked if storage cannot
    /// hold the full cost or the gems cannot be spent. Otherwise it buys the missing gold on the
    /// server and adds it locally, so the balance equals the cost. With a cost of 40000 and 30000
    /// held, it buys 10000 and the balance becomes 40000, which the successful create later takes
    /// back to 0.
    /// </summary>
    public void getResourceAndCreateClan() {
        int createCost = BaseModel<GlobalsModel>.FindByName( "CREATE_CLAN_COST" ).NumberValue;
        if ( !Requirements.Instance.haveEnoughResourceMaximum( EResource.GOLD, createCost ) ) {
            // not enought storage space
            if ( GUIManager.Instance != null ) {
                string message = TextModel.findByNameAndReplaceLbs( TID.TID_TEXT_UPGRADE_MAX_STORAGE );
                BothGUIManager.Instance.showMessage( message, Color.red );
            }
            setRequesting( false );
            return;
        }

        int gemCost = getGemsByCost();
        if ( !GUIManager.Instance.spendGems( gemCost ) ) {
            setRequesting( false );
            return;
        }

        // add resource to purchase
        int resourceToBuy = createCost - DataPersistent.Instance.getMainPlayer().getResourceM().getCurrentValue( EResource.GOLD );
        // The resource travels as the numeric ID from `EResourceToTID`, and the amount as a
        // string.
        Client.sendCmd( CMD.BuyResources, this, ((int)ResourceManager.EResourceToTID( EResource.GOLD ) ).ToString(), resourceToBuy.ToString() );

        // add resource locally
        DataPersistent.Instance.getMainPlayer().getResourceM().modifyCurrentValue( EResource.GOLD, resourceToBuy );

        
        checkTagAvailable();
    }

    /// <summary>
    /// Asks the server about the tag again just before creating. `onTagAnswerCreateClan` creates
    /// the clan only when the status is not negative.
    /// </summary>
    private void checkTagAvailable() {
        Client.sendCmd( CMD.CheckTagAvailable, onTagAnswerCreateClan, _clanInfo.tag );
    }


    /// <summary>
    /// A rejected tag or a failed request both unlock the button without creating.
    /// </summary>
    private void onTagAnswerCreateClan( ClientAction clientAction ) {
        if ( clientAction.success() ) {
            var response = clientAction.getResponse();

            if ( response[ "status" ].AsInt < 0 ) {
                _clanTagCorrect = false;
                _clanTagCheck.text = TextModel.findByNameAndReplaceLbs( TID.TID_CLAN_TAG_NOT_VALID );
                _clanTagCheck.color = Color.red;
                _clanInfo.tag = string.Empty;

                setRequesting( false );
            } else {
                createClanConfirm();
            }
        } else {
            setRequesting( false );
        }
    }

    /// <summary>
    /// Sends the player's ID, name, crowns, honor points and level, then every clan field, all as
    /// strings. It turns off the current `EventSystem` to block input until
    /// `onServerResponseCreateClan` runs, and shows the spinner.
    /// </summary>
    private void createClanConfirm() {
        // Create Clan
        Client.sendCmd( CMD.CreateClan, onServerResponseCreateClan, DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerID(), DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerName(), DataPersistent.Instance.getMainPlayer().getPlayerInfo().getCrowns().ToString(), DataPersistent.Instance.getMainPlayer().getHonor().getPoints().ToString(), DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel().ToString(), _clanInfo.name, _clanInfo.description, _clanInfo.country.ToString(), _clanInfo.reqCrowns.ToString(), _clanInfo.tag, _clanInfo.iconBannerColor.ToString(), _clanInfo.iconSymbol.ToString(), _clanInfo.iconSymbolColor.ToString() );

        _eventSystem = EventSystem.current;
        _eventSystem.enabled = false;

        _loadingImg.show( 0 );
    }

    /// <summary>
    /// Success needs both a successful request and a non-empty `result`. The new clan ID comes from
    /// its `ci` field, `_clanInfo` becomes the player's clan, and the full cost is taken from local
    /// gold. Whatever the outcome, the spinner hides, input returns, the button unlocks and the
    /// dialog hides, which reopens the clan dialog.
    /// </summary>
    private void onServerResponseCreateClan( ClientAction cl ) {
        if ( cl.success() ) {
            var response = cl.getResponse() [ "result" ];

            Debug.Log( cl.getResponseStr() );
            Debug.Log( cl.getResponse() );

            if ( !string.IsNullOrEmpty( response.ToString() ) ) {
                _clanInfo.id = response[ "ci" ];
                DataPersistent.Instance.getMainPlayer().getClanSys().setClanInfo( _clanInfo );


                GameObject.Find( "ExpCounter" ).GetComponent<PlayerExpCounter>().updateData();

                int resourceToBuy = BaseModel<GlobalsModel>.FindByName( "CREATE_CLAN_COST" ).NumberValue;

                DataPersistent.Instance.getMainPlayer().getResourceM().modifyCurrentValue( EResource.GOLD, -resourceToBuy );

                BothGUIManager.Instance.showMessage( TID.TID_CLAN_CONFIRMATION_CREATE, Color.white, "<current>", _clanInfo.name );
            } else {
                BothGUIManager.Instance.showMessage( TID.TID_CLAN_CONFIRMATION_FAILED, Color.red );
            }
        } else {
            BothGUIManager.Instance.showMessage( TID.TID_CLAN_CONFIRMATION_FAILED, Color.red );
        }

        _loadingImg.hide();

        setRequesting( false );
        _eventSystem.enabled = true;

        hide();
    }


    /// <summary>
    /// Sends the clan ID with description, country and required crowns only. Input stays blocked
    /// until `onSettingAnswer` runs.
    /// </summary>
    public void clickInSettingClan() {
        Client.sendCmd( CMD.ChangeClanInfo, onSettingAnswer, _clanInfo.id, _clanInfo.description, _clanInfo.country.ToString(), _clanInfo.reqCrowns.ToString() );

        _eventSystem = EventSystem.current;
        _eventSystem.enabled = false;
    }


    /// <summary>
    /// Only success shows a message; input is restored and the dialog hides either way.
    /// </summary>
    private void onSettingAnswer( ClientAction cl ) {
        if ( cl.success() ) {
            BothGUIManager.Instance.showMessage( TID.TID_CLAN_CONFIRMATION_SET_SETTINGS, Color.white, "<current>", _clanInfo.name );
        }

        _eventSystem.enabled = true;

        hide();
    }


    /// <summary>
    /// The signature matches the selectors' `OnNewIndex` event. The chosen index is stored in
    /// `_clanInfo` and shown in the preview.
    /// </summary>
    public void selectBgColor( int colorId, int maxElemnts ) {
        _iconBgImage.color = ClanFlagModel.getColor( colorId );
        _clanInfo.iconBannerColor = colorId;
    }

    public void selectIcon( int iconId, int maxElemnts ) {
        _iconSymbolImage.sprite = ClanFlagModel.getIconUI( iconId );
        _clanInfo.iconSymbol = iconId;
    }

    public void selectIconColor( int colorId, int maxElemnts ) {
        _iconSymbolImage.color = ClanFlagModel.getColor( colorId );
        _clanInfo.iconSymbolColor = colorId;
    }


    /// <summary>
    /// The stored country is the label's position in the country list, so the third entry gives 2.
    /// A label not in the list gives -1 from `IndexOf`.
    /// </summary>
    public void selectCountry( TextMeshProUGUI country ) {
        _clanInfo.country = _countries.getCountries().IndexOf( country.text );
        _countryText.text = country.text;
        clickInCountry( false );
    }


    public void selectMinCrowns( TextMeshProUGUI crowns ) {
        // The labels come from `MinCrownReq` in `initCrownsSelections`, so they hold whole
        // numbers.
        int minCrowns = int.Parse( crowns.text );
        _clanInfo.reqCrowns = minCrowns;
        _crownButtonText.text = crowns.text;
        clickInRequiredCrown( false );
    }

    /// <summary>
    /// Called by the infinite scroll when it reuses a button, which is relabelled with the country
    /// at that index.
    /// </summary>
    public void onNewCountryElemntInScroll( GameObject button, int index ) {
        Transform contentParent = _selectionCountry.Find( "Dialog/Mask/AllButtons" );
        button.GetComponentInChildren<TextMeshProUGUI>( true ).text = _countries.getCountries() [ index ];
    }

    public void setChangeSetting( bool settings ) {
        _changingSettings = settings;
    }

    /// <summary>
    /// Locks or unlocks the create button. It finds the clan dialog by name once and passes the
    /// same state to it.
    /// </summary>
    public void setRequesting( bool requesting ) {
        _createClanButton.enabled = !requesting;
        if ( _clanDialog == null ) { _clanDialog = Singleton<GUIManager>.Instance.getGUIElementyByName( "ClanDialog" ).GetComponent<GUIClanDialog>(); }
        _clanDialog.setRequesting( requesting );
    }

}
