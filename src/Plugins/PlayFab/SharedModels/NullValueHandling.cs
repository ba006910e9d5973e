/*
 * Two options for null values: Include is 0, Ignore is 1, by declaration order.
 */
namespace PlayFab.Json
{
    public enum NullValueHandling
    {
        Include,
        Ignore
    }
}
