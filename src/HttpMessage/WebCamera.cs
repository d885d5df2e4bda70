/*
 * Request and reply types for the game's HTTP endpoints. Each request class names its server
 * script through REQUEST and, in serialize, builds a fresh dictionary of form fields whose keys
 * are the names that script receives. Reply classes only declare public fields for the values a
 * reply carries, on top of what HttpResponsePack holds. Request fields default to empty strings or
 * zero, so an unset field still produces a key with an empty or zero value.
 */
using System.Collections.Generic;

namespace HttpMessage {
/// <summary>
/// Has an empty path and sends no fields.
/// </summary>
public class WebCameraRequest : HttpRequestPack {
	public override string REQUEST { get { return string.Empty; } }

	protected override void serialize(out Dictionary<string, string> dst) {
		dst = new Dictionary<string, string>();
	}
}

public class WebCameraResult : HttpResponsePack {
}

public class GuestRegisterRequest : HttpRequestPack { 
	public override string REQUEST { get { return "/registerdevice.php"; } }

	/// <summary>
	/// The device id is sent as the single field "deviceid".
	/// </summary>
	public string deviceid = string.Empty;

	protected override void serialize(out Dictionary<string, string> dst) {
		dst = new Dictionary<string, string>();
		dst.Add("deviceid", deviceid);
	}
}

public class GuestRegisterResult : HttpResponsePack { 
	/// <summary>
	/// guestno is a long here but an int in GuestLoginResult and AppleRegisterResult.
	/// </summary>
	public long guestno;
}

public class GuestLoginRequest : HttpRequestPack {

	public override string REQUEST { 
		get { return "/logindevice.php"; } 
	}

	public string deviceid = string.Empty;

	protected override void serialize(out Dictionary<string, string> dst) {
		dst = new Dictionary<string, string>();
		dst.Add("deviceid", deviceid);
	}
}

/// <summary>
/// Login reply for a device account, carrying the profile, identifiers, token and balance fields
/// the server sends.
/// </summary>
public class GuestLoginResult : HttpResponsePack { 
	public int guestno;
	public string nickname = string.Empty;
	public string xyid = string.Empty;
	public string wxid = string.Empty;
	public string token = string.Empty;
	public string headurl = string.Empty;
	public int freefees;
	public int money;
	public long chargeTime; 
}

/// <summary>
/// Sends three fields; guestno goes out as decimal text through ToString, e.g. 1005 becomes "1005".
/// </summary>
public class BindNorvelinRequest : HttpRequestPack { 
	public override string REQUEST { get { return "/binddevice.php"; } }

	public long guestno;
	public string deviceid = string.Empty;
	public string token = string.Empty;
	protected override void serialize(out Dictionary<string, string> dst) {
		dst = new Dictionary<string, string>();
		dst.Add("deviceid", deviceid);
		dst.Add("token", token);
		dst.Add("guestno", guestno.ToString());
	}
}

public class BindNorvelinResult : HttpResponsePack {
	public string xyid = string.Empty;
	public string token = string.Empty;
	public string nickname = string.Empty;
}

public class NorvelinLoginRequest : HttpRequestPack { 
	public override string REQUEST { get { return "/loginnorvelin.php"; } }

	public string deviceid = string.Empty;
	public string token = string.Empty;
	protected override void serialize(out Dictionary<string, string> dst) {
		dst = new Dictionary<string, string>();
		dst.Add("deviceid", deviceid);
		dst.Add("token", token);
	}
}

/// <summary>
/// Field names differ from GuestLoginResult for similar data: name rather than nickname, freeTimes
/// rather than freefees, leftMoney rather than money.
/// </summary>
public class NorvelinLoginResult : HttpResponsePack {
	public int guestno;
	public string name = string.Empty;
	public string token = string.Empty;
	public string headurl = string.Empty;
	public int freeTimes;
	public int leftMoney;
	public long chargeTime; 
}

public class WechatBindRequest : HttpRequestPack { 
	public override string REQUEST { get { return "/bindweixin.php"; } }

	public long guestno;
	/// <summary>
	/// The field and its wire key are both the upper-case "CODE".
	/// </summary>
	public string CODE = string.Empty;

	protected override void serialize(out Dictionary<string, string> dst) {
		dst = new Dictionary<string, string>();
		dst.Add("CODE", CODE);
		dst.Add("guestno", guestno.ToString());
	}
}

public class WechatBindResult : HttpResponsePack {
	public string wxid = string.Empty;
	public string token = string.Empty;
	public string nickname = string.Empty;
}

public class WechatLoginRequest : HttpRequestPack { 
	public override string REQUEST { get { return "/loginweixin.php"; } }
	
