/*
 * Shows the player's playlists as four cards in a sliding table filled from the saved card
 * database. Clicking a filled card zooms it, darkens the background through the overlay callback
 * and reveals a footer with its top score and Play, Edit and Delete. Clicking an empty card goes
 * straight to the create flow. Delete opens a confirmation box; confirming resets that playlist,
 * saves and rebuilds the table. A rebuild sets the REFRESH state, and the owner must call
 * populateTable until it returns true to reach IDLE. Edit and create are passed to the owner as
 * "playlistEdit" and "playlistAdd" through the create delegate.
 */
using UnityEngine;
using System.Linq;

public class SubScreenPlaylists : SubScreenElement {
	
	private CardDatabase _cardDB;
	private Card _selectedCard;
	
	private SlideTable _playlistTable;
	
	private Element _options;
	private ButtonBase _editButton;
	private ButtonBase _deleteButton;
	private ButtonBase _playButton;
	
	private TextElement _topScore;
	
	private WMUtils.ParamsDelegate _onEventCreatePlaylists;
	
	/// <summary>
	/// Four card slots, which also set the table's size. SlideTable.Populate fills them.
	/// </summary>
	private Card[] _playerPlaylists;
	enum _SUBSCREENPLAYLIST_STATE{IDLE,REFRESH};
	_SUBSCREENPLAYLIST_STATE _subScreenPlaylistState;
	
	private MenuBox _mb;
	
	private WMUtils.EmptyDelegate _disableButtons;
	private WMUtils.EmptyDelegate _enableButtons;
	
	// Pass these methods down for deltaDNA logging
	private WMUtils.ParamsDelegate _uiLog;
	
	private int _numRows = 2;
	private int _timesVisited = 0;
	
	float _cardScale;
	
	/// <summary>
	/// While true, a pointer release does not close the zoomed card, so the delete confirmation can
	/// be used over it.
	/// </summary>
	private bool _deleteMenuActive;
	
	/// <summary>
	/// Key of the last voice clip started here, kept so dispose, delete and cancel can stop it.
	/// </summary>
	private string _wumboVO;
	
