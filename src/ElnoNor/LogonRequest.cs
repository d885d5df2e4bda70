/*
 * Login request: Data holds the phone number, password and device id, which Pack turns into JSON
 * for the base class to encrypt.
 */
using UnityEngine;

namespace ElnoNor{
	/// <summary>
	/// 登录请求
	/// </summary>
	public class LogonRequest : NorvelinRequestPack {
		
		public class Data{
			
			public long mobilephone;
			
			public string userpwd = string.Empty;
			
			public string deviceid = string.Empty;
		}
		
		public LogonRequest.Data data = new LogonRequest.Data();
		

		public override string REQUEST{
			get{
				return "https://account.example:4000/game/login";
			}
		}

		/// <summary>
		/// Serializes only data, so REQUEST never enters the body.
		/// </summary>
		protected override string Pack(){
			return LitJson.JsonMapper.ToJson(data);
		}
	}
}
