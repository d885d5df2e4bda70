/*
 * Device-binding request that sends the device id, token and uid as three form fields.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HttpMessage{
	/// <summary>
	/// 请求模式/binddevice.php
	/// </summary>
	public class BindNorvelinIDRequest : HttpRequestPack{
		
		public string deviceid = string.Empty;
		public string token = string.Empty;
		public string uid = string.Empty;

		public BindNorvelinIDRequest() : base() {

		}

		public override string REQUEST{
			get{
				return "/binddevice.php";
			}
		}
		
		/// <summary>
		/// Builds a new dictionary on each call; keys must stay unique, since Add throws on a
		/// duplicate key.
		/// </summary>
		protected override void serialize(out Dictionary<string, string> dst){

			dst = new Dictionary<string, string>();

			dst.Add("deviceid", deviceid);
			dst.Add("token", token);
			dst.Add("uid", uid);
		}
	}
}
