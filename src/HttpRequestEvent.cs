/*
 * Concrete UnityEvent type whose listeners receive a bool and a reply parsed as LitJson JsonData.
 */
using UnityEngine;
using LitJson;
using UnityEngine.Events;

public class HttpRequestEvent : UnityEvent<bool, JsonData>
{

}
