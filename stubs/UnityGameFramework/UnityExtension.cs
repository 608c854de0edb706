// Replacement for UnityGameFramework's Transform extension, written from NumberRoll's calls.
namespace UnityEngine
{
    public static class UnityExtension
    {
        public static void SetLocalPositionY(this Transform transform, float newValue)
        {
            Vector3 position = transform.localPosition;
            position.y = newValue;
            transform.localPosition = position;
        }
    }
}
