/*
 * Runs up to ten expanding waves at once by writing their state into shader properties on every
 * renderer found in Awake. SpawnWave takes a free slot id from a queue, stores the config with new
 * runtime state under that id, raises OnWaveStart and plays the wave's sound. Each frame Update
 * advances every live wave and writes its strength, size, center and distance to properties
 * suffixed with its id. When a wave passes MaxDistance its slot is freed, its strength zeroed and
 * IsDone set, which the caller holding the returned runtime object can watch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaveRuntimeConfig
{
    public int Id;
    public float CurrentDistance;
    public bool IsDone;
}

public struct Tuple<T, W>
{
    public T A;
    public W B;
};

public class WaveManager : MonoBehaviour
{
    private UnityEngine.Renderer[] renderers;

    /// <summary>
    /// Indexed by slot id; null marks a free slot. The runtime part is a class, so distance updates
    /// made through a copied tuple still persist.
    /// </summary>
    private Tuple<WaveConfig, WaveRuntimeConfig>?[] wavesWithDistance;
    private Queue<int> freeIds;

    public static WaveManager Instance;

    private AudioSource audioSource;

    public event Action<WaveConfig, WaveRuntimeConfig> OnWaveStart;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(this);
            // A second manager destroys itself and throws, leaving the first as Instance.
            throw new UnityException("Trying to start a second WaveManager.");
        }
        Instance = this;

        wavesWithDistance = new Tuple<WaveConfig, WaveRuntimeConfig>?[10];
        renderers = FindObjectsOfType<UnityEngine.Renderer>();

        freeIds = new Queue<int>(10);
        for (int i = 0; i < 10; i++)
        {
            freeIds.Enqueue(i);
            ResetWave(i);
        }

        audioSource = GetComponent<AudioSource>();
    }

    void ResetWave(int i)
    {
        foreach (var rend in renderers)
        {
            if (rend == null) continue;  // destroyed since Awake
            rend.material.SetFloat("_WaveStrength" + i, 0);
        }
    }

    void Update()
    {
        foreach (var w in wavesWithDistance)
        {
            if (w.HasValue && w.Value.A.MaxDistance > 0)
                HandleWave(w.Value.A, w.Value.B);
        }
    }

    void HandleWave(WaveConfig wave, WaveRuntimeConfig runtimeConfig)
    {
        // the further it is, the stronger waves it should be
        var normDistance =
            (runtimeConfig.CurrentDistance - wave.MinDistance) / (wave.MaxDistance - wave.MinDistance);

        runtimeConfig.CurrentDistance += Time.deltaTime *
                            Mathf.Lerp(wave.MinWaveSpeed, wave.MaxWaveSpeed, normDistance);

        // reached an end
        if (runtimeConfig.CurrentDistance > wave.MaxDistance)
        {
            wavesWithDistance[runtimeConfig.Id] = null;
            freeIds.Enqueue(runtimeConfig.Id);
            ResetWave(runtimeConfig.Id);
            runtimeConfig.IsDone = true;
            return;
        }

        var waveStrength = Mathf.Lerp(wave.MinWaveStrength, wave.MaxWaveStrength, normDistance);
        var waveSize = Mathf.Lerp(wave.MinWaveSize, wave.MaxWaveSize, normDistance);

        foreach (var rend in renderers)
        {
            if (rend == null) continue;  // destroyed since Awake
            rend.material.SetFloat("_WaveStrength" + runtimeConfig.Id, waveStrength);
            rend.material.SetFloat("_WaveSize" + runtimeConfig.Id, waveSize);
            rend.material.SetVector("_WaveCenter" + runtimeConfig.Id, wave.Position);
            rend.material.SetFloat("_WaveDistance" + runtimeConfig.Id, runtimeConfig.CurrentDistance);  // The actual distance from the center of the Wave
        }
    }

    public WaveRuntimeConfig SpawnWave(WaveConfig config)
    {
        // Returns null when all ten slots are in use.
        if (freeIds.Count <= 0) {
            return null;
        }

        var id = freeIds.Dequeue();

        var runtimeConfig = new WaveRuntimeConfig();
        runtimeConfig.Id = id;
        runtimeConfig.CurrentDistance = config.MinDistance;
        runtimeConfig.IsDone = false;

        wavesWithDistance[id] = new Tuple<WaveConfig, WaveRuntimeConfig> {
            A = config,
            B = runtimeConfig,
        };

        if (OnWaveStart != null)
            OnWaveStart(config, runtimeConfig);

        if (config.WaveSound != null)
            audioSource.PlayOneShot(config.WaveSound);

        return runtimeConfig;
    }
}
