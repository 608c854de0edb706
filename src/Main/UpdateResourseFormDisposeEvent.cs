/*
 * Event that carries no data: its id is the hash code of its own type, and Clear has nothing to
 * reset.
 */
using GameFramework.Event;

namespace Main
{
    /// <summary>
    /// 关闭资源更新界面事件
    /// </summary>
    public sealed class UpdateResourseFormDisposeEvent : GameEventArgs
    {
        public static readonly int EventId = typeof(UpdateResourseFormDisposeEvent).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        public override void Clear()
        {
        }
    }
}
