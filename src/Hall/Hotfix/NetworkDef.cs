namespace Hall.Hotfix
{
    /// <summary>
    /// 游戏配置
    /// </summary>
    public class GameConfig
    {
        /// <summary>
        /// 网关服地址 
        /// </summary>
        public static string GateWayIp = "203.0.113.10";

        /// <summary>
        /// 网关端口
        /// </summary>
        public static int GateWayPort = 8901;
    
        /// <summary>
        /// 大厅IP地址
        /// </summary>
        public static string HallIp = "203.0.113.10";

        /// <summary>
        /// 大厅端口
        /// </summary>
        public static int HallPort = 9001;
    
        /// <summary>
        /// 游戏IP地址
        /// </summary>
        public static string GameIp = "203.0.113.10";

        /// <summary>
        /// 游戏端口
        /// </summary>
        public static int GamePort = 0;
    }

    /// <summary>
    /// Socket名称
    /// </summary>
    public class USocketNameDef
    {
        /// <summary>
        /// 网关服名称
        /// </summary>
        public static string GateWay = "GateWay";
        /// <summary>
        /// 大厅服名称
        /// </summary>
        public static string Hall = "Hall";
        /// <summary>
        /// 游戏服名称
        /// </summary>
        public static string Game = "Game";
    }
    
    /// <summary>
    /// 游戏服务器的netId
    /// </summary>
    public class GameNetIdDef
    {
        /// <summary>
        /// 网关服
        /// </summary>
        public static int GateWayNetId = 1;
 
        /// <summary>
        /// 大厅服
        /// </summary>
        public static int HallNetId = 2;

        /// <summary>
        /// 游戏服
        /// </summary>
        public static int GameNetId = 3;
    }
    
    /// <summary>
    /// 服务器命令
    /// </summary>
    public class UNetWorkEventDef
    {
        /// <summary>
        /// 消息命令字(公共部分)
        /// </summary>
        public static ushort MID_COMMON_MESSAGE_ID = 0;
        /// <summary>
        /// Socket命令字
        /// </summary>
        public static ushort MID_COMMON_SOCKET_ID = 1;
        /// <summary>
        /// Messages are addressed by a main id plus a sub id. Sub ids repeat across main ids and
        /// directions, so a sub id alone does not identify a message.
        /// </summary>
        public static ushort SID_COMMON_SOCKET_ID = 1;
        public static ushort SID_COMMON_EXCEPTION_ID = 2;

        #region 登录部分

        #region 消息命令字(大厅服)

        /// <summary>
        /// 消息命令字(登录部分)
        /// </summary>
        public static ushort MID_LOGIN_ID = 20;

        /// <summary>
        /// 个人中心
        /// </summary>
        public static ushort MID_PERSONAL_INFO = 21;
        
        /// <summary>
        /// 任务系统
        /// </summary>
        public static ushort MID_TASK_ID = 24;

        /// <summary>
        /// 客服系统
        /// </summary>
        public static ushort MID_ASSIST = 26;
        
        /// <summary>
        /// 金矿系统
        /// </summary>
        public static ushort MID_GOLDMINE = 22;
        
        #endregion
        
        #region 子命令字(客户端 ->服务端)

        /// <summary>
        /// These client-to-server sub ids reuse values across different main ids (for example 2, 4,
        /// 7, 14 and 18), so each is meaningful only alongside its main id.
        /// </summary>
        public static ushort SID_CS_CODE = 1;
        /// <summary>
        /// 注册
        /// </summary>
        public static ushort SID_CS_REGISTER_BY_ACCOUNT = 2;
        /// <summary>
        /// 登录
        /// </summary>
        public static ushort SID_CS_LOGIN = 3;
        /// <summary>
        /// 注销
        /// </summary>
        public static ushort SID_CS_LOGINOUT = 4;
        /// <summary>
        /// 密码重置验证码
        /// </summary>
        public static ushort SID_CS_RESET_PASSWORD_CODE = 6;
        /// <summary>
        /// 密码重置
        /// </summary>
        public static ushort SID_CS_RESET_PASSWORD = 7;
        /// <summary>
        /// 更换账号
        /// </summary>
        public static ushort SID_CS_CHANGE_ACCOUNT = 2;
        /// <summary>
        /// 个人中心信息
        /// </summary>
        public static ushort SID_CS_USER_INFO_SELECT = 4;
        /// <summary>
        /// 绑定他人账号
        /// </summary>
        public static ushort SID_CS_BIND_UP_ID = 13;
        /// <summary>
        /// 赠送金币
        /// </summary>
        public static ushort SID_CS_PRESENT_GOLD = 1;
        /// <summary>
        /// 赠送金币记录
        /// </summary>
        public static ushort SID_CS_PRESENT_GOLD_RECORD = 2;
        /// <summary>
        /// 赠送金币领取
        /// </summary>
        public static ushort SID_CS_PRESENT_GOLD_GET = 3;

        /// <summary>
        /// 救济金领取
        /// </summary>
        public static ushort SID_CS_ALMS_USER_GET = 14;
        /// <summary>
        /// 获取签到奖励
        /// </summary>
        public static ushort SID_CS_GET_SIGN_AWARD = 18;
        /// <summary>
        /// 签到选定奖品
        /// </summary>
        public static ushort SID_CS_SELECT_SIGN_AWARD = 19;

        /// <summary>
        /// 兑换VIP等级
        /// </summary>
        public static ushort SID_CS_SELECT_VIP_LEVEL = 23;

        /// <summary>
        /// 获取活动邮件
        /// </summary>
        public static ushort SID_CS_ACTIVITY_MAIL = 7;

        /// <summary>
        /// 领取活动邮件奖励
        /// </summary>
        public static ushort SID_CS_ACTIVITY_MAIL_GET = 8;

        /// <summary>
        /// 删除活动邮件
        /// </summary>
        public static ushort SID_CS_ACTIVITY_MAIL_DELETE = 14;

        /// <summary>
        /// 获取推广队列
        /// </summary>
        public static ushort SID_CS_SPREAD_TEAM_LIST = 16;
        /// <summary>
        /// 获取收益
        /// </summary>
        public static ushort SID_CS_SPREAD_INCOME_SELECT = 17;

        /// <summary>
        /// 领取收益
        /// </summary>
        public static ushort SID_CS_SPREAD_INCOME_GET =18;
        
        #endregion
        
        #region 子命令字(服务端 -> 客户端)

        /// <summary>
        /// These server-to-client sub ids also repeat values between groups; 21 and 35 each appear
        /// twice here.
        /// </summary>
        public static ushort SID_SC_CODE = 1;
        
        /// <summary>
        /// 注册
        /// </summary>
        public static ushort SID_SC_REGISTER_BY_ACCOUNT = 2;
        /// <summary>
        /// 登录失败
        /// </summary>
        public static ushort SID_SC_LOGIN_FAILE = 3;
        /// <summary>
        /// 系统信息信息
        /// </summary>
        public static ushort SID_SC_SYSTEM_INFO = 4;
        /// <summary>
        /// 房间信息
        /// </summary>
        public static ushort SID_SC_ROOM_INFO = 5;
        /// <summary>
        /// 玩家信息
        /// </summary>
        public static ushort SID_SC_LOGIN_SUCCESS = 6;
        /// <summary>
        /// 注销回复
        /// </summary>
        public static ushort SID_SC_LOGOUT = 7;
        /// <summary>
        /// 账号下线
        /// </summary>
        public static ushort SID_SC_ACCOUNT_OFFLINE = 8;
        /// <summary>
        /// 密码重置验证码回复
        /// </summary>
        public static ushort SID_SC_RESET_PASSWORD_CODE = 10;
        /// <summary>
        /// 密码重置回复
        /// </summary>
        public static ushort SID_SC_RESET_PASSWORD = 11;
        
        /// <summary>
        /// 登录结束
        /// </summary>
        public static ushort SID_SC_LOGIN_FINISH = 12;

        /// <summary>
        /// 救济金领取结果
        /// </summary>
        public static ushort SID_SC_ALMS_USER_GET = 35;

        /// <summary>
        /// #签到奖励领取回复
        /// </summary>
        public static ushort SID_SC_GET_SIGN_AWARD = 43;

        /// <summary>
        /// 签到开始
        /// </summary>
        public static ushort SID_SC_SIGN_AWARD_START = 44;
        /// <summary>
        /// 签到列表
        /// </summary>
        public static ushort SID_SC_SIGN_AWARD = 45;

        /// <summary>
        /// 签到完成
        /// </summary>
        public static ushort SID_SC_SIGN_AWARD_STOP = 46;

        /// <summary>
        /// 兑换VIP开始
        /// </summary>
        public static ushort SID_SC_SELECT_VIP_LEVEL_START = 54;
        
        /// <summary>
        ///  兑换VIP记录
        /// </summary>
        public static ushort SID_SC_SELECT_VIP_LEVEL = 55;

        /// <summary>
        /// 兑换VIP结束
        /// </summary>
        public static ushort SID_SC_SELECT_VIP_LEVEL_STOP = 56;
        
        /// <summary>
        /// 服务器初始化奖池信息
        /// </summary>
        public static ushort SID_SC_GAME_JACKPOT_PARTITION = 52;

        /// <summary>
        /// 每次游戏进入服务器结算后广播奖池的变化值
        /// </summary>
        public static ushort SID_SC_GAME_JACKPOT_VALUE_UPDATE = 53;

        /// <summary>
        /// Sub id 0 is a valid value here, so zero cannot mean "unset".
        /// </summary>
        public static ushort SID_SC_USER_PROP = 0;
        /// <summary>
        /// #绑定手机账户帐户信息
        /// </summary>

        public static ushort SID_SC_CHANGE_ACCOUNT = 3;
        /// <summary>
        /// #绑定手机账户帐户信息
        /// </summary>
        public static ushort SID_SC_USER_INFO_SELECT = 5;
        /// <summary>
        /// #绑定他人账号
        /// </summary>
        public static ushort SID_SC_BIND_UP_ID = 21;

        /// <summary>
        /// #活动邮件开始
        /// </summary>
        public static ushort SID_SC_ACTIVITY_MAIL_START = 20;

        /// <summary>
        /// #活动邮件
        /// </summary>
        public static ushort SID_SC_ACTIVITY_MAIL = 21;

        /// <summary>
        /// #活动邮件结束
        /// </summary>
        public static ushort SID_SC_ACTIVITY_MAIL_STOP = 22;

        /// <summary>
        /// #领取活动邮件奖励
        /// </summary>
        public static ushort SID_SC_ACTIVITY_MAIL_GET = 23;
        
        /// <summary>
        /// #删除活动邮件
        /// </summary>
        public static ushort SID_SC_ACTIVITY_MAIL_DELETE = 35;
        
        /// <summary>
        /// #开始推广队列
        /// </summary>
        public static ushort SID_SC_SPREAD_TEAM_LIST_START = 37;
        
        /// <summary>
        /// #推广队列
        /// </summary>
        public static ushort SID_SC_SPREAD_TEAM_LIST = 38;
        
        /// <summary>
        /// #推广队列结束
        /// </summary>
        public static ushort SID_SC_SPREAD_TEAM_LIST_STOP = 39;
        
        /// <summary>
        /// #推广收益
        /// </summary>
        public static ushort SID_SC_SPREAD_INCOME_SELECT = 40;
        
        /// <summary>
        /// #领取收益
        /// </summary>
        public static ushort SID_SC_SPREAD_IN_COME_GET = 41;
        
        /// <summary>
        /// 个人中心赠送金币
        /// </summary>
        public static ushort SID_SC_PRESENT_GOLD = 1;

        /// <summary>
        /// #个人中心记录开始
        /// </summary>
        public static ushort SID_SC_PRESENT_GOLD_RECORD_START = 3;

        /// <summary>
        /// # 个人中心记录结果
        /// </summary>
        public static ushort SID_SC_PRESENT_GOLD_RECORD = 4;

        /// <summary>
        /// #个人中心记录结束
        /// </summary>
        public static ushort SID_SC_PRESENT_GOLD_RECORD_STOP = 5;

        /// <summary>
        /// #个人中心赠送成功及失败
        /// </summary>
        public static ushort SID_SC_PRESENT_GOLD_GET = 6;
        
                
        #endregion

        #endregion

        #region 游戏部分

        /// <summary>
        /// Command ids for the game server connection, grouped by main id (MDM_) with their sub ids
        /// (SUB_).
        /// </summary>
        public static ushort MDM_GR_LOGIN = 1;
        public static ushort SUB_GR_LOGON_USERID_MACHINE = 3;
        public static ushort SUB_GR_LOGON_ERROR = 101;
        public static ushort SUB_GR_LOGON_FINISH = 102;
        
        public static ushort MDM_3D_FRAME = 301;
        public static ushort SUB_3D_CS_AUTO_SIT = 4;
        public static ushort SUB_3D_CS_G_CHECK_CLIENT_NETWORK = 5;
        /// <summary>
        /// The same value 4 is used for both directions of the auto-sit message.
        /// </summary>
        public static ushort SUB_3D_SC_AUTO_SIT = 4;
        public static ushort SUB_3D_SC_ROOM_INFO_OFFLINE = 6;
        public static ushort SUB_3D_SC_G_CHECK_CLIENT_NETWORK = 8;
        
        
        public static ushort MDM_GF_FRAME = 101;
        public static ushort SUB_GF_INFO = 1;
        public static ushort SUB_GF_USER_READY = 2;
        public static ushort SUB_GF_SCENE = 101;
        
        public static ushort MDM_GR_USER = 2;
        /**< 用户离开请求 **/
        public static ushort SUB_GR_USER_LEFT_GAME_REQ = 4;
        
        public static ushort MDM_3D_TABLE_USER_DATA = 300;

        public static ushort SUB_3D_TABLE_USER_ENTER = 0;
        public static ushort SUB_3D_TABLE_USER_LEAVE = 1;
        public static ushort SUB_3D_TABLE_USER_STATUS = 2;
        public static ushort SUB_3D_TABLE_USER_SCORE = 3;

        #endregion
        
    }
}
