/*
 * Loads localized UI strings from an XML resource chosen by the device's system language and
 * serves them by key through a lazily created singleton. The constructor loads the system language
 * at once. SetLanguage can swap in another language folder later, and GetText looks keys up in the
 * resulting dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class Localization{

	private static Localization instance;
	private IDictionary<string,string> resources = new Dictionary<string,string>();
	private Localization(){
		Init();
	}
	
	public static string path = "languages/";
	
	public static Localization Instance{
		get{
			if(instance == null){
				instance = new Localization();
			}
			return instance;
		}
	}
	
	void Init(){
		resources.Clear();
		CreateResources(GetCid());
	}
	
	//Get CountryId
	public string GetCid(){
		// Unmapped languages fall back to en; the returned code names the folder under path.
		SystemLanguage language = Application.systemLanguage;
		string cid = "en";
		if(language == SystemLanguage.English){
			cid = "en";
		}else if(language == SystemLanguage.German){
			cid = "de";
		}else if(language == SystemLanguage.Spanish){
			cid = "es";
		}else if(language == SystemLanguage.French){
			cid = "fr";
		}else if(language == SystemLanguage.Italian){
			cid = "it";
		}else if(language == SystemLanguage.Japanese){
			cid = "ja";
		}else if(language == SystemLanguage.Korean){
			cid = "ko";
		}else if(language == SystemLanguage.Portuguese){
			cid = "pt";
		}else if(language == SystemLanguage.Russian){
			cid = "ru";
		}else if(language == SystemLanguage.Chinese){
			cid = "zh";
		}else if(language == SystemLanguage.ChineseSimplified){
			cid = "zh-rCN";
		}else if(language == SystemLanguage.Czech){
			cid = "cs";
		}else if(language == SystemLanguage.Hungarian){
			cid = "hu";
		}else if(language == SystemLanguage.Indonesian){
			cid = "in";
		}else if(language == SystemLanguage.Dutch){
			cid = "nl";
		}else if(language == SystemLanguage.Polish){
			cid = "pl";
		}else if(language == SystemLanguage.Romanian){
			cid = "ro";
		}else if(language == SystemLanguage.Swedish){
			cid = "sv";
		}else if(language == SystemLanguage.Thai){
			cid = "th";
		}else if(language == SystemLanguage.Turkish){
			cid = "tr";
		}else if(language == SystemLanguage.Vietnamese){
			cid = "vi";
		}else if(language == SystemLanguage.Danish){
			cid = "da";
		}else if(language == SystemLanguage.Finnish){
			cid = "fi";
		}else if(language == SystemLanguage.Norwegian){
			cid = "nb";
		}
		
		return cid;
	}
	
	public string GetText(string key){
		string text = string.Empty;
		// A missing key leaves text null, and both null and empty produce the key in brackets, for
		// example [daily_bonus].
		resources.TryGetValue(key, out text);
		
		if(string.IsNullOrEmpty(text)){
			return "["+key+"]";
		}
		
		return text;
	}
	
	public void SetLanguage(string cid){
		CreateResources(cid);
	}
	
	public string getXMLText(){
		TextAsset textAsset = Resources.Load<TextAsset>(path + GetCid() + "/strings");
		return textAsset.text;
	}
	
	private void CreateResources(string cid){
		TextAsset textAsset = Resources.Load<TextAsset>(path + cid + "/strings");
		// When the asset is missing the previous dictionary stays in place, so SetLanguage with an
		// unknown code keeps the current language.
		if (textAsset == null){
			Debug.Log("Couldnt find xml");
			return;
		}
		
		XmlDocument xmlDoc = new XmlDocument();
		// With no resolver, external DTDs and entities are not fetched during parsing.
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(textAsset.text);
		if (xmlDoc == null){
			Debug.Log("Couldnt load Xml");
			return;
		}
		
		// Clear old resources
		if (resources != null){
			resources.Clear();
		}
		
		// Takes the document's second top-level node as the language element, so one leading node,
		// such as an XML declaration, is expected before it.
		XmlNode languageNode = xmlDoc.ChildNodes.Item(1);
		foreach (XmlNode node in languageNode.ChildNodes){
			if (node.LocalName == "string"){
				string key = node.Attributes.GetNamedItem("name").Value;
				string value = node.InnerText;
				// Duplicate keys keep their first value and are only logged.
				if (resources.ContainsKey(key)){
					Debug.Log(key + " has multiple values!");
				}
				else{
					// Empty values are stored as a placeholder message, so GetText's bracket
					// fallback only appears for keys absent from the file.
					resources.Add(key, (!string.IsNullOrEmpty(value)) ? value : "No Text for " + key + " found");
				}
			}
		}
		
	}
}
