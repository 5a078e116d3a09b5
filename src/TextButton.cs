/// <summary>
/// A button whose label switches between two strings: "textOn" and "textOff" from the init
/// dictionary, with an empty string when a key is missing. renderOn and renderOff write one of them
/// to the text element passed in.
/// </summary>
public class TextButton : ButtonBase {
	
	private string			_textOn = string.Empty;
	private string			_textOff = string.Empty;
	private TextElement		_textElement;
	
	public TextButton(WMTweener pTween, TextElement pTextElement, params object[] pParams) : base(pTween, pParams) {
		// The given element is recolored and added as a child, so the caller must pass an element
		// that is not yet owned by another parent.
		_textElement = pTextElement;
		_textElement.textColor = ConstantsApp.buttonTextColor;
		addElement<TextElement>(_textElement);
	}

	protected override void _init (WMDictionary<string, object> pDict) {
		base._init(pDict);
		
		// Convert.ToString turns a non-string value into text, e.g. the number 5 becomes "5".
		if(pDict.ContainsKey("textOn")) _textOn = System.Convert.ToString(pDict["textOn"]);
		if(pDict.ContainsKey("textOff")) _textOff = System.Convert.ToString(pDict["textOff"]);
	}
	
	public override void dispose () {
		_textElement = null;
		_textOff = null;
		_textOn = null;
		
		base.dispose ();
	}
	
	public void renderOn() {
		_textElement.setText(_textOn);
	}
	
	public void renderOff() {
		_textElement.setText(_textOff);
	}
	
}
