/*
 * Loads background layouts from the Data/backgrounds XML and builds them on demand as element
 * trees. The constructor reads each game node by its name attribute, turns its o children into
 * BGPart records by XML deserialization, and stores them with the node's width and height.
 * GetBackground then creates one child element per part, converting each part's pixel position,
 * scale and rotation into centred world coordinates.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class BackgroundLoader {
    /// <summary>
    /// Keyed by the game node's name attribute, and filled only in the constructor.
    /// </summary>
    private IDictionary<string, Background> _backgrounds;

    public BackgroundLoader() {
        string file = RalnoTec.instance.assets.loadResourceText ("Data/backgrounds");

        XmlNode nodes = WMUtils.createXml (file).FirstChild;
        _backgrounds = new Dictionary<string, Background>();
        Background background = null;
        float width = 0f;
        float height = 0f;
        foreach (XmlNode bgs in nodes.SelectNodes ("game")) {
            // If two nodes share a name, the first one is kept and later ones are only logged.
            if(!_backgrounds.ContainsKey(bgs.Attributes.GetNamedItem("name").InnerText))
            {
               IList<BGPart> parts = new List<BGPart>();
                foreach (XmlNode objs in bgs.SelectNodes ("o")) {
                    parts.Add(ConvertNode<BGPart> (objs));
                }
                width = Convert.ToSingle (bgs.Attributes.GetNamedItem ("width").InnerText);
                height = Convert.ToSingle (bgs.Attributes.GetNamedItem ("height").InnerText);
                background = new Background (parts, width, height);
                _backgrounds.Add (bgs.Attributes.GetNamedItem ("name").InnerText, background);
            }
            else
            {
                Debug.Log("Duplicated : "+bgs.Attributes.GetNamedItem ("name").InnerText);
            }
        }
    }

    /// <summary>
    /// Serializes the node's XML into a memory stream so that XmlSerializer can read it back as T,
    /// and returns null if the result is not a T.
    /// </summary>
    private static T ConvertNode<T>(XmlNode node) where T : class
    {
        MemoryStream stm = new MemoryStream();

        var stw = new StreamWriter(stm);
        stw.Write(node.OuterXml);
        stw.Flush();

        // Rewinds the stream, since the writes leave it positioned at the end.
        stm.Position = 0;

        var ser = new XmlSerializer(typeof(T));
        T result = ser.Deserialize(stm) as T;
        return result;
    }
    
    public Element GetBackground(string game){
        Element bg = new Element ("id", "BackgroundElement","x",0,"y",0);
        // An unknown game name throws KeyNotFoundException from the dictionary indexer.
        Background background = _backgrounds [game];
        int order = 0;
        float w = 0;
        float h = 0;
        float x = 0;
        float y = 0;
        Vector2 rot = Vector2.zero;
        Element part = null;
        foreach (BGPart p in background.parts)
        {
            part = bg.addElement<Element>(new Element("asset",p.asset,"z",0,"scaleX",p.scaleX,"scaleY",p.scaleY,"rotZ",p.rotation,"colorHexString",p.color));
            // A part that fails to load is logged and skipped without using up a sorting order.
            if (part == null) {
                Debug.LogError("[BackgroundLoader] missing background part: "+p.asset);
                continue;
            }
            // Half of the part's scaled size in pixel units, with size multiplied by 100, and
            // negative when the scale is negative.
            w = p.scaleX * part.size.x * 100f * 0.5f;
            h = p.scaleY * part.size.y * 100f * 0.5f;
            // A negative scale makes w negative, so subtracting 2w always lands at p.x plus the
            // absolute value of w: scaleX 2 or -2 with size.x 1.5 both give p.x + 150.
            x = p.x + w - ((p.scaleX < 0)? (w*2f):0f);
            y = p.y + h - ((p.scaleY < 0)? (h*2f):0f);
            // Rotates the part's centre around its own x, y anchor by the part's rotation.
            rot = RotateAroundOrigin(p.x, p.y, p.rotation, x, y);
            // Shifts so the background's centre becomes 0 and divides by 100: with width 1334, a
            // centre at 667 maps to 0.
            part.pos.x = (rot.x - background.width*0.5f)/100f;
            part.pos.y = (rot.y - background.height*0.5f)/100f;
			// Sorting order follows the order of the parts in the XML.
			part.sortingOrder = order++;
        }
        return bg;
    }

    private Vector2 RotateAroundOrigin(float pPivotX, float pPivotY, float pAngle,  float pPointX, float pPointY)
    {
        // 0.017453292 is pi/180, converting degrees to radians for a standard 2D rotation.
        float r_sin = Mathf.Sin(0.017453292f * pAngle);
        float r_cos = Mathf.Cos(0.017453292f * pAngle);
        
        pPointX -= pPivotX;
        pPointY -= pPivotY;
        
        float r_x = pPointX * r_cos - pPointY * r_sin;
        float r_y = pPointX * r_sin + pPointY * r_cos;
        
        pPointX = r_x + pPivotX;
        pPointY = r_y + pPivotY;

        return new Vector2(pPointX, pPointY);
    }

    [XmlRootAttribute("o")]
    public class BGPart {
        [XmlAttribute("asset")]
        public string asset;
        [XmlAttribute("x")]
        public float x;
        [XmlAttribute("y")]
        public float y;
        [XmlAttribute("rotation")]
        public float rotation;
        [XmlAttribute("scaleX")]
        public float scaleX;
        [XmlAttribute("scaleY")]
        public float scaleY;
        [XmlAttribute("color")]
        public string color;
    }

    public class Background {
        private float _width;
        private float _height;
        private IList<BGPart> _parts;

        public Background(IList<BGPart> pParts,float pWidth, float pHeight) {
            _width = pWidth;
            _height = pHeight;
            _parts = pParts;
        }

        public float width {
            get {
                return _width;
            }
        }

        public float height {
            get {
                return _height;
            }
        }

        public IList<BGPart> parts {
            get {
                return _parts;
            }
        }

        /// <summary>
        /// Clears the list held by this Background, which is the same list passed into its
        /// constructor.
        /// </summary>
        public void dispose() {
            _parts.Clear();
            _parts = null;
        }
    }
}
