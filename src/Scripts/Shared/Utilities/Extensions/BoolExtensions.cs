namespace Utilities.Extensions
{
    /// <summary>Booleans stored as integers (PlayerPrefs, reflection-read settings): 1 is true, 0 is false.</summary>
    public static class BoolExtensions
    {
        public static int ToInt(this bool value)
        {
            return value ? 1 : 0;
        }

        public static bool ToBool(this int value)
        {
            return value != 0;
        }
    }
}
