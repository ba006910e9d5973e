using System;
using System.Collections.Generic;

public static class EnumerableExtensions
{
    /// <summary>
    /// A random element, each element's chance being its weight over the total weight (elements of weight 0 or less are
    /// never picked); default when there is nothing to pick.
    /// </summary>
    public static T RandomElementByWeight<T>(this IEnumerable<T> sequence, Func<T, float> weightSelector, System.Random random)
    {
        return sequence.RandomElementByWeightDeterministic(weightSelector, (float)random.NextDouble());
    }

    /// <summary>
    /// The element that the given random value in [0, 1] falls on when the elements' weights are laid end to end
    /// (elements of weight 0 or less are never picked); default when there is nothing to pick.
    /// </summary>
    public static T RandomElementByWeightDeterministic<T>(this IEnumerable<T> sequence, Func<T, float> weightSelector, float randomValue)
    {
        var weightedElements = new List<(T element, float weight)>();
        float totalWeight = 0f;

        foreach (T element in sequence)
        {
            float weight = weightSelector(element);
            if (weight <= 0f)
            {
                continue;
            }

            weightedElements.Add((element, weight));
            totalWeight += weight;
        }

        float pickedWeight = randomValue * totalWeight;
        float cumulativeWeight = 0f;
        T picked = default;

        foreach ((T element, float weight) in weightedElements)
        {
            cumulativeWeight += weight;
            picked = element;

            if (pickedWeight < cumulativeWeight)
            {
                break;
            }
        }

        return picked;
    }

    /// <summary>A random element, every element having the same chance.</summary>
    public static T RandomElementEvenDist<T>(this IList<T> list)
    {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
}
