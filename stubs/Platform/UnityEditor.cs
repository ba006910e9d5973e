// Stand-in for the UnityEditor namespace: it exists only so that game files importing UnityEditor outside #if UNITY_EDITOR compile; they use nothing of it.
namespace UnityEditor
{
    public static class EditorApplication
    {
        public static bool isPlaying => true;
    }
}
