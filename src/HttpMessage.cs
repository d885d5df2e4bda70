/*
 * Defines the base classes for HTTP messages. HttpRequestPack builds string parameters through a
 * subclass's serialize, and HttpResponsePack maps JSON straight onto a type. SDKRequestPack sends
 * a subclass's Pack output, AES-encrypted with the SDK key, together with the game id.
 * SDKResponsePack maps JSON and then runs the subclass's Unpack, which can decrypt the data field
 * with that key.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public abstract class HttpRequestPack
{
    public abstract string REQUEST { get; }

    public Dictionary<string, string> Parameters
    {
        get
        {
            Dictionary<string, string> dist;
            // serialize must assign dist through the out parameter. A new dictionary is built on
            // every read.
            this.serialize(out dist);
            return dist;
        }
    }

    protected abstract void serialize(out Dictionary<string, string> dst);
}

public abstract class HttpResponsePack
{
    /// <summary>
    /// Stays 502 unless the JSON sets errcode.
    /// </summary>
    public int errcode = 502;

    protected HttpResponsePack() { } 

    public string ToJson()
    {
        return JsonMapper.ToJson(this);
    }

    public static T FromJson<T>(string json) { 
        T ret = JsonMapper.ToObject<T>(json);
        Debug.Log("Unpack json to type " + typeof(T));
        return ret;
    }
}


public abstract class SDKRequestPack
{
    public abstract HttpRequest.RequestType METHOD { get; }

    public abstract string REQUEST { get; }

    public virtual Dictionary<string, object> Parameters
    {
        get
        {
            Dictionary<string, object> ret = new Dictionary<string, object>();
            // If Pack returns null or empty, AESEncrypt returns null and "data" is added as null.
            string data = Pack();
            string encrypted = AESCoder.AESEncrypt(data, SingletonBehaviour<NorvelinSDK>.getInstance().Key);
            ret.Add("gameid", SingletonBehaviour<GameManager>.getInstance().GameId);
            ret.Add("data", encrypted);
            return ret;
        }
    }

    protected abstract string Pack();
}

public abstract class SDKResponsePack
{
    public string result = string.Empty;
    public string data = string.Empty;

    protected SDKResponsePack() { } 

    public string ToJson()
    {
        return JsonMapper.ToJson(this);
    }

    public static T FromJson<T>(string json) where T: SDKResponsePack { 
        SDKResponsePack ret = JsonMapper.ToObject<T>(json);
        // Unpack runs only after JsonMapper has filled the mapped fields, so subclasses can read
        // errcode and data there.
        ret.Unpack();
        Debug.Log("Unpack json to type " + typeof(T));
        return ret as T;
    }

    protected abstract void Unpack(); 
}
