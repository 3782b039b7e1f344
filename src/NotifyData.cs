/*
 * Holds one announcement read from an XML item element: an id, a date, an optional image path, and
 * a title and body for each language. The constructor fills two dictionaries keyed by the language
 * attribute. The title and content properties pick the entry for the current game language.
 */
using System.Xml;
using System.Xml.XPath;
using ValsaNor;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class NotifyData
{
    public string id;
    DictList<string, string> titleDict;
    DictList<string, string> contentDict;
    public string date;
    public string imagepath;

    public string title
    {
        get
        {
            // ChineseSimplified is looked up under the key "Chinese", so the XML must label
            // Simplified Chinese text that way.
            string language = Language.currentLanguage == SystemLanguage.ChineseSimplified ? SystemLanguage.Chinese.ToString() : Language.currentLanguage.ToString();
            return titleDict.GetValueByKey(language);
        }
    }

    public string content
    {
        get
        {
            string language = Language.currentLanguage == SystemLanguage.ChineseSimplified ? SystemLanguage.Chinese.ToString() : Language.currentLanguage.ToString();
            return contentDict.GetValueByKey(language);
        }
    }

    public NotifyData(XmlElement xml)
    {
        titleDict = new DictList<string, string>();
        contentDict = new DictList<string, string>();
        id = xml.SelectSingleNode("id").InnerText;
        var titleNodes = xml.SelectNodes("title");
        // Each title element is stored under its language attribute.
        for (int i = 0; i < titleNodes.Count; i++)
        {
            XmlElement element = titleNodes[i] as XmlElement;
            titleDict.Add(element.GetAttribute("language"), element.InnerText);
        }
        // Several text elements with the same language are joined with line breaks. For example,
        // "A" and then "B", both in English, give "A\nB".
        var textNodes = xml.SelectNodes("content/text");
        for (int i = 0; i < textNodes.Count; i++)
        {
            XmlElement element = textNodes[i] as XmlElement;
            string language = element.GetAttribute("language");
            string text = element.InnerText;
            string contentText = contentDict.GetValueByKey(language);
            // The lookup returns null for a language seen for the first time, so the text starts
            // from empty and no separator is added.
            if (contentText == null)
            {
                contentText = string.Empty;
            }
            else
            {
                contentText += "\n";
            }
            contentText += text;
            contentDict.Set(language, contentText);
        }

        date = xml.SelectSingleNode("date").InnerText;
        // The image element is optional; without it, imagepath stays null.
        XmlElement imageElement = xml.SelectSingleNode("image") as XmlElement;
        if (imageElement != null)
        {
            imagepath = imageElement.InnerText;
        }
    }
}
