/*
 * Holds seven uppercase string constants in one Generic region, each spelled like its name, and
 * each copied into callers at compile time.
 */
using UnityEngine.SceneManagement;
namespace CalveDex.Utilities
{
    public static class Tags 
    {
        #region Generic
        public const string FIREFLY = "FIREFLY";
        public const string EGGHEAD = "EGGHEAD";
        public const string BLOODSUCKER = "BLOODSUCKER";
        public const string GRASSHOPPER = "GRASSHOPPER";
        public const string KISSINGBUG = "KISSINGBUG";
        public const string BLACKBUTTERFLY = "BLACKBUTTERFLY";
        public const string LADYBUG = "LADYBUG";
        #endregion
    }
}
