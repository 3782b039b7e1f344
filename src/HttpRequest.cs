using System;
using LitJson;
using ValsaNor;
using ValsaNor.Http;

/// <summary>
/// Base of the JSON requests to the game server. A subclass factory sets the route in m, calls
/// Send and returns the request; ResultEvent fires later, in the frame loop, with (success, json).
/// An answer that is a JSON object without an "error" key is a success. An object with "error"
/// (e.g. {"error":2020}) is a failure that still carries the json; a failed transfer or an answer
/// that is not a JSON object is a failure with a null json.
/// </summary>
public class HttpRequest
{
    /// <summary>
    /// Route under the server root, e.g. "/user/login".
    /// </summary>
    public string m;

    public HttpRequestEvent ResultEvent = new HttpRequestEvent();

    /// <summary>
    /// post true sends the parameters as a form body, so large values such as the save XML fit;
    /// false sends them in the query string of a GET.
    /// </summary>
    public void Send(URLRequestData data, bool post = true)
    {
        string url = ServerAddress.Root + m;
        URLRequest.Method method = post ? URLRequest.Method.POST : URLRequest.Method.GET;
        URLRequest.Enqueue(url, data, method, this).ResultEvent.AddListener(OnResult);
    }

    private void OnResult(URLRequestResult result)
    {
        JsonData json = null;
        string text = result.GetString();
        if (!StringUtil.Empty(text))
        {
            try
            {
                json = JsonMapper.ToObject(text);
            }
            catch (Exception e)
            {
                Debuger.LogWarning(m + " answer is not JSON: " + e.Message);
            }
        }
        if (json != null && !json.IsObject)
        {
            json = null;
        }
        if (!result.success)
        {
            Debuger.LogWarning(m + " failed: " + result.error);
        }
        bool success = result.success && json != null && !JsonUtil.ContainKey(json, "error");
        ResultEvent.Invoke(success, json);
    }
}
