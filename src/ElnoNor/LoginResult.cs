using UnityEngine;

namespace ElnoNor{
	/// <summary>
	/// 登录响应
	/// </summary>
	public class LoginResult : HttpResponsePack {

		/// <summary>
		/// Fields stay empty strings when the response omits a key, so callers should check before
		/// use.
		/// </summary>
		public string result = string.Empty;

		
		public string msg = string.Empty;
		/* 错误消息 */
		
		public string id = string.Empty;
		/* 账号ID */
		
		public string token = string.Empty;
		/* token */


	}
}
