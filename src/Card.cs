/*
 * Builds and drives one interactive card held in a SleeveCard. The constructor branches on
 * TypeCard to pick the artwork, title, back-side texts and a hidden fact from the CardInfo that
 * _init reads from the parameters. It then adds glow, shadow and scratch layers. Glow and shadow
 * are toggled as opposites through toggleEffects and toggleShadow, and the sleeve's zoom state
 * suppresses or forces both. startedFlip, interpretTheta and completedFlip are the entry points
 * for a flip, while handleInput and update run the scratch states that fade out the back overlay
 * and fade in the fact. The orb and swirl effects keep looping on their own through
 * animation-complete delegates and tween timers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Card : ButtonBase, IFlipable, ISleeveElement, ISlidable
{
    /// <summary>
    /// Written only through _setStateCard, whose cases add nothing beyond storing the value;
    /// isSelected reads it.
    /// </summary>
    private StateCard _stateCard = StateCard.None;
    /// <summary>
    /// Starts at None; addScratch moves every type other than Collection and Award straight to
    /// Revealed, which turns off both scratching and flipping for them.
    /// </summary>
    private StateScratch _stateScratch = StateScratch.None;
    /// <summary>
    /// Every card starts face up; completedFlip only lets it stay face down while the sleeve is
    /// zoomed.
    /// </summary>
    private StateFlip _stateFlip = StateFlip.FaceUp;
    private TypeCard _typeCard = TypeCard.None;

    private enum StateCard
    {
        None,
        Idle,
        Selected
    }
    private enum StateFlip
    {
        FaceUp,
        FaceDown
    }
    /// <summary>
    /// Normal path: None, then Scratching when a pressed pointer moves over the face-down card,
    /// Scratched on the next update, and Revealed once an input event arrives without a press
    /// inside the card.
    /// </summary>
    private enum StateScratch
    {
        None,
        Scratching,
        Scratched,
        Revealed
    }
    /// <summary>
    /// Chooses the artwork branch in the constructor, the effect set in _addEffects and the scratch
    /// behaviour in addScratch; None, Playlist and AwardAllstar get no effect layers.
    /// </summary>
    public enum TypeCard
    {
        None,
        Collection,
        Allstar,
        Playlist,
        PlaylistCard,
        Award,
        AwardAllstar,
        Interstitial,
        Splash
    }

    private SleeveCard _sleeve;
    private CardInfo _info;
    /// <summary>
    /// Scratch-off overlay on the card back; only Collection cards that are unlocked, or any
    /// Collection card with debug enabled, get one, and update and revealFact act only when it
    /// exists.
    /// </summary>
    private Element _scratchable;
    /// <summary>
    /// Fact text on the back, created at alpha 0 and faded in as the overlay fades out.
    /// </summary>
    private TextElement _fact;
    private Element _shadow;
    /// <summary>
    /// Parent of the glow, orb and swirl so _hideGlow can deactivate them together; _addEffects
    /// creates it before _addmagic attaches to it.
    /// </summary>
    private Element _effects;
    private AnimatedElement _glow;
    private AnimatedElement _subGlow;
    private AnimatedElement _orb;
    private AnimatedElement _swirl;
    private Element _tab;
    /// <summary>
    /// Set for every Playlist or PlaylistCard card; it makes _showGlow return at once, so these
    /// cards never show the magic glow.
    /// </summary>
    bool _customPlaylist;
    /// <summary>
    /// Wide fan showing all playlist games; it starts invisible and is swapped with
    /// _cardListDisplay3 by show and hide.
    /// </summary>
    public Element _cardListDisplay = null;
    /// <summary>
    /// Three-slot preview of at most the first three games, with empty placeholders in slots that
    /// have no game.
    /// </summary>
    public Element _cardListDisplay3 = null;

    private bool _scratchedAndSniff;
    /// <summary>
    /// When set, reaching the Scratched state also plays one of two voice clips.
    /// </summary>
    public bool scratchedAndSniff
    {
        get { return _scratchedAndSniff; }
        set { _scratchedAndSniff = value; }
    }

    private Color _magicColor = ConstantsApp.magicColorYellow;
    public Color magicColor
    {
        get { return _magicColor; }
    }

    /// <summary>
    /// Only SleeveCard values are kept; any other Sleeve, or null, leaves the old sleeve unchanged.
    /// The card's root takes the sleeve root's layer, so both share one Unity layer.
    /// </summary>
    public Sleeve sleeve
    {
        get { return _sleeve; }
        set
        {
            if (value is SleeveCard)
            {
                _sleeve = (value as SleeveCard);
                root.layer = _sleeve.root.layer;
            }
        }
    }
    public CardInfo info
    {
        get { return _info; }
    }

    /// <summary>
    /// Relies on info already being set when the body starts, which _init does from the cardInfo
    /// entry. Children are added in this order: artwork, title, fact, effects, then the scratch
    /// overlay. The two piece lists are only temporaries handed to _addEffects.
    /// </summary>
    public Card(WMTweener pTweener, SleeveCard pSleeve, TypeCard pType, params object[] pParams)
        : base(pTweener, pParams)
    {
        sleeve = pSleeve;
        _typeCard = pType;
        setButtonScaleBase(0.4f, 0.4f);
        setCustomHitSize(7f, 10f);
        Element _icon = null;
        Element _logo = null;
        List<Element> _frontFramePieces = new List<Element>();
        List<Element> _backFramePieces = new List<Element>();

        // Stays empty for non-game cards, so addScratch finds neither platinum nor gold in it.
        string _scratchName = string.Empty;

        // Game cards use the scratch name as their frame asset, so the frame matches the later
        // back overlay: platinum when bought in-app (checked first), else gold when golden, else
        // plain.
        if (info.isGameInfo())
        {
            _scratchName = "wumbozi_card";
            if (info.isIAP)
            {
                _scratchName += "_platinum";
            }
            else if (info.isGolden)
            {
                _scratchName += "_gold";
            }

            _icon = addElement<Element>(new Element("asset", _scratchName, "scale", 2f));
            _logo = addElement<Element>(new Element("asset", info.icon, "y", -1.745f, "scale", 1.75f));
        }
        else
        {
            switch (_typeCard)
            {
                case TypeCard.Playlist:
                case TypeCard.PlaylistCard:
                    // The cast assumes Playlist and PlaylistCard infos are PlaylistInfo. A null
                    // gameClassNames is handled by the else branch, which adds placeholders only.
                    PlaylistInfo _playlistInfo = info as PlaylistInfo;
                    if (_playlistInfo.gameClassNames != null)
                    {
                        _customPlaylist = true;
                        // Both displays are created before any game card, so an empty name array
                        // still yields a three-placeholder preview and an empty fan.
                        _cardListDisplay = addElement<Element>(new Element("scale", 1f));
                        _cardListDisplay3 = addElement<Element>(new Element("scale", 1f));
                        // Each class name is resolved through the saved card database; the titles
                        // and icons below read these entries.
                        GameInfo[] _gameList = new GameInfo[_playlistInfo.gameClassNames.Length];
                        for (int i = 0; i < _gameList.Length; i++)
                        {
                            _gameList[i] = SaveManager.instance.saveData.cardDatabase.getGameInfo(_playlistInfo.gameClassNames[i]);
                        }
                        // Three fixed slots. Slot i is rotated 30-30i degrees (30, 0, -30) and
                        // placed at x 2.5-2.5i (2.5, 0, -2.5). The middle slot drops 0.6, and z
                        // grows 0.1 per slot to keep the slots ordered in depth.
                        for (int i = 0; i < 3; i++)
                        {
                            Element _gameIcon2 = null;
                            if (i < _playlistInfo.gameClassNames.Length)
                            {
                                _icon = _cardListDisplay3.addElement<Element>(new Element("asset", "wumbozi_card", "scale", 1.9f));
                                _gameIcon2 = new Element("asset", _gameList[i].icon, "scale", 0.86f, "y", -0.86f);
                                _icon.addElement<Element>(_gameIcon2);
                                _icon.renderable.rotationZ = 30 + (-30 * i);
                                _icon.pos.x = 2.5f - (2.5f * i);
                                if (i == 1) _icon.pos.y -= .6f;
                                _icon.pos.z = .1f * i;
                                _gameIcon2 = null;
                                TextElement _gameCard2 = _icon.addElement<TextElement>(
                                    LanguageManager.instance.getLocalizedElement(_gameList[i].title, 0f, 1.5f, -0.04f, null, 0f)
                                );
                                // The title's scaleY is halved in place, and scaleX is set to that
                                // same new value.
                                _gameCard2.renderable.scaleX = _gameCard2.renderable.scaleY *= .5f;
                                _gameCard2 = null;
                            }
                            else
                            {
                                {
                                    // Slots beyond the game count get an empty placeholder with
                                    // the same rotation and position rules.
                                    _gameIcon2 = new Element("asset", "playList_Empty", "scale", 3.4f, "y", -.15f);
                                    _gameIcon2.renderable.rotationZ = 30 + (-30 * i);
                                    _icon = _cardListDisplay3.addElement<Element>(_gameIcon2);
                                    _icon.pos.x = 2.5f - (2.5f * i);
                                    if (i == 1) _icon.pos.y -= .6f;
                                    _icon.pos.z = .1f * i;
                                    _gameIcon2 = null;
                                }
                            }
                        }
                        // The wide fan holds every game. For 4 games the middle index is 2, x runs
                        // 5, 2.5, 0, -2.5 and y rises 0.5 per step away from the middle. A single
                        // game is not tilted.
                        for (int i = 0; i < _playlistInfo.gameClassNames.Length; i++)
                        {
                            Element _gameIcon = null;
                            Element _gameCard = null;
                            int _middle0 = _playlistInfo.gameClassNames.Length / 2;
                            _gameCard = _cardListDisplay.addElement<Element>(new Element("asset", "wumbozi_card", "scale", 1.9f));
                            _gameIcon = new Element("asset", _gameList[i].icon, "scale", 0.86f, "y", -0.86f);
                            _gameCard.addElement<Element>(_gameIcon);
                            // For 3 games x is 3.75, 1.25, -1.25, because 2.5*n/2 is float
                            // arithmetic. Rotation 30-60i/(n-1) gives 30, 0, -30, and the middle
                            // index 1 stays at y 0 while the outer cards rise 0.5.
                            _gameCard.pos.x = (2.5f * _playlistInfo.gameClassNames.Length / 2) - (2.5f * i);
                            _gameCard.pos.z = .1f * i;
                            _gameCard.renderable.rotationZ = _playlistInfo.gameClassNames.Length > 1 ? 30f - (60f * i / (_playlistInfo.gameClassNames.Length - 1)) : 0f;
                            if (i <= _middle0)
                            {
                                _gameCard.pos.y += .5f * ((_middle0) - i);
                            }
                            else
                            {
                                _gameCard.pos.y += .5f * (i - _middle0);
                            }
                            _gameIcon = null;
                            TextElement _gameCard3 = _gameCard.addElement<TextElement>(
                                LanguageManager.instance.getLocalizedElement(_gameList[i].title, 0f, 1.5f, -0.04f, null, 0f)
                            );
                            _gameCard3.renderable.scaleX = _gameCard3.renderable.scaleY *= .5f;
                            _gameCard3 = null;
                            _gameCard = null;
                        }
                        // The whole fan is lowered 1.5, shrunk to 0.7 and hidden until show()
                        // makes it visible.
                        _cardListDisplay.pos.y -= 1.5f;
                        _cardListDisplay.renderable.scaleX = _cardListDisplay.renderable.scaleY = .7f;
                        _cardListDisplay.renderable.alpha = 0f;
                        _cardListDisplay.renderable.visible = false;
                    }
                    else
                    {
                        // Without game names the card still counts as a custom playlist, but it
                        // only gets three placeholders attached directly to the card, so show and
                        // hide have no displays to swap.
                        _customPlaylist = true;
                        for (int i = 0; i < 3; i++)
                        {
                            Element _gameIcon3 = null;
                        {
                            _gameIcon3 = new Element("asset", "playList_Empty", "scale", 3.4f, "y", -.15f);
                            _gameIcon3.renderable.rotationZ = 30 + (-30 * i);
                            _icon = addElement<Element>(_gameIcon3);
                            _icon.pos.x = 2.5f - (2.5f * i);
                            if (i == 1) _icon.pos.y -= .6f;
                            _icon.pos.z = .1f * i;
                            _gameIcon3 = null;
                        }
                        }
                    }

                    // The title tab starts at y 4.5; show slides it to 2.5 and hide slides it
                    // back.
                    _tab = addElement<Element>(new Element(
                        "asset", "UI_NumberTab",
                        "y", 4.5f,
                        "z", -0.1f,
                        "scale", 4f
                    ));
                    _tab.addElement<TextElement>(new TextElement(
                        "asset", "TikiIslandFont",
                        "scale", .9f,
                        "text", info.title,
                        "anchor", TextAnchor.MiddleCenter,
                        "x", -.05f,
                        "y", .03f,
                        "z", -0.01
                    ));
                    break;
                case TypeCard.Allstar:
                    _icon = addElement<Element>(new Element("asset",
                        (info as AllstarInfo).asset,
                        "scale", 2.2f,
                        "y", -.15f
                    ));
                    // Back art comes from the front asset name with Front replaced by BACK, turned
                    // 180 degrees on Y to face out of the card's back. It goes in the front-piece
                    // list, so _doLockEffects dims it along with the front art.
                    _frontFramePieces.Add(addElement<Element>(new Element("asset",
                        (info as AllstarInfo).asset.Replace("Front", "BACK"),
                        "scale", 2.2f,
                        "y", -.15f,
                        "z", 0.03f,
                        "rotY", 180
                    )));
                    // An empty back key adds no back texts. Otherwise four localized lines are
                    // built from the key, then from the key with .a, .b and .c appended; the three
                    // suffixed lines are left-anchored at x 2.35 and stacked at y -0.56, 1.17 and
                    // 3.05.
                    if ((info as AllstarInfo).back != string.Empty)
                    {
                        TextElement _backFramepiece = addElement<TextElement>(
                            LanguageManager.instance.getLocalizedElement((info as AllstarInfo).back, .12f, -2.24f, .035f)
                        );
                        _backFramepiece.renderable.rotationY = 180;
                        _backFramePieces.Add(_backFramepiece);
                        _backFramepiece = null;
                        _backFramepiece = addElement<TextElement>(
                            LanguageManager.instance.getLocalizedElement((info as AllstarInfo).back + ".a", 2.35f, -.56f, .035f)
                        );
                        _backFramepiece.renderable.rotationY = 180;
                        _backFramepiece.setAnchor(TextAnchor.MiddleLeft);
                        _backFramePieces.Add(_backFramepiece);
                        _backFramepiece = null;

                        _backFramepiece = addElement<TextElement>(
                            LanguageManager.instance.getLocalizedElement((info as AllstarInfo).back + ".b", 2.35f, 1.17f, .035f)
                        );
                        _backFramepiece.renderable.rotationY = 180;
                        _backFramepiece.setAnchor(TextAnchor.MiddleLeft);
                        _backFramePieces.Add(_backFramepiece);
                        _backFramepiece = null;

                        _backFramepiece = addElement<TextElement>(
                            LanguageManager.instance.getLocalizedElement((info as AllstarInfo).back + ".c", 2.35f, 3.05f, .035f)
                        );
                        _backFramepiece.renderable.rotationY = 180;
                        _backFramepiece.setAnchor(TextAnchor.MiddleLeft);
                        _backFramePieces.Add(_backFramepiece);
                        _backFramepiece = null;
                    }

                    Element _star = null;
                    // The highscore is read through a PlaylistInfo cast. The three stars unlock at
                    // one sixth, one half and all of starThreshold: a threshold of 6000 lights
                    // them at scores of 1000, 3000 and 6000.
                    int _score = (info as PlaylistInfo).highscore;
                    _star = addElement<Element>(new Element(
                        "asset", "AllStar_LockedStar",
                        "x", -1.85f,
                        "y", 1.2f,
                        "z", -0.01f,
                        "rotZ", 0,
                        "scale", 0.6333333f
                    ));
                    if (_score >= ConstantsApp.starThreshold * 500f / 3000f)
                    {
                        _star.addElement<Element>(new Element(
                            "asset", "AllStar_UnlockedStar",
                            "y", .01f,
                            "z", -0.01f,
                            "scale", 1f
                        ));
                    }
                    _frontFramePieces.Add(_star);
					
                    _star = addElement<Element>(new Element(
                        "asset", "AllStar_LockedStar",
                        "x", 0,
                        "y", 1.2,
                        "z", -0.02f,
                        "scale", 0.6333333f
                    ));
                    if (_score >= ConstantsApp.starThreshold * 1500f / 3000f)
                    {
                        _star.addElement<Element>(new Element(
                            "asset", "AllStar_UnlockedStar",
                            "y", .01f,
                            "z", -0.01f,
                            "scale", 1f
                        ));
                    }
                    _frontFramePieces.Add(_star);
					
                    _star = addElement<Element>(new Element(
                        "asset", "AllStar_LockedStar",
                        "x", 1.85f,
                        "y", 1.2f,
                        "z", -0.01f,
                        "rotZ", 0,
                        "scale", 0.6333333f
                    ));
                    if (_score >= ConstantsApp.starThreshold)
                    {
                        _star.addElement<Element>(new Element(
                            "asset", "AllStar_UnlockedStar",
                            "y", .01f,
                            "z", -0.01f,
                            "scale", 1f
                        ));
                    }
                    _frontFramePieces.Add(_star);
                    break;
                // Same front art, back art and back texts as Allstar, but without stars;
                // _addEffects gives this type no effects.
                case TypeCard.AwardAllstar:
                    _icon = addElement<Element>(new Element("asset",
                        (info as AllstarInfo).asset,
                        "scale", 2.2f,
                        "y", -.15f
                    ));
                    _frontFramePieces.Add(addElement<Element>(new Element("asset",
                        (info as AllstarInfo).asset.Replace("Front", "BACK"),
                        "scale", 2.2f,
                        "y", -.15f,
                        "z", 0.03f,
                        "rotY", 180
                    )));
                    if ((info as AllstarInfo).back != string.Empty)
                    {
                        TextElement _backFramepiece = addElement<TextElement>(
                            LanguageManager.instance.getLocalizedElement((info as AllstarInfo).back, .12f, -2.24f, .035f)
                        );
                        _backFramepiece.renderable.rotationY = 180;
                        _backFramePieces.Add(_backFramepiece);
                        _backFramepiece = null;
                        _backFramepiece = addElement<TextElement>(
                            LanguageManager.instance.getLocalizedElement((info as AllstarInfo).back + ".a", 2.35f, -.56f, .035f)
                        );
                        _backFramepiece.renderable.rotationY = 180;
                        _backFramepiece.setAnchor(TextAnchor.MiddleLeft);
                        _backFramePieces.Add(_backFramepiece);
                        _backFramepiece = null;

                        _backFramepiece = addElement<TextElement>(
                            LanguageManager.instance.getLocalizedElement((info as AllstarInfo).back + ".b", 2.35f, 1.17f, .035f)
                        );
                        _backFramepiece.renderable.rotationY = 180;
                        _backFramepiece.setAnchor(TextAnchor.MiddleLeft);
                        _backFramePieces.Add(_backFramepiece);
                        _backFramepiece = null;

                        _backFramepiece = addElement<TextElement>(
                            LanguageManager.instance.getLocalizedElement((info as AllstarInfo).back + ".c", 2.35f, 3.05f, .035f)
                        );
                        _backFramepiece.renderable.rotationY = 180;
                        _backFramepiece.setAnchor(TextAnchor.MiddleLeft);
                        _backFramePieces.Add(_backFramepiece);
                        _backFramepiece = null;
                    }
                    break;
                // Other types show info.icon, or a fixed fallback asset when the icon is null or
                // empty.
                default:
                    _icon = addElement<Element>(new Element("asset",
                        !string.IsNullOrEmpty(info.icon) ? info.icon : "AllStar_WumboziBACK",
                        "scale", 2f,
                        "y", -.15f
                    ));
                    break;
            }
        }

        Debug.Log("card loading... " + info.title + " > " + info.icon);

        TextElement _text = null;
        // A missing translation, or a lookup that throws, leaves _text null and the card without a
        // title. Allstar and Playlist titles sit higher, at y 3.65 instead of 3.1.
        try
        {
            String a = LanguageManager.instance.get(info.title);

            if (!String.IsNullOrEmpty(a))
            {
                switch (_typeCard)
                {
                    case TypeCard.Allstar:
                    case TypeCard.Playlist:
                        _text = addElement<TextElement>(
                            LanguageManager.instance.getLocalizedElement(info.title, 0f, 3.65f, -0.02f, null, -0.15f)
                        );
                        break;
                    default:
                        _text = addElement<TextElement>(
                             LanguageManager.instance.getLocalizedElement(info.title, 0f, 3.1f, -0.02f, null, -0.15f)
                        );
                        break;
                }
            }
        }
        catch (Exception)
        {

        }

        // When the fact key has no translation, the key itself is shown as raw text, word-wrapped
        // and turned to face the back. Either way the fact starts at alpha 0 and only appears
        // through scratching.
        if (info.fact != string.Empty)
        {
            if (String.IsNullOrEmpty(LanguageManager.instance.get(info.fact)))
            {
                _fact = addElement<TextElement>(new TextElement(
                    "asset", "TikiIslandFont",
                    "scale", .9f,
                    "text", info.fact,
                    "anchor", TextAnchor.MiddleCenter,
                    "z", 0.025f,
                    "wordWrap", 400,
                    "rotY", 180,
                    "lineSpacing", -.14f
                ));
            }
            else
            {
                TextElement l = LanguageManager.instance.getLocalizedElement(info.fact, 0, 0, 0.025f, null, -0.14f);
                _fact = addElement<TextElement>(l);
                _fact.setAnchor(TextAnchor.MiddleCenter);
                _fact.renderable.rotationY = 180;
                l = null;
            }
            _fact.renderable.alpha = 0;
        }

        // The icon joins the front pieces and the title joins the back pieces. _addEffects then
        // receives the logo as its icon, the back pieces as texts and the front pieces as frame
        // pieces.
        _frontFramePieces.Add(_icon);
        _backFramePieces.Add(_text);
        _addEffects(_logo, _backFramePieces.ToArray(), _frontFramePieces.ToArray());
        // The scratch overlay is added after the effects, and the lists are dropped once their
        // arrays have been passed on.
        addScratch(_scratchName);
        _frontFramePieces.Clear();
        _backFramePieces.Clear();
        _frontFramePieces = null;
        _backFramePieces = null;
        if (info.isNew) _magicColor = ConstantsApp.magicColorBlue;
        else _magicColor = ConstantsApp.magicColorYellow;
    }

    /// <summary>
    /// Swaps to the wide fan and slides the tab down over 0.2 s; each step is skipped when its
    /// elements were never built.
    /// </summary>
    public void show()
    {
        if (_cardListDisplay != null && _cardListDisplay3 != null)
        {
            _cardListDisplay.renderable.visible = true;
            _cardListDisplay3.renderable.visible = false;
        }

        if (_tab != null)
        {
            _tween.tween(
                _tab.pos,
                .2f,
                WMTweener.tweenDict("y", 2.5f),
                true,
                "quad"
            );
        }
    }

    /// <summary>
    /// Reverses show: the three-slot preview returns and the tab slides back up to y 4.5.
    /// </summary>
    public void hide()
    {
        if (_cardListDisplay != null && _cardListDisplay3 != null)
        {
            _cardListDisplay.renderable.visible = false;
            _cardListDisplay3.renderable.visible = true;
        }

        if (_tab != null)
        {
            _tween.tween(
                _tab.pos,
                .2f,
                WMTweener.tweenDict("y", 4.5f),
                true,
                "quad"
            );
        }
    }

    /// <summary>
    /// Creates the Effects container first because _addmagic attaches to it, then adds the per-type
    /// layers. Collection and Allstar get glow, shadow and lock dimming, and Collection also gets
    /// the new-card tweaks; PlaylistCard, Award and Splash get glow only, and Interstitial gets
    /// only a shadow. The shadow must exist before the lock and new-card steps adjust it, and the
    /// closing toggleEffects settles glow against shadow.
    /// </summary>
    private void _addEffects(Element pIcon, Element[] pText, Element[] pFramePieces)
    {
        _effects = addElement<Element>(new Element("id", "Effects", "z", .1f));
        switch (_typeCard)
        {
            case TypeCard.Collection:
                _addmagic();
                _addShadow();
                _doLockEffects(pFramePieces, pIcon, pText);
                _doNewEffects();
                break;
            case TypeCard.PlaylistCard:
                _addmagic();
                break;
            case TypeCard.Allstar:
                _addmagic();
                _addShadow();
                _doLockEffects(pFramePieces, pIcon, pText);
                break;
            case TypeCard.Award:
                _addmagic();
                break;
            case TypeCard.Splash:
                _addmagic();
                break;
            case TypeCard.Interstitial:
                _addShadow();
                break;
        }
        toggleEffects(true, false);
    }

    /// <summary>
    /// Acts only on locked cards with debug off. Frame pieces drop to alpha 0.01 with a white tint,
    /// the icon argument to 0.1, texts are hidden, and the shadow is centred under the card instead
    /// of offset to 0.25, 0.2.
    /// </summary>
    private void _doLockEffects(Element[] pFramePieces, Element pIcon, Element[] pTexts)
    {
        if (!ConstantsDebug.debugEnabled && info.unlocked == 0)
        {
            if (pFramePieces != null)
            {
                for (int i = 0; i < pFramePieces.Length; i++)
                {
                    pFramePieces[i].renderable.alpha = .01f;
                    pFramePieces[i].color = Color.white;
                }
            }

            if (pIcon != null)
            {
                pIcon.alpha = .1f;
            }
            if (pTexts != null)
            {
                for (int i = 0; i < pTexts.Length; i++)
                {
                    pTexts[i].renderable.visible = false;
                }
            }
            if (_shadow != null)
            {
                _shadow.pos.x = _shadow.pos.y = 0f;
            }
        }
    }

    /// <summary>
    /// New, unlocked game cards hide their shadow and run both border glows at speed 1.3.
    /// </summary>
    private void _doNewEffects()
    {
        if (info.unlocked > 0 && (info as GameInfo).isNew)
        {
            if (_shadow != null)
            {
                _shadow.renderable.alpha = 0f;
            }
            if (_subGlow != null && _glow != null)
            {
                _subGlow.speed = _glow.speed = 1.3f;
            }
        }
    }

    /// <summary>
    /// Created only once; it sits behind the card at z 1, offset 0.25 right and 0.2 up, at half
    /// alpha.
    /// </summary>
    private void _addShadow()
    {
        if (_shadow == null)
        {
            _shadow = addElement<Element>(new Element(
                "asset", "CardShadow",
                "z", 1f,
                "x", .25f,
                "y", .2f,
                "scale", 2f
            ));
            _shadow.renderable.alpha = .5f;
        }
    }

    /// <summary>
    /// The four animated layers are built only when none of them exists yet. The sub-glow is a
    /// child of the glow, the orb starts at 1.5, -3, and the others are centred. Completion
    /// delegates chain the orb and swirl loops, and every call tints swirl, orb and glow with the
    /// current magic colour.
    /// </summary>
    private void _addmagic()
    {
        if (_glow == null &&
            _subGlow == null &&
            _orb == null &&
            _swirl == null)
        {
            _glow = _effects.addElement<AnimatedElement>(new AnimatedElement(
                "asset", "ItemEffects",
                "scale", 1.19f
            ));

            _subGlow = _glow.addElement<AnimatedElement>(new AnimatedElement(
                "asset", "ItemEffects",
                "scaleX", .92f,
                "scaleY", .94f,
                "z", -.01f
            ));

            _orb = _effects.addElement<AnimatedElement>(new AnimatedElement(
                "asset", "ItemEffects",
                "scale", 1.25f,
                "x", 1.5f,
                "y", -3f
            ));

            _swirl = _effects.addElement<AnimatedElement>(new AnimatedElement(
                "asset", "ItemEffects",
                "scale", 1f
            ));
        }
        _orb.addCompleteDelegate(_onAnimationOrb);
        _swirl.addCompleteDelegate(_startSwirlTimer);
        _swirl.color = _orb.color = _glow.color = _magicColor;
    }

    /// <summary>
    /// Unless ignoreNew is set, glow is forced off for a card that is not both new and unlocked,
    /// except while the sleeve is zoomed; PlaylistCard never glows. The shadow gets the opposite of
    /// the final choice. Example: a new, unlocked card outside zoom shows glow and no shadow, while
    /// an old one shows shadow and no glow.
    /// </summary>
    public void toggleEffects(bool show = true, bool ignoreNew = false)
    {
        if (!ignoreNew)
        {
            bool zoomed = false;
            if (sleeve != null && sleeve.zoomed == true)
            {
                zoomed = true;
            }
            if (!info.isNew || info.unlocked <= 0)
            {
                if (!zoomed)
                {
                    show = false;
                }
            }
        }

        switch (_typeCard)
        {
            case TypeCard.PlaylistCard:
                show = false;
                break;
        }

        if (show)
        {
            _showGlow();
        }
        else
        {
            _hideGlow();
        }
        toggleShadow(!show);
    }

    /// <summary>
    /// Restarts the glow and orb animations with random values, with glow and sub-glow sharing one
    /// value while the orb draws its own, and starts a swirl. It then pops the three layers from
    /// scale 0 up to the scales set in _addmagic over 0.1 s. Without _effects, glow, sub-glow and
    /// orb it does nothing.
    /// </summary>
    private void _showGlow()
    {
        if(_customPlaylist)
        {
            return;
        }

        if (_effects != null && 
            _glow != null && 
            _subGlow != null && 
            _orb != null)
        {
            _effects.setActive(true);
            float _rand = WMUtils.getRandom(0f, 1f);

            _glow.animate("Yellow Card Border Glow", 0, _rand);
            _subGlow.animate("Yellow Card Border Glow", 0, _rand);
            _orb.animate("Yellow Orb Glow", 0, WMUtils.getRandom(0f, 1f));
            _doSwirl();
            _glow.renderable.scaleX = 0f;
            _glow.renderable.scaleY = 0f;
            _subGlow.renderable.scaleX = 0f;
            _subGlow.renderable.scaleY = 0f;
            _orb.renderable.scaleX = 0f;
            _orb.renderable.scaleY = 0f;
            _tween.tween(
                _glow.renderable,
                .1f,
                WMTweener.tweenDict("scaleX", 1.19f, 
                    "scaleY", 1.19f),
                true
            );
            _tween.tween(
                _subGlow.renderable,
                .1f,
                WMTweener.tweenDict("scaleX", .92f,
                    "scaleY", .94f),
                true
            );
            _tween.tween(
                _orb.renderable,
                .1f,
                WMTweener.tweenDict("scaleX", 1.25f,
                    "scaleY", 1.25f),
                true
            );
        }
    }

    /// <summary>
    /// All three shrink over the same 0.1 s, so the orb tween's completion is used to deactivate
    /// the whole Effects container once they are gone.
    /// </summary>
    private void _hideGlow()
    {
        if (_glow != null && _subGlow != null && _orb != null)
        {
            _tween.tween(
                _glow.renderable,
                .1f,
                WMTweener.tweenDict("scaleX", 0f, 
                    "scaleY", 0f),
                true
            );
            _tween.tween(
                _subGlow.renderable,
                .1f,
                WMTweener.tweenDict("scaleX", 0f, 
                    "scaleY", 0f),
                true
            );

            _tween.tween(
                _orb.renderable,
                .1f,
                WMTweener.tweenDict("scaleX", 0f, 
                    "scaleY", 0f),
                true
            ).onComplete(_doToggleEffectsOffComplete);
        }
    }

    private void _doToggleEffectsOffComplete(params object[] pParams)
    {
        (_effects as Element).setActive(false);
    }
    /// <summary>
    /// Runs when an orb animation finishes: the orb pauses for a random 2 to 4 seconds (NextDouble
    /// in [0,1) times 2, plus 2).
    /// </summary>
    private void _onAnimationOrb()
    {
        _orb.animator.speed = 0f;
        _tween.timer((float)World.random.NextDouble() * 2f + 2f).onComplete(_onOrbComplete);
    }
    /// <summary>
    /// Mirrors the orb through the card centre, for example from 1.5, -3 to -1.5, 3, then resumes
    /// it, so successive glints alternate between opposite corners.
    /// </summary>
    protected void _onOrbComplete(params object[] pParams)
    {
        _orb.pos.x *= -1f;
        _orb.pos.y *= -1f;
        _orb.animator.speed = 1f;
    }
    /// <summary>
    /// Swirl loop: after each finished swirl it waits 1 to 2 seconds before _doSwirl plays the
    /// next.
    /// </summary>
    protected void _startSwirlTimer()
    {
        _tween.timer(WMUtils.getRandom(1f, 2f)).onComplete(_doSwirl);
    }
    /// <summary>
    /// Places the swirl at one of three corner positions, rotated 0, 90 or 180 degrees as
    /// WMUtils.getRandom picks, and plays it from the start. It takes params so it can also serve
    /// as a tween completion handler.
    /// </summary>
    protected void _doSwirl(params object[] pParams)
    {
        if (_swirl != null)
        {
            int _rand = WMUtils.getRandom(0, 2);
            switch (_rand)
            {
                case 0:
                    _swirl.pos.to(3.58f, 3.46f, 0);
                    _swirl.renderable.rotationZ = 0f;
                    break;
                case 1:
                    _swirl.pos.to(-2.23f, 5.22f, 0f);
                    _swirl.renderable.rotationZ = 90f;
                    break;
                case 2:
                    _swirl.pos.to(-3.7f, -3.95f, 0);
                    _swirl.renderable.rotationZ = 180f;
                    break;
            }
            _swirl.animate("Yellow Swirl", 0, 0f);
        }
    }
    /// <summary>
    /// Fills info from the cardInfo entry. Without that key an empty PlaylistInfo is used, and a
    /// value that is not a CardInfo leaves info null through the as-cast.
    /// </summary>
    protected override void _init(WMDictionary<string, object> pDict)
    {
        base._init(pDict);
        if (pDict.ContainsKey("cardInfo"))
        {
            _info = pDict["cardInfo"] as CardInfo;
        }
        else
        {
            _info = new PlaylistInfo(null);
        }
    }
    /// <summary>
    /// Stops the two clips that scratch-and-sniff may play, drops every reference the card holds,
    /// then lets the base dispose the rest.
    /// </summary>
    public override void dispose()
    {
        RalnoTec.instance.sound.stopClip("WB_044_EN");
        RalnoTec.instance.sound.stopClip("WB_045_EN");
        _tab = null;
        _sleeve = null;
        _info = null;
        _scratchable = null;
        _fact = null;
        _shadow = null;
        _effects = null;
        _glow = null;
        _subGlow = null;
        _orb = null;
        _swirl = null;
        _cardListDisplay = null;
        _cardListDisplay3 = null;
        base.dispose();
    }
    /// <summary>
    /// A face-up card turning away switches effects off; a face-down card turning back asks for
    /// them on, still subject to the rules in toggleEffects.
    /// </summary>
    public void startedFlip()
    {
        toggleEffects(!isFaceUp());
    }
    /// <summary>
    /// Toggles the flip state, then forces face up again when the sleeve is not zoomed. Outside
    /// zoom the card ends face up, although the FaceDown side effects have already run once.
    /// </summary>
    public void completedFlip()
    {
        if (isFaceUp())
        {
            _setStateFlip(StateFlip.FaceDown);
        }
        else
        {
            _setStateFlip(StateFlip.FaceUp);
        }
        if (!isZoomed() && !isFaceUp())
        {
            _setStateFlip(StateFlip.FaceUp);
        }
    }
    /// <summary>
    /// Rotates the sleeve, not the card, by twice the given angle converted from radians to degrees
    /// (57.29578 is 180/pi): a pTheta of pi/4 gives about 90 degrees.
    /// </summary>
    public void interpretTheta(float pTheta)
    {
        if (_sleeve != null)
        {
            _sleeve.renderable.rotationY = pTheta * 2f * 57.29578f;
        }
    }
    /// <summary>
    /// Collection cards get the back overlay once, only when unlocked or in debug mode, with the
    /// variant chosen from the scratch name so platinum wins over gold. Award cards get the plain
    /// back art without keeping it as _scratchable, so they cannot be scratched. Every other type
    /// is marked Revealed at once.
    /// </summary>
    public void addScratch(string cardName)
    {
        switch (_typeCard)
        {
            case TypeCard.Collection:
                if (_scratchable == null)
                {
                    if (info.unlocked > 0 || ConstantsDebug.debugEnabled)
                    {
                        if (cardName.Contains("platinum"))
                        {
                            _scratchable = addElement<Element>(new Element(
                                "asset", "wumbozi_card_back_wumbo_platinum",
                                "x", -.025f,
                                "y", .2f,
                                "z", .03f,
                                "rotY", 180,
                                "scale", 2f
                            ));
                        }
                        else if (cardName.Contains("gold"))
                        {
                            _scratchable = addElement<Element>(new Element(
                                "asset", "wumbozi_card_back_wumbo_gold",
                                "x", -.025f,
                                "y", .2f,
                                "z", .03f,
                                "rotY", 180,
                                "scale", 2f
                            ));
                        }
                        else
                        {
                            _scratchable = addElement<Element>(new Element(
                                "asset", "wumbozi_card_back_wumbo",
                                "x", -.025f,
                                "y", .2f,
                                "z", .03f,
                                "rotY", 180,
                                "scale", 2f
                            ));
                        }
                    }
                }
                break;
            case TypeCard.Award:
                addElement<Element>(new Element(
                    "asset", "wumbozi_card_back_wumbo",
                    "x", -.025f,
                    "y", .2f,
                    "z", .03f,
                    "rotY", 180,
                    "scale", 2f
                ));
                break;
            default:
                _setStateScratch(StateScratch.Revealed);
                break;
        }
    }
    /// <summary>
    /// While scratching, the overlay loses 10 alpha per second and the fact gains what the overlay
    /// loses; at 60 fps one frame drops the overlay by about 0.17. _checkScratch then marks a
    /// face-down card Scratched in that same frame, and revealFact's tween finishes the fade.
    /// </summary>
    public override void update(float dt)
    {
        if (isScratching() && _scratchable != null)
        {
            _scratchable.renderable.alpha -= dt * 10f;
            if (_fact != null)
            {
                _fact.renderable.alpha = 1f - _scratchable.renderable.alpha;
            }
            _checkScratch();
        }
        base.update(dt);
    }
    /// <summary>
    /// Clicks reach the base handling only when canZoom allows them.
    /// </summary>
    protected override void _click()
    {
        if (canZoom())
        {
            base._click();
        }
    }
    /// <summary>
    /// Overridden with no body, so this card plays nothing in this hook.
    /// </summary>
    protected override void _playSoundClick()
    {
    }
    /// <summary>
    /// Face-up cards and revealed facts leave input unconsumed. A pressed pointer inside the card
    /// is consumed: a move starts scratching and the scratch clip, while any such event during
    /// Scratching resets the state to None. Any other event sets an unscratched card back to None
    /// and a scratched one to Revealed.
    /// </summary>
    public bool handleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        if (pPointer != null)
        {
            // The pointer is mapped from screen to world through the world camera, and this runs
            // before any early return, so containment is always refreshed.
            _containTest(ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos), pInput);
        }
        if (isFactRevealed() || isFaceUp())
        {
            return false;
        }
        if (pPointer != null && pPointer.down && containsInput)
        {
            if (!isScratching() && !isScratched() && pPointer.phase.Equals(INPUT_PHASE.MOVE))
            {
                _setStateScratch(StateScratch.Scratching);

                RalnoTec.instance.sound.playClip("spongebob_wumboware_7_scratch", 1f, true, false, false);
            }
            else if (isScratching())
            {
                _setStateScratch(StateScratch.None);
            }
            return true;
        }
        if (!isScratched())
        {
            _setStateScratch(StateScratch.None);
        }
        else
        {
            _setStateScratch(StateScratch.Revealed);
        }
        return false;
    }
    /// <summary>
    /// Any frame spent scratching a face-down card completes the scratch; a face-up card stays in
    /// Scratching.
    /// </summary>
    private void _checkScratch()
    {
        if (isScratching() && !isFaceUp())
        {
            _setStateScratch(StateScratch.Scratched);
        }
    }
    /// <summary>
    /// Fades the overlay out and the fact in over 0.2 s. It is ignored until the state is Scratched
    /// or Revealed, and when no overlay exists. It runs both when the card reaches Scratched and
    /// when it turns face down.
    /// </summary>
    public void revealFact()
    {
        if (isScratched() && _scratchable != null)
        {
            _tween.tween(
                _scratchable.renderable,
                .2f,
                WMTweener.tweenDict("alpha", 0f),
                true
            );
            if (_fact != null)
            {
                _tween.tween(
                    _fact.renderable,
                    .2f,
                    WMTweener.tweenDict("alpha", 1f),
                    true
                );
            }
        }
    }
    /// <summary>
    /// A zoomed sleeve never shows the shadow, whatever is asked.
    /// </summary>
    public void toggleShadow(bool show = false)
    {
        if (sleeve != null && sleeve.zoomed == true)
        {
            show = false;
        }
        if (show)
        {
            _showShadow();
        }
        else
        {
            _hideShadow();
        }
    }
    /// <summary>
    /// Activated before the fade, so the shadow is visible while its alpha rises back to 0.5.
    /// </summary>
    private void _showShadow()
    {
        if (_shadow != null)
        {
            _shadow.setActive(true);
            _tween.tween(
                _shadow.renderable,
                .1f,
                WMTweener.tweenDict("alpha", .5f),
                true
            );
        }
    }
    /// <summary>
    /// The shadow is deactivated only after its 0.1 s fade to 0 completes.
    /// </summary>
    private void _hideShadow()
    {
        if (_shadow != null)
        {
            _tween.tween(
                _shadow.renderable,
                .1f,
                WMTweener.tweenDict("alpha", 0),
                true
            ).onComplete(_doHideShadowComplete);
        }
    }
    private void _doHideShadowComplete(params object[] pParams)
    {
        if (_shadow != null)
        {
            _shadow.setActive(false);
        }
    }
    private void _setStateCard(StateCard pState)
    {
        _stateCard = pState;
        switch (_stateCard)
        {
            case StateCard.Idle:
                break;
            case StateCard.Selected:
                break;
        }
    }
    public bool isSelected()
    {
        return _stateCard.Equals(StateCard.Selected);
    }
    /// <summary>
    /// Dereferences _shadow and _glow without checks, so a flip needs both, and _addEffects creates
    /// both only for Collection and Allstar cards. Face down hides the shadow, moves the glow to z
    /// 0 and runs revealFact again.
    /// </summary>
    private void _setStateFlip(StateFlip pState)
    {
        _stateFlip = pState;
        switch (_stateFlip)
        {
            case StateFlip.FaceUp:
                _shadow.renderable.visible = true;
                _glow.pos.z = 0.1f;
                break;
            case StateFlip.FaceDown:
                _shadow.renderable.visible = false;
                _glow.pos.z = 0f;
                revealFact();
                break;
        }
    }
    public bool isFaceUp()
    {
        return _stateFlip.Equals(StateFlip.FaceUp);
    }
    /// <summary>
    /// Scratched triggers revealFact. With scratch-and-sniff on, it also stops WB_043_EN and plays
    /// WB_044_EN or WB_045_EN depending on the sign of a random value between -2 and 2. Other
    /// states only store the value.
    /// </summary>
    private void _setStateScratch(StateScratch pState)
    {
        _stateScratch = pState;
        switch (_stateScratch)
        {
            case StateScratch.Scratched:
                revealFact();
                if (_scratchedAndSniff)
                {
                    RalnoTec.instance.sound.stopClip("WB_043_EN");
                    RalnoTec.instance.sound.playClip(WMUtils.getRandom(-2f, 2f) >= 0f ? ("WB_044_EN") : ("WB_045_EN"), 1f, true, false, false);
                }
                break;
            case StateScratch.Scratching:
                break;
        }
    }
    public bool isScratching()
    {
        return _stateScratch.Equals(StateScratch.Scratching);
    }
    /// <summary>
    /// Revealed also counts as scratched, so canFlip and revealFact treat both states alike.
    /// </summary>
    public bool isScratched()
    {
        return _stateScratch.Equals(StateScratch.Scratched) || 
            _stateScratch.Equals(StateScratch.Revealed);
    }
    public bool isFactRevealed()
    {
        return _stateScratch.Equals(StateScratch.Revealed);
    }
    /// <summary>
    /// A card outside zoom can always be clicked; a zoomed one only after its fact is revealed.
    /// </summary>
    public bool canZoom()
    {
        if (isFactRevealed() || !isZoomed())
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Only the None scratch state allows a flip, so the types that addScratch marks Revealed can
    /// never flip.
    /// </summary>
    public bool canFlip()
    {
        if (!isScratching() && !isScratched())
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Reads _sleeve directly, so a SleeveCard must have been assigned.
    /// </summary>
    public bool isZoomed()
    {
        return _sleeve.zoomed;
    }
    /// <summary>
    /// Each type predicate compares the TypeCard fixed by the constructor.
    /// </summary>
    public bool isTypeCollection()
    {
        return _typeCard.Equals(TypeCard.Collection);
    }
    public bool isTypePlaylistCard()
    {
        return _typeCard.Equals(TypeCard.PlaylistCard);
    }
    public bool isTypePlaylist()
    {
        return _typeCard.Equals(TypeCard.Playlist);
    }
    public bool isTypeAllstar()
    {
        return _typeCard.Equals(TypeCard.Allstar);
    }
    public bool isTypeAward()
    {
        return _typeCard.Equals(TypeCard.Award);
    }
    public bool isTypeInterstitial()
    {
        return _typeCard.Equals(TypeCard.Interstitial);
    }
    public bool isTypeSplash()
    {
        return _typeCard.Equals(TypeCard.Splash);
    }
}
