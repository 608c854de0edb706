/*
 * Holds ushort message IDs as static fields. Each run of SUB_ values follows the MDM_ value it is
 * listed under, so a sub value such as 4 or 101 recurs under different MDM_ values and only has
 * meaning together with its MDM_.
 */
namespace Hall.Hotfix
{
    public class HallToGameProtocolID
    {
        //gametoHall.proto
        public static ushort MDM_GR_LOGIN = 1;

        //MDM_GR_LOGIN=1
        public static ushort SUB_GR_LOGON_USERID_MACHINE = 3;
        public static ushort SUB_GR_LOGON_ERROR = 101;
        public static ushort SUB_GR_LOGON_FINISH = 102;
    
    
        public static ushort MDM_3D_FRAME = 301;

        public static ushort SUB_3D_CS_AUTO_SIT = 4;
        public static ushort SUB_3D_CS_G_CHECK_CLIENT_NETWORK = 5;

        /// <summary>
        /// The _CS_ and _SC_ entries are numbered separately: auto-sit is 4 in both, while the
        /// network check is 5 and 8.
        /// </summary>
        public static ushort SUB_3D_SC_AUTO_SIT = 4;
        public static ushort SUB_3D_SC_G_CHECK_CLIENT_NETWORK = 8;

        public static ushort MDM_3D_TABLE_USER_DATA = 300;
    
        public static ushort SUB_3D_TABLE_USER_ENTER = 0;
        public static ushort SUB_3D_TABLE_USER_LEAVE = 1;
        public static ushort SUB_3D_TABLE_USER_STATUS = 2;
        public static ushort SUB_3D_TABLE_USER_SCORE = 3;

        //骨牌的协议
        public static ushort MDM_GF_FRAME = 101;

        public static ushort SUB_GF_INFO = 1;
        public static ushort SUB_GF_USER_READY = 2;

        public static ushort SUB_GF_SCENE = 101;

        //gametoHall.proto 

    }
}
