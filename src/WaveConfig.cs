/*
 * Settings for one wave: its center, the distance range it travels, and speed, size and strength
 * limits interpolated across that range.
 */
using UnityEngine;

[System.Serializable]
public struct WaveConfig
{
    public Vector3 Position;
    public float MaxDistance;
    public float MinDistance;

    public float MaxWaveSpeed;
    public float MinWaveSpeed;

    public float MaxWaveSize;
    public float MinWaveSize;

    public float MaxWaveStrength;
    public float MinWaveStrength;

    public Color WaveColor;

    public AudioClip WaveSound;
}
