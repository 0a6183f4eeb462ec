using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;

public class F2UXML : F2UXMLTag
{
	public F2UXML() : base()
	{
	}
	
	public F2UXML(string data) : base()
	{
		Load(data);
	}
	
	public F2UXML(TextAsset textAsset) : base()
	{
		Load(textAsset);
	}
	
	/// <summary>
	/// Loads child nodes from a specific text asset.
	/// </summary>
	/// <param name="textAsset">Text asset.</param>
	public void Load(TextAsset textAsset)
	{
		Load(textAsset.text);
	}
	
	/// <summary>
	/// Loads child nodes from a specific string.
	/// </summary>
	/// <param name="data">Data.</param>
	public void Load(string data)
	{
		XmlDocument xmlDocument = new XmlDocument();
		// With no resolver, external DTDs and entities referenced by the data are not fetched.
		xmlDocument.XmlResolver = null;
		xmlDocument.LoadXml(data);
		LoadChildren(xmlDocument.ChildNodes);
	}
	
	/// <summary>
	/// Xml in string format.
	/// </summary>
	public string GetXMLString()
	{
		XmlDocument xmlDocument = new XmlDocument();
		SaveChildren(xmlDocument, xmlDocument);
		using (StringWriter sw = new StringWriter()) 
		{
			xmlDocument.Save(sw);
			// The text comes from a StringWriter, so any XML declaration names UTF-16, unlike the
			// UTF-8 file written by SaveToFile.
			string xmlToString = sw.GetStringBuilder().ToString();
			sw.Close();
			return xmlToString;
		}
	}
	
	/// <summary>
	/// Saves child nodes to a specific file path.
	/// </summary>
	/// <param name="filePath">File path.</param>
	public void SaveToFile(string filePath)
	{
		XmlDocument xmlDocument = new XmlDocument();
		SaveChildren(xmlDocument, xmlDocument);
		// This creates or overwrites the file at filePath, encoded as UTF-8 with indented
		// formatting.
		using (XmlTextWriter xmlTextWriter = new XmlTextWriter(filePath, Encoding.UTF8))
		{
			xmlTextWriter.Formatting = Formatting.Indented;
			xmlDocument.Save(xmlTextWriter);
			xmlTextWriter.Close();
		}
	}
	
	/// <summary>
	/// Loads child nodes from a specific file path.
	/// </summary>
	/// <param name="filePath">File path.</param>
	public void LoadFromFile(string filePath)
	{
		XmlDocument xmlDocument = new XmlDocument();
		// Resolution is disabled here as in Load(string), so loading from a file and from a string
		// behave alike.
		xmlDocument.XmlResolver = null;
		xmlDocument.Load(filePath);
		LoadChildren(xmlDocument.ChildNodes);
	}
	
	/// <summary>
	/// Saves child nodes in player prefs using a specific key.
	/// </summary>
	/// <param name="key">Key.</param>
	public void SaveToPlayerPrefs(string key)
	{
		string data = GetXMLString();
		PlayerPrefs.SetString(key, data);
	}
	
	/// <summary>
	/// Loads child nodes from player prefs using a specific key.
	/// </summary>
	/// <param name="key">Key.</param>
	public void LoadFromPlayerPrefs(string key)
	{
		// A missing key returns an empty string, which LoadXml rejects with an exception.
		string data = PlayerPrefs.GetString(key);
		Load(data);
	}
}
