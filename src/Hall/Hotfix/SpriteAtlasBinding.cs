/*
 * Answers Unity's late-binding atlas requests while the component is enabled. An atlas name found
 * in SpriteAtlasDef.AtlasDefs is mapped to an asset path, loaded through the resource module, and
 * handed back to Unity's callback.
 */
using GameFramework.Resource;
using UnityEngine;
using UnityEngine.U2D;

namespace Hall.Hotfix
{
    public class SpriteAtlasBinding : MonoBehaviour
    {
        private void OnEnable()
        {
            SpriteAtlasManager.atlasRequested += AtlasRequested;
        }
        private void OnDisable()
        {
            SpriteAtlasManager.atlasRequested -= AtlasRequested;
        }
        private void AtlasRequested(string atlasname, System.Action<SpriteAtlas> callback)
        {
            // Names missing from the table are ignored, and so is a loaded asset that is not a
            // SpriteAtlas; in both cases this method never calls Unity's callback.
            if (SpriteAtlasDef.AtlasDefs.ContainsKey(atlasname))
            {
                string atlasPath = SpriteAtlasDef.AtlasDefs[atlasname];
                Main.GameEntry.Resource.LoadAsset(atlasPath, new LoadAssetCallbacks(delegate (string assetname, object asset, float duration, object data)
                {
                    SpriteAtlas atlas = asset as SpriteAtlas;
                    if (atlas != null)
                    {
                        callback(atlas);
                    }

                    return;
                }));
            }
        }
    }
}
