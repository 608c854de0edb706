/*
 * Lifecycle pair: Init subscribes a model's handlers, Dispose removes them.
 */
namespace Hall.Hotfix.Game
{
    public interface IGameModel
    {
        void Init();
        void Dispose();
    }
}
