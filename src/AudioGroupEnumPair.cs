/*
 * Pairs one AudioGroupEnum value with an AudioMixerGroup; Boot builds one pair for each enum
 * value.
 */
using System;
using UnityEngine.Audio;

[Serializable]
public class AudioGroupEnumPair
{
    public AudioGroupEnum groupEnum;
    public AudioMixerGroup mixerGroup;
}
