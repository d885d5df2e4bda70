/*
 * Device-binding response holding xyid, token and nickname, each an empty string until filled.
 */
using UnityEngine;


namespace HttpMessage{
	/// <summary>
	/// 响应模式/binddevice.php
	/// </summary>
	public class BindNorvelinIDResult : HttpResponsePack{

		public string xyid = string.Empty;
		public string token = string.Empty;
		public string nickname = string.Empty;
		
	}
}
