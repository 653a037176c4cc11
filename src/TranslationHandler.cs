/*
 * A lazily created singleton holds the active language's key-to-text table. SetLanguage loads the
 * XML resource under "languages/", fills the table from line elements keyed by their key
 * attribute, then has ConversationManager load matching conversations. AppendLanguageFile merges
 * an extra XML file from disk. Translate and TranslateRichText look keys up and return the key
 * itself when it is missing.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

public class TranslationHandler
{
	private static TranslationHandler activeHandler;
	public static TranslationHandler getInstance()
	{
		if (activeHandler == null)
		{
			activeHandler = new TranslationHandler();
		}
		return activeHandler;
	}

	public string language = string.Empty;
	internal Dictionary <string, string> dictionary = new Dictionary<string, string>();
	
	private TranslationHandler(){}

	/// <summary>
	/// Requesting the current code returns early, so conversations are not reloaded. A duplicate
	/// key makes Add throw; the error is caught for that line, logged, and the first value is kept.
	/// </summary>
	public void SetLanguage(string _lang_val)
	{
		if (language == _lang_val)
		{
			return;
		}
		language = _lang_val;

		dictionary = new Dictionary<string, string>();

		XDocument doc = XDocument.Parse(Resources.Load<TextAsset>("languages/" + language).text);
		if (doc != null)
		{ 
			foreach (XElement line in doc.Element("lang").Descendants("line"))
			{
				try
				{
					dictionary.Add(line.Attribute("key").Value, line.Value);
				}
				catch (System.Exception ex)
				{
					Debug.LogError("Failed to add " + line.Attribute("key") + " key to dictionary:" + ex.Message);
				}
			}
		}
		ConversationManager.getInstance().LoadConversations("conversations_" + _lang_val);
	}

	/// <summary>
	/// A missing or unparsable file leaves the table unchanged. DTDs are prohibited and no resolver
	/// is used. Existing keys keep their text unless replaceExisting is set.
	/// </summary>
	public void AppendLanguageFile(string fname, bool replaceExisting = false)
	{
		if (!File.Exists(fname))
		{
			return;
		}
		XDocument doc = null;
		try
		{
			XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
			using (XmlReader xmlReader = XmlReader.Create(fname, readerSettings))
			{
				doc = XDocument.Load(xmlReader);
			}
		}
		catch (System.Exception)
		{
			doc = null;
		}
		if (doc != null)
		{
			foreach (XElement line in doc.Element("lang").Descendants("line"))
			{
				if (dictionary.ContainsKey(line.Attribute("key").Value))
				{
					if (replaceExisting)
					{
						dictionary[line.Attribute("key").Value] = line.Value;
					}
				}
				else
				{
					dictionary.Add(line.Attribute("key").Value, line.Value);
				}
			}
		}
	}

	/// <summary>
	/// An empty key yields an empty string. A literal backslash-n in the text becomes a real
	/// newline, and an unknown key comes back unchanged.
	/// </summary>
	public static string Translate(string key)
	{
		if (key.Length == 0)
		{
			return string.Empty;
		}
		if (getInstance().dictionary.ContainsKey(key))
		{
			return getInstance().dictionary[key].Replace("\\n", "\n");
		}
		return key;
	}

	public static string TranslateRichText(string key)	// Parse [cffffff]...[/c] syntax into color markup
	{
		if (key.Length == 0)
		{
			return string.Empty;
		}
		if (getInstance().dictionary.ContainsKey(key))
		{
			string st = getInstance().dictionary[key].Replace("\\n", "\n");
			// Example: "[cff0000]Hot[/c]" becomes "<color=#ff0000>Hot</color>". The lazy match
			// converts each span on a line separately, and Singleline lets a span cross newlines.
			st = Regex.Replace(st, @"\[c([0-9a-fA-F]+)\](.*?)\[\/c]", "<color=#$1>$2</color>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			return st;
		}
		return key;
	}
}