	public SubScreenPlaylists(WMUtils.ParamsDelegate pDelegate,
		WMUtils.EmptyDelegate pDisableButtons,WMUtils.EmptyDelegate pEnableButtons,
        WMUtils.EmptyDelegate pOverlayOn,WMUtils.EmptyDelegate pOverlayOff,
		WMUtils.ParamsDelegate pUILog,WMTweener pTweener,params object[] pParams):
		base(pOverlayOn,pOverlayOff,pTweener,pParams)
	{		
		_onEventCreatePlaylists = pDelegate;
		
		_disableButtons = pDisableButtons;
		_enableButtons = pEnableButtons;
		
		_uiLog = pUILog;
		
		_cardDB = SaveManager.instance.saveData.cardDatabase;
		
		_playerPlaylists = new Card[4];
		
		//cardDB will never be null here because it would never have been added as a screen!
		_cardDB = SaveManager.instance.saveData.cardDatabase;

		_numRows = 2;
		// With two rows, each card is drawn at 1/2 = 0.5 scale.
		_cardScale = 1f/(float)_numRows;
		
		// This first table is replaced by rebuildTable whenever the screen is shown with a
		// rebuild.
		_playlistTable = _content.addElement<SlideTable>(
			new SlideTable(_playerPlaylists.Length,4,-2,2,ConstantsApp.VIEW_W,0,
				"id","CardTable","z",-2f,"y",0.4f)
			);

		// Buttons, toggling interactive property on and off is quicker than add/removing the elements
		_options = _footer.addElement<Element>(new Element("id","PlaylistOptions","z",-4f));
		_options.renderable.visible = false;
		
		_topScore = _options.addElement<TextElement>(new TextElement("asset","TikiIslandFont","text", string.Empty,"x",0,"y",-ConstantsApp.VIEW_H + 1,"anchor",TextAnchor.MiddleCenter,"scale",1f));
		
		_editButton = _options.addElement<ButtonBase>(new ButtonBase(_tweener,"asset","EditButton","x",-ConstantsApp.VIEW_W*0.6f,"y",3));
		_editButton.addElement<TextElement>(LanguageManager.instance.getLocalizedElement("playlist.edit",0.3f,0.07f,-0.02f, null, 0f)).textColor = ConstantsApp.buttonTextColor;
		// Edit and Delete scale to 0.6 on 4:3 screens and 0.7 otherwise. Play, below, uses 0.4 on
		// 4:3 or 16:10 screens and 0.6 otherwise.
		_editButton.setButtonScaleBase(ConstantsApp.aspectRatio == AspectRatio.Aspect4x3 ? 0.6f : 0.7F, ConstantsApp.aspectRatio == AspectRatio.Aspect4x3 ? 0.6f : 0.7F, 1f);
		_editButton.setCustomHitSize(5.5f,1.5f);
		_editButton.dispatcher.addEventListener("solterexBtnClick",_onEventEdit);
		// The footer buttons stay disabled until _showOptions runs for a selected card.
		_editButton.disable();
		
		_deleteButton = _options.addElement<ButtonBase>(new ButtonBase(_tweener, "asset", "DeleteButton", "x", ConstantsApp.VIEW_W * 0.6f, "y", 3));
		_deleteButton.addElement<TextElement>(LanguageManager.instance.getLocalizedElement("playlist.delete", 0.4f, 0.07f, -0.02f, null, 0f)).textColor = ConstantsApp.buttonTextColor;
		_deleteButton.setButtonScaleBase(ConstantsApp.aspectRatio == AspectRatio.Aspect4x3 ? 0.6f : 0.7F, ConstantsApp.aspectRatio == AspectRatio.Aspect4x3 ? 0.6f : 0.7F, 1f);
		_deleteButton.setCustomHitSize(5.5f, 1.5f);
		_deleteButton.dispatcher.addEventListener("solterexBtnClick", _onEventDelete);
		_deleteButton.disable();
		
		_playButton = _options.addElement<ButtonBase>(new ButtonBase(_tweener,"asset","PlayButton","x",0,"y",3));
		_playButton.addElement<TextElement>(LanguageManager.instance.getLocalizedElement("playlist.play",0.6f,0.04f,-0.02f, null, 0f)).textColor = ConstantsApp.buttonTextColor;
		_playButton.setButtonScaleBase(ConstantsApp.aspectRatio == AspectRatio.Aspect4x3 || ConstantsApp.aspectRatio == AspectRatio.Aspect16x10 ? 0.4f : 0.6f, ConstantsApp.aspectRatio == AspectRatio.Aspect4x3 || ConstantsApp.aspectRatio == AspectRatio.Aspect16x10 ? 0.4f : 0.6f, 1f);
		_playButton.setCustomHitSize(5.5f,2.5f);
		_playButton.dispatcher.addEventListener("solterexBtnClick",_onEventPlay);
		_playButton.disable();
		
		// The delete confirmation is hidden until _onEventDelete shows it.
		_mb = addElement<MenuBox>(new MenuBox("delete",MenuBox.MENU_TYPE.Slanted,1f,"scale",0.5f,"z",-6f));
		_mb.addText("playlist.deleteWarning",0,-0.5f);
		_mb.addOkButton(_onEventDeleteMBOk,0,5.1f,"ui.ok",true);
		_mb.addCancelButton(0,5.1f,"ui.cancel",true);
		_mb.onCancelEvent(_onEventDeleteMBClose);
		_mb.renderable.visible = false;

        _wumboVO = "WB_090_EN";
	}
	
	public override void dispose()
	{

		RalnoTec.instance.sound.stopClip(_wumboVO);
		_wumboVO = null;

		_cardDB = null;
		_selectedCard = null;
		_playlistTable = null;
		_options = null;
		_editButton = null;
		_deleteButton = null;
		_playButton = null;
		_topScore = null;
		_mb = null;
		
		_onEventCreatePlaylists = null;
		
		_uiLog = null;

		// Each slot is cleared before the array reference is dropped.
		for (int i = 0; i < _playerPlaylists.Length; ++i)
			_playerPlaylists[i] = null;
		_playerPlaylists = null;
		
		base.dispose();
	}
	
	private void _setState(_SUBSCREENPLAYLIST_STATE pState)
	{
		_subScreenPlaylistState = pState;
	}
	
