using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Sends HTTP requests and calls back once, on the main loop. Game requests go to the current
/// server of ServerList with its method; SDK requests to their own URL and method. A transport or
/// parse failure still calls back, with a fresh result (errcode 502 for game replies).
/// </summary>
public class HttpRequest : SingletonBehaviour<HttpRequest>
{
    public enum RequestType
    {
        GET,
        POST
    }

    private static readonly Dictionary<string, string> FORM = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

    /// <summary>
    /// Parameters go as a plain k=v&amp;k=v string; requests that need escaping escape their own
    /// values (UploadImageRequest).
    /// </summary>
    public void Request<T>(HttpRequestPack req, Action<T> callback) where T : HttpResponsePack, new()
    {
        ServerList.ServerInfo server = SingletonBehaviour<ServerList>.getInstance().CurrentServer;
        StringBuilder query = new StringBuilder();
        foreach (KeyValuePair<string, string> pair in req.Parameters)
        {
            if (query.Length > 0)
                query.Append('&');
            query.Append(pair.Key).Append('=').Append(pair.Value);
        }
        string url = server.Protocol + "://" + server.Domain + req.REQUEST;
        WWW www = server.METHOD == RequestType.GET
            ? new WWW(query.Length > 0 ? url + "?" + query : url)
            : new WWW(url, Encoding.UTF8.GetBytes(query.ToString()), FORM);
        StartCoroutine(Wait(www, callback, HttpResponsePack.FromJson<T>));
    }

    public void Request<T>(SDKRequestPack req, Action<T> callback) where T : SDKResponsePack, new()
    {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, object> pair in req.Parameters)
        {
            form.AddField(pair.Key, Convert.ToString(pair.Value));
        }
        WWW www = req.METHOD == RequestType.GET
            ? new WWW(req.REQUEST + "?" + Encoding.UTF8.GetString(form.data))
            : new WWW(req.REQUEST, form);
        StartCoroutine(Wait(www, callback, SDKResponsePack.FromJson<T>));
    }

    private IEnumerator Wait<T>(WWW www, Action<T> callback, Func<string, T> parse) where T : new()
    {
        yield return www;
        T result = default(T);
        try
        {
            if (string.IsNullOrEmpty(www.error))
                result = parse(www.text);
            else
                Debug.LogWarning("HttpRequest " + www.url + ": " + www.error);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("HttpRequest " + www.url + ": " + ex.Message);
        }
        if (result == null)
            result = new T();
        if (callback != null)
            callback(result);
    }
}
