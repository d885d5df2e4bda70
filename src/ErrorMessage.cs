/*
 * Maps numeric server error codes to user-facing message text and returns a formatted
 * unknown-error string for any code without an entry. The static constructor builds the table
 * once, before first use of the class, and GetContext only reads it.
 */
using System.Collections.Generic;

public class ErrorMessage {
	
	/// <summary>
	/// Assigned once by the static constructor and afterwards only read, by GetContext.
	/// </summary>
	static Dictionary<int, string> errCodes;

	static ErrorMessage() {
		// The table is filled in a local and published at the end; Add throws on a duplicate key,
		// so every HttpCode value listed here must be distinct, or the static constructor fails
		// and every later use of the class throws TypeInitializationException.
		var maps = new Dictionary<int, string>();

		maps.Add((int)HttpCode.LOGINFAILED, "用户登录失败。");
		maps.Add((int)HttpCode.DEVICE_INDEX_INVALID, "DIO设备号错误。");
		maps.Add((int)HttpCode.WAWAJI_INDEX_INVALID, "娃娃机编号错误。");
		maps.Add((int)HttpCode.VERIFY_FAIL, "账号关联错误，请尝试其他账号！");
		maps.Add((int)HttpCode.BALANCECRORR, "当前小游币不足，请前往充值。");
		maps.Add((int)HttpCode.SELECTFAILED, "数据库查询失败。");
		maps.Add((int)HttpCode.ERR_UPDATE_DATABASE, "数据库异常。");
		maps.Add((int)HttpCode.ALREADY_CHECKIN, "用户已经签到。");
		maps.Add((int)HttpCode.CHECKIN_DAY_INVALID, "找不到签到天数对应的数据。");
		// Messages containing a newline show as two lines wherever the text is displayed.
		maps.Add((int)HttpCode.IN_PLAY, "已有玩家进入抓取模式，\n请观战。");
		maps.Add((int)HttpCode.IN_MAINTENANCE, "系统维护中。。。");
		maps.Add((int)HttpCode.VERSION_EXCEED, "请去官方QQ群:123456789\n下载最新安装包或官网下载");
		maps.Add((int)HttpCode.ERR_CHARGE_FEE, "充值校验失败，付费金额和配置不一致。");
		maps.Add((int)HttpCode.ERR_BUY_FEE, "购卡校验失败，付费金额和配置不一致。");
		maps.Add((int)HttpCode.SERVER_MAINTAINING, "设备维护中。。。");
		maps.Add((int)HttpCode.OUTOFSTOCK, "库存不足。");
		maps.Add((int)HttpCode.IN_PROGRESS, "游戏判定中，请稍等。");
		maps.Add((int)HttpCode.NET_FAILED, "通讯异常。");
		maps.Add((int)HttpCode.ERR_DEVICE_LENGTH, "设备标识长度错误");
		maps.Add((int)HttpCode.ERR_DB_CONNECT, "数据库连接参数错误");
		maps.Add((int)HttpCode.ERR_DB_FIND_DEVICE, "找不到设备标识对应的数据库记录");
		maps.Add((int)HttpCode.ERR_DB_EXECUTE, "数据库语句执行错误");
		maps.Add((int)HttpCode.ERR_UPLOAD_IMAGE, "上传图片标识头错误");
		maps.Add((int)HttpCode.ERR_IMAGE_CREATEFAILED, "上传图片建立文档失败");
		maps.Add((int)HttpCode.ERR_USER_NOT_LOGIN, "用户未做http登录");
		maps.Add((int)HttpCode.ERR_DELIVERY_STATUS, "商品状态不正确，不能配送");
		maps.Add((int)HttpCode.ERR_DB_FIND_ITEM, "查找不到对应的商品");
		maps.Add((int)HttpCode.ERR_MAX_ADDRESS, "用户地址数已达上限");
		maps.Add((int)HttpCode.ERR_APPLE_GATEWAY, "与苹果消息网关通讯失败");
		maps.Add((int)HttpCode.ERR_POST_REQUEST, "页面调用POST参数失败");
		maps.Add((int)HttpCode.ERR_DB_FIND_GUEST, "找不到小游ID对应的数据库记录");
		maps.Add((int)HttpCode.ERR_DB_FIND_DOLL, "找不到ID对应的娃娃信息");
		maps.Add((int)HttpCode.ERR_DB_FIND_ADDRESS, "找不到对应的地址记录");
		maps.Add((int)HttpCode.ERR_DB_FIND_FEE, "找不到对应的商品售价");
		maps.Add((int)HttpCode.ERR_FEE_MINUS, "商品售价为负值");
		maps.Add((int)HttpCode.ERR_NICKNAME, "昵称被占用，换一个试试");
		maps.Add((int)HttpCode.ERR_NOT_MATCH, "绑定失败，该账户已被绑定");
		maps.Add((int)HttpCode.ERR_INVALID_REWARDTYPE, "领取失败。");
		maps.Add((int)HttpCode.ERR_MAX_EXCHANFEETIME, "已经达到购买上限。");
		maps.Add((int)HttpCode.ERR_ACTIVITY_TIMEOUT, "超过购买期限。");
		maps.Add((int)HttpCode.ERR_ACTIVITY_OFFLINE, "商品已下架。");
		maps.Add((int)HttpCode.ERR_MINI_NOT_CATCH, "再抓一个商品即可寄送哦！");
		maps.Add((int)HttpCode.ERR_SYSTEM, "系统错误。");

		errCodes = maps;
	}

	/// <summary>
	/// HttpCode.SUCCESS has no entry, so passing it yields the unknown-error text, not an empty
	/// string.
	/// </summary>
	public static string GetContext(int code) {
		string val = string.Empty;
		
		// On a miss TryGetValue leaves val null, which the fallback then replaces; for code 9999
		// the result is the unknown-error prefix followed by "(9999)".
		if (!errCodes.TryGetValue(code, out val)) {
			val = string.Format("未知错误({0})", code);
		}

		return val;
	}
}