	/// <summary>
	/// The old table is only flagged with doDelete, and a fresh, empty table is added. It stays
	/// empty until populateTable is called, which the REFRESH state signals to the owner.
	/// </summary>
	public void rebuildTable(params object[] pParams)
	{
		if (_playlistTable != null)
			_playlistTable.doDelete = true;
		
		_playlistTable = _content.addElement<SlideTable>(
								new SlideTable(_playerPlaylists.Length,4,-2,2,ConstantsApp.VIEW_W,0, "id", "CardTable", "z", -2f, "y", 0.4f));
		
		_setState(_SUBSCREENPLAYLIST_STATE.REFRESH);
	}
	
	protected void _onZoomComplete(params object[] pParams) {}
	
	/// <summary>
	/// Runs only while a card is zoomed. Its sleeve gets first pick of the input, and presses over
	/// the footer buttons are left to them. Any other release closes the card, unless the delete
	/// confirmation is open.
	/// </summary>
	protected override void _doHandleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (_selectedCard != null)
		{
			if (_selectedCard.sleeve.handleInput(pInput,pPhase,pPointer))
				return;
			
			// Check for button presses before running. They will not return true from their own function if the card is not visible or no button is pressed.
			if (_playButton.containsInput || _deleteButton.containsInput || _editButton.containsInput)
				return;
			
			if (pPhase.Equals(INPUT_PHASE.UP))
			{
                if (!_deleteMenuActive)
                {
					_hideCard(_selectedCard, _onZoomComplete);
					_selectedCard = null;
                }
			}
			return;
		}
	}
	
	
	
	//***************************************************************************
	
	private void _hideCard(Card pCard,WMTweenDef.TweenCompleteDelegate pDelegate,float pDelay = 0.1f)
	{
		pCard.hide();
		
		if (!pCard.isFaceUp())
			pCard.completedFlip();
		
		pCard.sleeve.zoom(0,0,-3f);
		pCard.toggleEffects(false,false);
		
		_turnOverlayOff();
		_hideOptions();
		
		_tweener.timer(pDelay,0).onComplete(pDelegate);
	}
	
	private void _onEventCard(WMEvent pEvent)
	{
		if (isHidden())
			return;
		
		_uiLog(DeltaDNAManager.UIName.PlaylistCard);
		
		Card c = pEvent.data["button"] as Card;
		Debug.Log("Loading: "+c.info.title);
		
		// A playlist with no games counts as empty. The card is stored as selected first because
		// _onEventCreate returns early without one.
		if ((c.info as PlaylistInfo).gameClassNames.Length == 0) {
			_selectedCard = c;
			_onEventCreate(pEvent);
			return;
		}
		
		float xx = 0f;
		float yy = -0.35f;
		// Zooms only if the card is not already zoomed and the sleeve accepts the zoom.
		if (!c.isZoomed() && c.sleeve.zoom(xx,yy,-3))
		{
			c.show();
			
			int playlistScore = ((PlaylistInfo)c.info).highscore;
			// A negative stored highscore is shown as 0, so -1 displays as "0".
			if (playlistScore < 0)
				playlistScore = 0;
			
			_topScore.setText(LanguageManager.instance.get("playlist.topScorewVal")+" "+playlistScore);
			
			_selectedCard = c;
			
			_turnOverlayOn();
			_showOptions();
		}
	}
	
	private void _onEventPlay(WMEvent pEvent)
    {
		if (isHidden() || _selectedCard == null) return;
		_uiLog(DeltaDNAManager.UIName.PlaylistPlay);
		
		RalnoTec.instance.sound.playClip("WB_001_EN", 1f, true, false, false, 1f);
		
		// The selected playlist is published as the active playlist, and timesPlayed is
		// incremented on the object read back from that store. Its game class names are then
		// looked up as the game order for the games flow.
		RalnoTec.instance.setObject("string_active_playlist",_selectedCard.info);
		PlaylistInfo p = (PlaylistInfo)RalnoTec.instance.getObject("string_active_playlist");
		p.timesPlayed++;
		
		GameInfo[] gameInfo = SaveManager.instance.saveData.cardDatabase.getGameInfo((_selectedCard.info as PlaylistInfo).gameClassNames);
		RalnoTec.instance.setObject("object_game_order",gameInfo);
		Main.dispatchFlowEvent("flow_enter_games","departureId","screen_pl_playlist");
	}
	
	private void _onEventEdit(WMEvent pEvent)
	{
		if (isHidden() || _selectedCard == null)
			return;
		
		_uiLog(DeltaDNAManager.UIName.PlaylistEdit);

		RalnoTec.instance.sound.playClip("SingleCardFlick", 1f, true, false, false, 1f);
		Debug.Log("Edit: "+_selectedCard.info.title);
		
		// The card is hidden before the selection is cleared, since both the stored playlist and
		// the owner call use it.
		_hideCard(_selectedCard,_onZoomComplete);
		
		_wumboVO = "WB_088_EN";
		RalnoTec.instance.sound.playClip(_wumboVO, 1f, true, false, false, 1f);
		
		// Set the playlist into cache and call the playlistsScreen to show with the playlist selected
		RalnoTec.instance.setObject("string_active_playlist", _selectedCard.info);
		_onEventCreatePlaylists("playlistEdit");
		
		_selectedCard = null;

		// One second later a notification is shown and a further voice clip is played.
		_tweener.timer(1f,0).onComplete(_showAndSayNotification);
	}

	private void _showAndSayNotification (params object[] pParams)
	{
		NotificationManager.instance.showNotification("notification.editWarning",7,0);
		
		_wumboVO = "WB_083_EN";
		RalnoTec.instance.sound.playClip(_wumboVO, 1f, true, false, false, 1f);
	}

	private void _onEventCreate(WMEvent pEvent)
	{
		if (isHidden() || _selectedCard == null)
			return;
		
		Debug.Log("Create: "+_selectedCard.info.title);
		
		_hideCard(_selectedCard,_onZoomComplete);

		
		// Set the playlist into cache and call the playlistsScreen to show with the playlist selected
		RalnoTec.instance.setObject("string_active_playlist", _selectedCard.info);
		_onEventCreatePlaylists("playlistAdd");
		_uiLog(DeltaDNAManager.UIName.PlaylistNew);
		
		_selectedCard = null;

		// The clip is skipped only on the first saved visit during this screen's first showing.
		// For example, with a saved count of 1, the first showing is silent and the second showing
		// (_timesVisited 2) plays it; any other saved count always plays it.
		if (SaveManager.instance.saveData.gameData.timesPlaylistsVisited != 1 || SaveManager.instance.saveData.gameData.timesPlaylistsVisited == 1 && _timesVisited > 1)
			RalnoTec.instance.sound.playClip("WB_059_EN", 1f, true, false, false, 1f);
	}

	public void _onEventDelete(WMEvent pEvent)
	{
		if (isHidden() || _selectedCard == null)
			return;
		
		RalnoTec.instance.sound.playClip("SingleCardFlick", 1f, true, false, false, 1f);
		_uiLog(DeltaDNAManager.UIName.PlaylistDelete);
		
		// Cards, owner buttons, footer buttons and the table are all disabled so that only the
		// confirmation box responds.
		_disableAllCards();
		_disableOverlayElements();
		
		_mb.renderable.visible = true;
		_mb.setVisiblity(true);
		
		_deleteMenuActive = true;
		
		_wumboVO = "WB_084_EN";
		RalnoTec.instance.sound.playClip (_wumboVO, 1, true, false, false, 1);
	}
	
	/// <summary>
	/// Runs when the box's hide tween completes, so releases during that fade still leave the card
	/// open.
	/// </summary>
	private void _setDeleteMenuInactive(params object[] pParams)
	{
		_deleteMenuActive = false;
	}
	
	private void _deletePlaylist()
	{
		if (isHidden() || _selectedCard == null)
			return;
		
		Debug.Log("Delete: "+_selectedCard.info.title);
		
		// The playlist is reset and then saved, and only afterwards logged and followed by a
		// rebuild of the table.
		_cardDB.resetPlaylist(_selectedCard.info as PlaylistInfo);
		SaveManager.instance.save();
		
		DeltaDNAManager.instance.logPlaylistEvent("playlistRemove",(_selectedCard.info as PlaylistInfo));

		RalnoTec.instance.sound.stopClip(_wumboVO);
		_wumboVO = "WB_090_EN";
		RalnoTec.instance.sound.playClip(_wumboVO, 1, true, false, false, 1);

		_turnOverlayOff();
		_hideOptions();
		_selectedCard = null;
		
		rebuildTable();
	}
	
	/// <summary>
	/// The deletion runs before the box hides, and the footer buttons and table are re-enabled
	/// afterwards.
	/// </summary>
	private void _onEventDeleteMBOk()
	{
		_deletePlaylist();
		_mb.setVisiblity(false).onComplete(_setDeleteMenuInactive);
		_enableOverlayElements();
	}
	
	private void _onEventDeleteMBClose()
	{
		RalnoTec.instance.sound.stopClip(_wumboVO);
		_mb.setVisiblity(false).onComplete(_setDeleteMenuInactive);
		_enableOverlayElements();
	}
	
	/// <summary>
	/// Every slot is dereferenced, so this needs the table to have filled the whole array. It also
	/// disables the owner's buttons.
	/// </summary>
	private void _disableAllCards() {
		for (int i = 0; i < _playerPlaylists.Length; ++i)
			_playerPlaylists[i].disable();
		
		_disableButtons();
	}
	
	private void _enableAllCards() {
		
		for (int i = 0; i < _playerPlaylists.Length; ++i)
			_playerPlaylists[i].enable();
		
		_enableButtons();
	}
	
	/// <summary>
	/// Disabling the cards leaves only the zoomed card and the footer buttons able to respond.
	/// </summary>
	private void _showOptions()
	{
		_disableAllCards();
		_options.renderable.visible = true;
		
		_playButton.enable();
		_editButton.enable();
		_deleteButton.enable();
	}
	
	private void _hideOptions()
	{
		_enableAllCards();
		_options.renderable.visible = false;
		
		_topScore.setText(string.Empty);
		
		_playButton.disable();
		_editButton.disable();
		_deleteButton.disable();
	}
	
	protected override void _doShow(WMTweenDef.TweenCompleteDelegate pDelegate, bool pTriggerRebuild = true)
	{
		// Counts showings for the voice check in _onEventCreate. The rebuild happens before the
		// base tweens start.
		_timesVisited++;
		if (pTriggerRebuild)
			rebuildTable();
		
		base._doShow(pDelegate, pTriggerRebuild);
	}
	
	public bool populateTable()
	{
		bool donePopulating = true;
		// Populate may take several calls to finish. The table is filled from the database's
		// playlists, with _onEventCard wired to each card's click.
		donePopulating = donePopulating && _playlistTable.Populate(_tweener,
			_playerPlaylists,_cardDB.getPlaylists().ToArray(),_numRows,
			_cardScale,_onEventCard,"solterexBtnClick",false,Card.TypeCard.Playlist);
		
		if (donePopulating)
			_setState(_SUBSCREENPLAYLIST_STATE.IDLE);
		
		return donePopulating;
	}
	
	public bool isRefreshing() { return _subScreenPlaylistState.Equals(_SUBSCREENPLAYLIST_STATE.REFRESH); }
	
	private void _disableOverlayElements()
	{
		_deleteButton.disable();
		_editButton.disable();
		_playButton.disable();
		_playlistTable.enabled = false;
		
		_disableAllCards();
	}
	
	/// <summary>
	/// The cards stay disabled because a card is still zoomed in overlay mode.
	/// </summary>
	private void _enableOverlayElements()
	{
		_deleteButton.enable();
		_editButton.enable();
		_playButton.enable();
		_playlistTable.enabled = true;
		
		//We don't renable all the cards because we are currently in overlay mode
	}
	
	/// <summary>
	/// Checks in priority order: an open delete box takes the input, otherwise a zoomed card is
	/// closed and the input reported as consumed. It returns false when hidden or when nothing
	/// applies.
	/// </summary>
	public bool menusHandleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (isHidden())
			return false;
		
		if (_mb != null && _mb.isVisible())
		{
			return _mb.handleInput(pInput,pPhase,pPointer);
		}
		
		if (_selectedCard != null && _selectedCard.isZoomed())
		{
			_hideCard(_selectedCard,_onZoomComplete);
			_selectedCard = null;
			return true;
		}
		
		return false;
	}
}
