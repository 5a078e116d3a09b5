/*
 * Loads every localized string from the Data/translations XML and serves them in the current
 * language through a lazily created shared instance. The constructor maps each key id to its font
 * and to a per-language set of values, each holding text, scale and wrap width. changeLanguage
 * chooses the language code that get and getLocalizedElement use as the inner lookup key, and
 * initialize sets it from the system language.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

public class LanguageManager {

    private static LanguageManager _instance;

    /// <summary>
    /// Keyed by each key node's id, and for each id the values are keyed by their lang attribute.
    /// </summary>
    private IDictionary<string, Translation> _translations;
    /// <summary>
    /// Lower-case code used as the inner dictionary key; it starts as English until changeLanguage
    /// runs.
    /// </summary>
    private string _language = "en";

    public LanguageManager() {
        string file = RalnoTec.instance.assets.loadResourceText ("Data/translations");
        
        XmlNode nodes = WMUtils.createXml (file).FirstChild;
        _translations = new Dictionary<string, Translation>();
        Translation translation = null;
        IDictionary<string, TranslationValue> values = null;
        string font = null;
        TranslationValue val = null;
        string id = null;
        foreach(XmlNode t in nodes.SelectNodes("key"))
        {
            id = t.Attributes.GetNamedItem("id").InnerText;
            // A repeated id keeps its first definition and only logs the later ones.
            if(!_translations.ContainsKey(id))
            {
                values = new Dictionary<string, TranslationValue>();
                foreach(XmlNode v in t.SelectNodes("value"))
                {
                    val = WMUtils.convertNode<TranslationValue>(v);
                    // Dictionary.Add throws if one key node lists the same lang twice.
                    values.Add(val.lang,val);
                }
                
                font = t.Attributes.GetNamedItem("font").InnerText;
                translation = new Translation(font,values);
                _translations.Add(id, translation);
            }
            else
            {
                Debug.Log("Duplicated: " + t.Attributes.GetNamedItem("id").InnerText);
            }
        }
    }

    /// <summary>
    /// Builds the manager, and with it the parsed XML, on first access.
    /// </summary>
    public static LanguageManager instance {
        get {
            if(_instance == null) {
                _instance = new LanguageManager();
            }
            
            return _instance;
        }
    }

    public void initialize() {
        changeLanguage (Application.systemLanguage);
    }

    /// <summary>
    /// Only Dutch and German are honoured; any other language, including unlisted ones, falls back
    /// to "en".
    /// </summary>
    public void changeLanguage(SystemLanguage lang = SystemLanguage.English) {
        switch (lang) {
            case SystemLanguage.Dutch:
            case SystemLanguage.German:
                _language = _getLanguageCode(lang);
                break;
            default:
                _language = _getLanguageCode(SystemLanguage.English);
                break;
        }
    }
    
    public string getLanguage() {
        return _language.ToUpper ();
    }

    public string getLanguageCode(SystemLanguage lang) {
        return _getLanguageCode(lang).ToUpper();
    }

    /// <summary>
    /// Maps a platform language to a two-letter code, returning "en" for anything not listed.
    /// </summary>
    private string _getLanguageCode(SystemLanguage lang){
        switch(lang){

            case SystemLanguage.Afrikaans:
                return "af";

            case SystemLanguage.Arabic:
                return "ar";

            case SystemLanguage.Basque:
                return "eu";

            case SystemLanguage.Belarusian:
                return "be";

            case SystemLanguage.Bulgarian:
                return "bg";

            case SystemLanguage.Catalan:
                return "ca";

            case SystemLanguage.Chinese:
                return "zh";

            case SystemLanguage.Czech:
                return "cs";

            case SystemLanguage.Danish:
                return "da";

            case SystemLanguage.Dutch:
                return "nl";

            case SystemLanguage.English:
                return "en";

            case SystemLanguage.Estonian:
                return "et";

            case SystemLanguage.Faroese:
                return "fo";

            case SystemLanguage.Finnish:
                return "fi";

            case SystemLanguage.French:
                return "fr";

            case SystemLanguage.German:
                return "de";

            case SystemLanguage.Greek:
                return "el";

            case SystemLanguage.Hebrew:
                return "he";

            case SystemLanguage.Hungarian:
                return "hu";

            case SystemLanguage.Icelandic:
                return "is";

            case SystemLanguage.Indonesian:
                return "id";

            case SystemLanguage.Italian:
                return "it";

            case SystemLanguage.Japanese:
                return "ja";

            case SystemLanguage.Korean:
                return "ko";

            case SystemLanguage.Latvian:
                return "lv";

            case SystemLanguage.Lithuanian:
                return "lt";

            case SystemLanguage.Norwegian:
                return "nn";

            case SystemLanguage.Polish:
                return "pl";

            case SystemLanguage.Portuguese:
                return "pt";

            case SystemLanguage.Romanian:
                return "ro";

            case SystemLanguage.Russian:
                return "ru";

            case SystemLanguage.SerboCroatian:
                return "sr";

            case SystemLanguage.Slovak:
                return "sk";

            case SystemLanguage.Slovenian:
                return "sl";

            case SystemLanguage.Spanish:
                return "es";

            case SystemLanguage.Swedish:
                return "sv";

            case SystemLanguage.Thai:
                return "th";

            case SystemLanguage.Turkish:
                return "tr";

            case SystemLanguage.Ukrainian:
                return "uk";

            case SystemLanguage.Vietnamese:
                return "vi";
        }

        // default is english
        return "en";
    }

    /// <summary>
    /// Throws when the id or the current language is missing, and formats only when at least one
    /// argument is given.
    /// </summary>
    public string get(string id, params object[] format) {
        Translation translation = _translations [id];
        return (format != null && format.Length > 0) ? string.Format (translation.values [_language].text, format) : translation.values [_language].text;
    }

    public TextElement getLocalizedElement(string id, float x = 0f, float y = 0f, float z = 0f, object[] format = null, float lineSpacing = 0, bool wrap = true) {
        // Unknown ids fall back to "other.missingText", which must itself exist and contain the
        // current language.
        if(!_translations.ContainsKey(id)) {
            id = "other.missingText";
        }

        Translation translation = _translations [id];
        TranslationValue value = translation.values [_language];

        // Formatting runs for any non-null format array, even an empty one, unlike get.
        TextElement textElement = new TextElement ("asset", translation.font, 
                                                   "text", (format != null) ? string.Format (value.text, format) : value.text,
                                                   "scale", value.scale, "x", x, "y", y, "z", z,
                                                   "anchor", TextAnchor.MiddleCenter, "lineSpacing", lineSpacing);

        // A wrap value of 0 means no word wrap, and the wrap argument can also turn it off.
        if (wrap && value.wrap != 0) {
            textElement.setWordWrapWidth (value.wrap);
        }
        return textElement;
    }

    public bool isLanguageEnglish {
        get {
            return _language.Equals(_getLanguageCode(SystemLanguage.English));
        }
    }
    
    /// <summary>
    /// Deserialized from each value element, and scale stays a string as it is passed straight to
    /// TextElement.
    /// </summary>
    [XmlRootAttribute("value")]
    public class TranslationValue {
        [XmlAttribute("lang")]
        public string lang;
        [XmlAttribute("scale")]
        public string scale;
        [XmlAttribute("wrap")]
        public int wrap;
        [XmlAttribute("text")]
        public string text;
    }
    
    public class Translation {
        private string _font;
        private IDictionary<string,TranslationValue> _values;
        
        public Translation(string font, IDictionary<string,TranslationValue> pValues) {
            _font = font;
            _values = pValues;
        }

        public string font {
            get {
                return _font;
            }
        }

        public IDictionary<string,TranslationValue> values {
            get {
                return _values;
            }
        }

        /// <summary>
        /// Clears the same dictionary built in the constructor, so the manager's entry loses its
        /// values.
        /// </summary>
        public void dispose() {
            _values.Clear();
            _values = null;
        }
    }
}
