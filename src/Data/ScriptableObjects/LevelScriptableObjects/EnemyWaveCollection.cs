/*
 * Serialized enemy waves; GetRandomWave picks one uniformly, since Random.Range on ints excludes
 * the upper bound.
 */
using System;
using UnityEngine;

[Serializable]
public struct EnemyWaveCollection
{
    public EnemyWaveData[] Waves;

    public int WaveCount => Waves.Length;

    public EnemyWaveData GetRandomWave()
    {
        int randomWaveIndex = UnityEngine.Random.Range(0, Waves.Length);

        return Waves[randomWaveIndex];
    }
}
