/*
 * Loads four XML data files (games, allstars, playlists, cardpacks) into lists of attribute-mapped
 * key objects, then merges each list into a saved dictionary of info objects. Each import reads
 * the text through RalnoTec's asset loader, takes the document's first child as the root, and
 * converts every direct "key" child with WMUtils.convertNode. Games and cardpacks also append the
 * "key" children of optional "expansion1" and "expansion2" sections when the matching
 * ConstantsDebug option is on. The compareData methods then rebuild the saved dictionary in list
 * order. They reuse stored entries whose key still appears and create fresh info objects for new
 * keys, so entries absent from the XML are dropped.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Linq;
using UnityEngine;

public class CardDatabaseXMLImporter
{
	/// <summary>
	/// Holds one game "key" element; each field reads the XML attribute named in its XmlAttribute,
	/// and compareDataGames turns it into a GameInfo keyed by classname.
	/// </summary>
	[XmlRoot("key")]
	public class XMLGameKey{

		[XmlAttribute("id")]
		public int id;

		[XmlAttribute("classname")]
		public string classname;

		[XmlAttribute("mechanic")]
		public string mechanic;

		[XmlAttribute("soundset")]
		public string soundset;

		[XmlAttribute("packname")]
		public string packname;

		[XmlAttribute("special")]
		public bool special;

	}

	/// <summary>
	/// Allstar entry whose title, asset and back come from attributes, while importAllstarXML fills
	/// gameclasses from the element's "value" children.
	/// </summary>
	[XmlRoot("key")]
	public class XMLAllstarKey{

		[XmlAttribute("title")]
		public string title;

		[XmlAttribute("asset")]
		public string asset;

		[XmlAttribute("back")]
		public string back;

		/// <summary>
		/// Carries no serializer attribute and is reassigned after conversion, so it ends up
		/// holding the "gameclass" attributes of the "value" children.
		/// </summary>
		public List<string> gameclasses;

	}

	/// <summary>
	/// Playlist entry carrying only its string id, which compareDataPlaylists uses both as
	/// dictionary key and as name.
	/// </summary>
	[XmlRoot("key")]
	public class XMLPlaylistKey{

		[XmlAttribute("id")]
		public string id;
	}

	/// <summary>
	/// Cardpack entry whose integer id becomes its dictionary key as a decimal string, e.g. 3
	/// becomes "3".
	/// </summary>
	[XmlRoot("key")]
	public class XMLCardpackKey{

		[XmlAttribute("id")]
		public int id;

		[XmlAttribute("asset")]
		public string asset;

		[XmlAttribute("title")]
		public string title;

		public List<string> gameclasses;

	}

	// Games
	// ----------------------------------------------------------------------
	public static List<XMLGameKey> importGameXML(){
		String xml = RalnoTec.instance.assets.loadResourceText("Data/games");
		// Only direct "key" children of this first child node are read, plus the expansion
		// sections below.
		XmlNode masterNode = WMUtils.createXml(xml).FirstChild;
		List<XMLGameKey> loadList = new List<XMLGameKey>();

		XMLGameKey result = null;
		foreach (XmlNode node in masterNode.SelectNodes("key"))
		{
			result = WMUtils.convertNode<XMLGameKey>(node);
			// Contains uses the default equality of these key classes, since none of them override
			// Equals; a key judged a duplicate is always logged and then skipped.
			if(!loadList.Contains(result)){
				if(ConstantsDebug.debugEnabled)
					Debug.Log("game info loaded: "+String.Format("{0:D3}", result.id )+" ["+result.classname+"]");
				loadList.Add(result);
			}else{
				Debug.Log("duplicate game info: "+String.Format("{0:D3}", result.id )+" ["+result.classname+"]");
			}
		}

		// Expansion games are appended after the base list in file order; as ConstantsDebug is
		// shown, this option returns false, so the block is skipped.
		if(ConstantsDebug.CheckIfOptionExpansion1()){
			XmlNode masterNodeExpansion1 = masterNode.SelectSingleNode("expansion1");
			// A missing "expansion1" element is tolerated and adds nothing.
			if(masterNodeExpansion1 != null){
				foreach (XmlNode node in masterNodeExpansion1.SelectNodes("key"))
				{


					result = WMUtils.convertNode<XMLGameKey>(node);
					if(!loadList.Contains(result)){
						if(ConstantsDebug.debugEnabled)
							Debug.Log("game info loaded: "+String.Format("{0:D3}", result.id )+" ["+result.classname+"]");
						loadList.Add(result);
					}else{
						Debug.Log("duplicate game info: "+String.Format("{0:D3}", result.id )+" ["+result.classname+"]");
					}
				}
			}
		}

		// Same as the expansion1 block, but it reads the "expansion2" child; because it runs
		// later, its entries follow those of expansion1.
		if(ConstantsDebug.CheckIfOptionExpansion2()){
			XmlNode masterNodeExpansion2 = masterNode.SelectSingleNode("expansion2");
			if(masterNodeExpansion2 != null){
				foreach (XmlNode node in masterNodeExpansion2.SelectNodes("key"))
				{


					result = WMUtils.convertNode<XMLGameKey>(node);
					if(!loadList.Contains(result)){
						if(ConstantsDebug.debugEnabled)
							Debug.Log("game info loaded: "+String.Format("{0:D3}", result.id )+" ["+result.classname+"]");
						loadList.Add(result);
					}else{
						Debug.Log("duplicate game info: "+String.Format("{0:D3}", result.id )+" ["+result.classname+"]");
					}
				}
			}
		}

		return loadList;
	}

	public static List<XMLAllstarKey> importAllstarXML(){
		// read file
		String xml = RalnoTec.instance.assets.loadResourceText("Data/allstars");
		XmlNode masterNode = WMUtils.createXml(xml).FirstChild;

		List<XMLAllstarKey> loadList = new List<XMLAllstarKey>();

		XMLAllstarKey result = null;

		foreach (XmlNode node in masterNode.SelectNodes("key"))
		{
			result = WMUtils.convertNode<XMLAllstarKey>(node);

			if(!loadList.Contains(result)){

				// The list is rebuilt from each "value" child's "gameclass" attribute in document
				// order; GetNamedItem returns null when that attribute is absent, so InnerText
				// then throws NullReferenceException.
				result.gameclasses = new List<string>();
				string gameclassvalue;
				foreach (XmlNode snode in node.SelectNodes("value"))
				{
					gameclassvalue = snode.Attributes.GetNamedItem("gameclass").InnerText;
					result.gameclasses.Add(gameclassvalue);
				}

				if(ConstantsDebug.debugEnabled)
					Debug.Log("allstar info loaded: "+result.title);
				loadList.Add(result);
			}else{
				Debug.Log("duplicate allstar info: "+result.title);
			}
		}


		return loadList;
	}

	public static List<XMLPlaylistKey> importPlaylistXML(){
		// read file
		String xml = RalnoTec.instance.assets.loadResourceText("Data/playlists");
		XmlNode masterNode = WMUtils.createXml(xml).FirstChild;

		List<XMLPlaylistKey> loadList = new List<XMLPlaylistKey>();

		XMLPlaylistKey result = null;

		foreach (XmlNode node in masterNode.SelectNodes("key"))
		{

			result = WMUtils.convertNode<XMLPlaylistKey>(node);

			if(!loadList.Contains(result)){
				
				if(ConstantsDebug.debugEnabled)
					Debug.Log("playlist info loaded: "+result.id);
				loadList.Add(result);
			}else{
				Debug.Log("duplicate playlist info: "+result.id);
			}
		}


		return loadList;
	}

	public static List<XMLCardpackKey> importCardpackXML(){
		// read file
		String xml = RalnoTec.instance.assets.loadResourceText("Data/cardpacks");
		XmlNode masterNode = WMUtils.createXml(xml).FirstChild;

		List<XMLCardpackKey> loadList = new List<XMLCardpackKey>();

		XMLCardpackKey result = null;


		foreach (XmlNode node in masterNode.SelectNodes("key"))
		{
			result = WMUtils.convertNode<XMLCardpackKey>(node);

			if(!loadList.Contains(result)){

				// Same gameclass extraction as in importAllstarXML.
				result.gameclasses = new List<string>();
				string gameclassvalue;
				foreach (XmlNode snode in node.SelectNodes("value"))
				{
					gameclassvalue = snode.Attributes.GetNamedItem("gameclass").InnerText;
					result.gameclasses.Add(gameclassvalue);
				}

				if(ConstantsDebug.debugEnabled)
					Debug.Log("cardpack info loaded: "+result.title);
				loadList.Add(result);
			}else{
				Debug.Log("duplicate cardpack info: "+result.title);
			}
		}

		// Cardpack expansions follow the same gating and ordering as in importGameXML.
		if(ConstantsDebug.CheckIfOptionExpansion1()){

			XmlNode masterNodeExpansion1 = masterNode.SelectSingleNode("expansion1");

			if(masterNodeExpansion1 != null){
				foreach (XmlNode node in masterNodeExpansion1.SelectNodes("key"))
				{
					result = WMUtils.convertNode<XMLCardpackKey>(node);

					if(!loadList.Contains(result)){

						result.gameclasses = new List<string>();
						string gameclassvalue;
						foreach (XmlNode snode in node.SelectNodes("value"))
						{
							gameclassvalue = snode.Attributes.GetNamedItem("gameclass").InnerText;
							result.gameclasses.Add(gameclassvalue);
						}

						if(ConstantsDebug.debugEnabled)
							Debug.Log("cardpack info loaded: "+result.title);
						loadList.Add(result);
					}else{
						Debug.Log("duplicate cardpack info: "+result.title);
					}
				}
			}
		}

		if(ConstantsDebug.CheckIfOptionExpansion2()){

			XmlNode masterNodeExpansion2 = masterNode.SelectSingleNode("expansion2");

			if(masterNodeExpansion2 != null){
				foreach (XmlNode node in masterNodeExpansion2.SelectNodes("key"))
				{
					result = WMUtils.convertNode<XMLCardpackKey>(node);

					if(!loadList.Contains(result)){

						result.gameclasses = new List<string>();
						string gameclassvalue;
						foreach (XmlNode snode in node.SelectNodes("value"))
						{
							gameclassvalue = snode.Attributes.GetNamedItem("gameclass").InnerText;
							result.gameclasses.Add(gameclassvalue);
						}

						if(ConstantsDebug.debugEnabled)
							Debug.Log("cardpack info loaded: "+result.title);
						loadList.Add(result);
					}else{
						Debug.Log("duplicate cardpack info: "+result.title);
					}
				}
			}
		}
		return loadList;
	}

	// COMPARE


	// Games
	public static void compareDataGames(List<XMLGameKey> pXmlGameKeys, ref WMSerializableDictionary<string, GameInfo> pGames){
		// Rebuilds pGames in the order of pXmlGameKeys. A classname already in pGames keeps its
		// stored GameInfo object, so its runtime state carries over, while a new classname gets a
		// fresh GameInfo. Classnames found only in pGames are dropped.
		int count = pXmlGameKeys.Count;
		string classname;
		int id;
		string nameString;
		MECHANIC mechanic;
		string factString;
		SoundSet soundSet;
		bool isSpecial;
		bool isPack;
		string packname;

		WMSerializableDictionary<string, GameInfo> games = new WMSerializableDictionary<string, GameInfo>();
		for (int i = 0; i < count; i++)
		{
			classname = pXmlGameKeys[i].classname;

			if(pGames.ContainsKey(classname)){
				games.Add(classname, pGames[classname]);
			}else{
				id = pXmlGameKeys[i].id;
				nameString = pXmlGameKeys[i].classname;
				isSpecial = pXmlGameKeys[i].special;
				// Enum.Parse, reached through the enum type, throws ArgumentException when the
				// attribute text names no MECHANIC member; the same holds for soundset below.
				mechanic = (MECHANIC) MECHANIC.Parse(typeof(MECHANIC), pXmlGameKeys[i].mechanic);
				// The fact key uses the unpadded id, e.g. id 7 gives "game.7.fact".
				factString = "game." +id+ ".fact";
				soundSet = (SoundSet) SoundSet.Parse(typeof(SoundSet), pXmlGameKeys[i].soundset);

				packname = pXmlGameKeys[i].packname;
				// Only an exact empty string means no pack; a null packname compares unequal to
				// string.Empty and counts as a pack.
				isPack = (packname == string.Empty)? false : true;
				games.Add(classname, new GameInfo(id, nameString, mechanic, factString, soundSet, isSpecial, isPack, packname));
			}
		}
		// The old dictionary is emptied before the caller's variable is pointed at the new one, so
		// any other holder of the old object sees it empty.
		pGames.Clear();
		pGames = games;
	}


	// Allstars
	public static void compareDataAllstars(List<XMLAllstarKey> pXmlAllstarKeys, ref WMSerializableDictionary<string, AllstarInfo> pAllstars){
		// Same merge as compareDataGames, keyed by title; a new allstar also uses the title as its
		// name and copies gameclasses into an array of equal length.
		int count = pXmlAllstarKeys.Count;
		string title;
		string name;

		string asset;
		string back;
		IList<string> gameclasses;
		string[] gameclassarray;

		WMSerializableDictionary<string, AllstarInfo> Allstars = new WMSerializableDictionary<string, AllstarInfo>();
		for (int i = 0; i < count; i++)
		{
			title = pXmlAllstarKeys[i].title;

			if(pAllstars.ContainsKey(title)){
				Allstars.Add(title, pAllstars[title]);
			}else{
				name = pXmlAllstarKeys[i].title;
				asset = pXmlAllstarKeys[i].asset;
				back = pXmlAllstarKeys[i].back;

				gameclasses = pXmlAllstarKeys[i].gameclasses;
				gameclassarray = new string[gameclasses.Count];
				for (int x = 0; x < gameclassarray.Length; x++) {
					gameclassarray[x] = gameclasses[x];
				}

				Allstars.Add(title, new AllstarInfo(gameclassarray, name, asset, back));
			}
		}
		// Same clear-then-replace step as in compareDataGames.
		pAllstars.Clear();
		pAllstars = Allstars;
	}

	// Playlists
	public static void compareDataPlaylists(List<XMLPlaylistKey> pXmlPlaylistKeys, ref WMSerializableDictionary<string, PlaylistInfo> _playlists){
		// Merge keyed by id; a new playlist gets an empty game list and uses the id as its name.
		int count = pXmlPlaylistKeys.Count;
		string id;
		string name;


		WMSerializableDictionary<string, PlaylistInfo> playlists = new WMSerializableDictionary<string, PlaylistInfo>();
		for (int i = 0; i < count; i++)
		{
			id = pXmlPlaylistKeys[i].id;

			if(_playlists.ContainsKey(id)){
				playlists.Add(id, _playlists[id]);
			}else{
				name = pXmlPlaylistKeys[i].id;
				playlists.Add(id, new PlaylistInfo(new string[0], name));
			}
		}
		_playlists.Clear();
		_playlists = playlists;
	}

	// CardPacks
	public static void compareDataCardpacks(List<XMLCardpackKey> pXmlCardPackKeys, ref WMSerializableDictionary<string, CardPackInfo> pCardPacks){
		// Merge keyed by the decimal string of the integer id; a new pack looks up its IAP string
		// by the integer id and is created with an empty fact.
		int count = pXmlCardPackKeys.Count;
		string id;
		int id2;
		string iapString;
		string asset;
		string title;

		IList<string> gameclasses;
		string[] gameclassarray;

		WMSerializableDictionary<string, CardPackInfo> playlists = new WMSerializableDictionary<string, CardPackInfo>();
		for (int i = 0; i < count; i++)
		{
			id = pXmlCardPackKeys[i].id.ToString();

			if(pCardPacks.ContainsKey(id)){
				playlists.Add(id, pCardPacks[id]);
			}else{
				id2 = pXmlCardPackKeys[i].id;
				iapString = IAPItems.getCardpackIAP(id2);

				asset = pXmlCardPackKeys[i].asset;
				title = pXmlCardPackKeys[i].title;

				gameclasses = pXmlCardPackKeys[i].gameclasses;
				gameclassarray = new string[gameclasses.Count];
				for (int x = 0; x < gameclassarray.Length; x++) {
					gameclassarray[x] = gameclasses[x];
				}


				// Argument order is id, IAP string, class names, asset, title, fact; the asset
				// becomes the CardInfo icon.
				playlists.Add(id, new CardPackInfo(id2, iapString, gameclassarray, asset, title, string.Empty));
			}
		}
		pCardPacks.Clear();
		pCardPacks = playlists;
	}

}
