// Build shim, not game code: net10's System.Linq and MoreLinq both define MinBy/MaxBy, and the game's files (which import both)
// expect MoreLinq's, which return every extremum (they call .First() on the result). C# looks up extension methods of types in the
// global namespace before those of imported namespaces, so these forward the calls to MoreLinq (as Minima/Maxima, its names now).
using System;
using System.Collections.Generic;
using MoreLinq;

public static class MoreLinqPrecedence
{
    public static IExtremaEnumerable<TSource> MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector) => source.Minima(selector);

    public static IExtremaEnumerable<TSource> MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector) => source.Maxima(selector);
}
