/*
 * Contract that EntryManager caches and returns per game; AbstractGameEntry implements it for each
 * created entry.
 */
namespace Hall.Hotfix.Game
{
    public interface IGameEntry
    {
        string[] GetResourceGroups();
        string[] GetAssets();
        void Start(object data);
        void SaveAsset(string assetPath, object asset);
        object GetAsset(string assetPath);
        string GetName();
        void Leave();
    }
}