	public string CODE = string.Empty;

	protected override void serialize(out Dictionary<string, string> dst) {
		dst = new Dictionary<string, string>();
		dst.Add("CODE", CODE);
	}
}

/// <summary>
/// The reply to the chat-app login; it carries what the phone-account login's reply carries.
/// </summary>
public class WechatLoginResult : NorvelinLoginResult {
}

/// <summary>
/// Sends the store id under the key "appstoreid".
/// </summary>
public class AppleRegisterRequest : HttpRequestPack { 
	public override string REQUEST { get { return "/registerappstore.php"; } }
	
	public string appstoreid = string.Empty;
	
	protected override void serialize(out Dictionary<string, string> dst) {
		dst = new Dictionary<string, string>();
		dst.Add("appstoreid", appstoreid);
	}
}

public class AppleRegisterResult : HttpResponsePack {
	public int guestno;
}

/// <summary>
/// Sends a single "token" field.
/// </summary>
public class AppleRegisterTokenRequest : HttpRequestPack { 
	public override string REQUEST { get { return "/registeriphonetoken.php"; } }
	
	public string token = string.Empty;
	
	protected override void serialize(out Dictionary<string, string> dst) {
		dst = new Dictionary<string, string>();
		dst.Add("token", token);
	}
}

/// <summary>
/// Declares no fields, so the reply carries only what HttpResponsePack holds.
/// </summary>
public class AppleRegisterTokenResult : HttpResponsePack {

}

public class AppleLoginRequest : HttpRequestPack { 
	public override string REQUEST { get { return "/loginappstore.php"; } }
	
	/// <summary>
	/// Sent under the same key as the register request.
	/// </summary>
	public string appstoreid = string.Empty;
	
	protected override void serialize(out Dictionary<string, string> dst) {
		dst = new Dictionary<string, string>();
		dst.Add("appstoreid", appstoreid);
	}
}

public class EditNickNameRequest : HttpRequestPack {
	public override string REQUEST { get { return "/rename.php"; } }

	public string name = string.Empty;
	
	protected override void serialize(out Dictionary<string, string> dst) {
		dst = new Dictionary<string, string>();
		// The wire key is "name_", not "name", so renaming the field does not change what the
		// server receives.
		dst.Add("name_", name);
	}
}

public class EditNickNameResult : HttpResponsePack {
	public string nickname = string.Empty;
}

public class ItemListRequest : HttpRequestPack {
	public override string REQUEST { get { return "/listdoll.php"; } }
	
	public int pageNo = 0;
	public string localVer = string.Empty;

	/// <summary>
	/// localVer and the page number are both sent as text.
	/// </summary>
	protected override void serialize(out Dictionary<string, string> dst) {
		dst = new Dictionary<string, string>();
		dst.Add("localVer", localVer);
		// The page number is formatted as plain decimal text, so 0 becomes "0".
		dst.Add("pageNo", string.Format("{0}", pageNo));
	}
}

public class ItemListResult : HttpResponsePack {
	public int rownums;
	public int pageno;
	/// <summary>
	/// Null until a reply sets it.
	/// </summary>
	public ItemInfo[] list;

	/// <summary>
	/// Holds the server's version string from the reply.
	/// </summary>
	public string serverver = string.Empty;
}

public class AddressListRequest : HttpRequestPack {
	public override string REQUEST { get { return "/queryaddress.php"; } }

	/// <summary>
	/// Sends no fields, so the dictionary is empty.
	/// </summary>
	protected override void serialize(out Dictionary<string, string> dst) {
		dst = new Dictionary<string, string>();
	}
}

public class AddressListResult : HttpResponsePack {
	public AddressData[] result;
	/// <summary>
	/// Defaults to 1 when a reply leaves it unset.
	/// </summary>
	public int limit = 1;
}

public class AddAddressRequest : HttpRequestPack {
	public override string REQUEST { get { return "/insertaddress.php"; } }

	public string name = string.Empty;
	public string phone = string.Empty;
	public string address = string.Empty;
	public string zipcode = string.Empty;

	protected override void serialize(out Dictionary<string, string> dst) {
		dst = new Dictionary<string, string>();
		// Same "name_" wire key as the rename request; the other three keys match their field
		// names.
		dst.Add("name_", name);
		dst.Add("phone", phone);
		dst.Add("address", address);
		dst.Add("zipcode", zipcode);
	}
}
}
