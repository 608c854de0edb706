namespace Hall.Hotfix
{
    /// <summary>
    /// Ids are explicit, from 0 to 9. Keep the existing numbers and give new props unused ones.
    /// </summary>
    public enum Prop_Id
    {
        E_PROP_NULL = 0,

        E_PROP_GOLD = 1,        //元宝
        E_PROP_TICKET = 2,      //房卡
        E_PROP_STRONG = 3,      //成长券
        E_PROP_JACK_COUNT = 4,  //夺宝券 
        E_PROP_OUT_SCORE = 5,   //红利
        E_PROP_VIP_EXP = 6,     //vip积分
        E_PROP_VIP = 7,         //vip等级
        E_PROP_LV_EXP = 8,      //人物积分
        E_PROP_LV = 9,          //人物等级
    }
}
