/*
 * Asks the server for configuration by sending an empty parameter set to /index/index and returns
 * the request so the caller can handle the reply.
 */
using UnityEngine;
using LitJson;

public class ConfigRequest:HttpRequest
{
    public static ConfigRequest GetConfig()
    {
        var parms = new ValsaNor.URLRequestData(true);
        var request = new ConfigRequest();
        request.m = "/index/index";
        request.Send(parms, false);
        return request;
    }
}
