/*
 * Base for encrypted requests: subclasses supply an endpoint and a JSON body, which Parameters
 * encrypts and sends with the game id.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 请求包。其中包括POST数据
/// </summary>
public abstract class NorvelinRequestPack {

	public abstract string REQUEST {
		get;
	}

	protected abstract string Pack();

	public virtual Dictionary<string, object> Parameters {
		get {
			Dictionary<string, object> dict = new Dictionary<string, object>();

			// Pack runs on every read of Parameters, so each read encrypts the current field
			// values again.
			string jsonText = Pack();
			string data = AESCoder.AESEncrypt(jsonText, NorvelinSDK.getInstance ().Key);
			
			dict.Add ("gameid", GameManager.getInstance().GameId);
			dict.Add ("data", data);
			
			return dict;
		}
	}
}
