using UnityEngine;

/// <summary>
/// 响应数据包
/// </summary>
public abstract class NorvelinResponsePack {

	public string result = string.Empty;
	public string data = string.Empty;

	
	public string ToJson() {
		return LitJson.JsonMapper.ToJson (this);
	}

	/// <summary>
	/// 响应包解码。
	/// 格式为{"result":"1", "data":"aaa"}
	/// </summary>
	/// <param name="json">Json.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T FromJson<T> (string json) where T : NorvelinResponsePack {

		Debug.Log ("Unpack json to type " + typeof(T) + ", value: " + json);

		// Deserialize as T so subclass fields are filled, then Unpack lets the subclass decode its
		// data field.
		NorvelinResponsePack responsePack = LitJson.JsonMapper.ToObject<T> (json);
		responsePack.Unpack ();

		// Never null here, because T derives from NorvelinResponsePack.
		return responsePack as T;
	}

	abstract protected void Unpack ();
}
