/*
 * Loads the announcement list and notifies listeners when it changes. Request first asks
 * URLManager for the announcement address. The XML at that address is then downloaded, parsed into
 * NotifyData entries keyed by id, and Updated is fired.
 */
using System.Collections.Generic;
using System.Xml;
using ValsaNor;
using UnityEngine;
using UnityEngine.Events;
public class NotifyManager
{
    public DictList<string, NotifyData> dataDictList;

    private static NotifyManager instance;

    public GameEvent Updated = new GameEvent();

    public NotifyManager()
    {
        // Stores the announcements keyed by id; GetDataList copies them into a new list.
        dataDictList = new DictList<string, NotifyData>();
    }

    public void Request()
    {
        URLManager.GetInstance().GetAnnounceURL(OnAnnounceURL);
    }

    void OnAnnounceURL(string url)
    {
        URLRequest.Enqueue(url, new URLRequestData(true)).ResultEvent.AddListener(OnAnnounceResult);
    }

    void OnAnnounceResult(URLRequestResult requestResult)
    {
        if (requestResult.success)
        {
            // The old entries are cleared only after a successful download, so a failed request
            // keeps the previous list.
            dataDictList.Clear();
            string content = requestResult.GetString();
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, the parser does not fetch external DTDs or entities referenced by
            // the document.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(content);
            var itemList = xmlDoc.SelectNodes("announce/item");
            for (int i = 0; i < itemList.Count; i++)
            {
                NotifyData notifyData = new NotifyData(itemList[i] as XmlElement);
                dataDictList.Add(notifyData.id, notifyData);
            }
            Updated.Invoke();
        }
    }

    public List<NotifyData> GetDataList()
    {
        List<NotifyData> list = new List<NotifyData>();
        dataDictList.MergeTo(list);
        return list;
    }

    /// <summary>
    /// Created lazily; the panel and any other callers share this one instance.
    /// </summary>
    public static NotifyManager GetInstance()
    {
        if (instance == null)
            instance = new NotifyManager();
        return instance;
    }
}
