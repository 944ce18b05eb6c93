/*
 * Loads localized strings into a name-to-value dictionary from an XML text asset chosen by the
 * device language (German, French or Spanish), falling back to English.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class Strings : Singleton<Strings>
{
    public Dictionary<string, string> StringsResources;

	// Use this for initialization
	void Awake()
	{
	    StringsResources = new Dictionary<string, string>();
	    var textAsset = GetTextAsset();
        if (textAsset == null)
        {
            // Without an asset the dictionary stays empty rather than null.
            return;
        }


        using (var reader = XmlReader.Create(new StringReader(textAsset.text)))
	    {
	        while (reader.Read())
	        {
	            // Any element with both a non-empty name and a non-empty value attribute becomes
	            // an entry, whatever its tag. A repeated name makes Dictionary.Add throw and stops
	            // loading.
	            if (reader.NodeType == XmlNodeType.Element)
	            {
                    string resourceName = reader.GetAttribute("name");
                    string resourceValue = reader.GetAttribute("value");

                    if (!string.IsNullOrEmpty(resourceName) && !string.IsNullOrEmpty(resourceValue))
                    {
                        StringsResources.Add(resourceName, resourceValue);
                    }
	            }
	        }
	    }
	}

    private TextAsset GetTextAsset()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.German:
                return (TextAsset)Resources.Load("Strings/de", typeof(TextAsset));
            case SystemLanguage.French:
                return (TextAsset)Resources.Load("Strings/fr", typeof(TextAsset));
            case SystemLanguage.Spanish:
                return (TextAsset)Resources.Load("Strings/es", typeof(TextAsset));
            default:
                return (TextAsset)Resources.Load("Strings/en", typeof(TextAsset));
        }
    }
}
