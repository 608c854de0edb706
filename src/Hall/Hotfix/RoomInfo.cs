/*
 * Plain data holder for one room: game id, server address and port, and the other values as named.
 */
namespace Hall.Hotfix
{
public class RoomInfo
{
     public int GameId;
     public string ServerAddr;
     public int ServerPort;
     public int LessGold;
     public int OnLineCount;
     public string ServerName;
     public string Description;
     public int CellScore;    //底分 
     public int MaxScore;    //最高分
}
}
