/*
 * Plays sound events through a pool of forty AudioSource components added to this GameObject, and
 * defines FloatMinMax, the ranged value used for volume and pitch. Awake fills the pool and
 * publishes the component through the static Instance. ReceiveAudioEvent takes an AudioObject,
 * picks the first idle source and copies in the clip, volume and pitch, each read fresh from the
 * AudioObject. FloatMinMax either draws a random value between min and max, or, in its sequenced
 * modes, moves toward one end while calls keep arriving less than a second apart.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
    public AudioClip debugAudioClip;
    /// <summary>
    /// Set by whichever AudioManager ran Awake last; null until then.
    /// </summary>
    static AudioManager _instance;
    /// <summary>
    /// The pool size caps simultaneous sounds at 40; when every source is busy, new events are
    /// dropped.
    /// </summary>
    AudioSource[] sources = new AudioSource[40];

    public static AudioManager Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;

        for (int i = 0; i < sources.Length; i++)
        {
            sources[i] = gameObject.AddComponent<AudioSource>();
            // Pooled sources only play when ReceiveAudioEvent starts them.
            sources[i].playOnAwake = false;
        }
    }

    public void ReceiveAudioEvent(AudioObject audioObject)
    {
        print("#AudioEvent# " + audioObject.name);
        // The free source is found before the clip is read, so a dropped event does not advance
        // the AudioObject's clip sequence.
        AudioSource audioSource = GetFreeAudioSource();

        if (audioSource == null)
        {
            return;
        }

        AudioClip audioClip = audioObject.audioClip;

        if (audioClip == null)
        {
            return;
        }

        audioSource.clip = audioClip;
        // Each property read draws a new value from the AudioObject's FloatMinMax, so successive
        // events can differ.
        audioSource.volume = audioObject.volume;
        audioSource.pitch = audioObject.pitch;

        if (audioObject.playbackDelay > 0)
        {
            audioSource.PlayDelayed(audioObject.playbackDelay);
        }
        else
        {
            audioSource.Play();
        }
    }

    AudioSource GetFreeAudioSource()
    {
        // Linear scan that returns the first source not playing, so low indices are reused first.
        foreach (AudioSource audioSource in sources)
        {
            if (!audioSource.isPlaying)
            {
                return audioSource;
            }
        }

        return null;
    }
}

[System.Serializable]
public class FloatMinMax
{
    public enum ValueType
    {
        Random,
        Increasing,
        Decreasing
    }
    public ValueType valueType;

    public float min = 1;
    public float max = 1;

    /// <summary>
    /// Unscaled realtime of the previous sequenced call; Random mode never updates it.
    /// </summary>
    float lastReturnTime;
    float lastReturnValue;

    public FloatMinMax(float defaultValue)
    {
        min = defaultValue;
        max = defaultValue;
    }

    public float GetValue()
    {
        switch (valueType)
        {
            case ValueType.Random:
                return Random.Range(min, max);

            case ValueType.Increasing:
                // Within a second of the previous call, the value moves an eighth of the way to
                // max; otherwise it restarts at min. With min 1 and max 2, the values run 1, then
                // 1.125, then 1.234375.
                if (SequencedEvents())
                {
                    lastReturnValue = Mathf.Lerp(lastReturnValue, max, 0.125f);
                }
                else
                {
                    lastReturnValue = min;
                }
                return lastReturnValue;

            case ValueType.Decreasing:
                if (SequencedEvents())
                {
                    lastReturnValue = Mathf.Lerp(lastReturnValue, min, 0.125f);
                }
                else
                {
                    lastReturnValue = max;
                }
                return lastReturnValue;
        }

        return Random.Range(min, max);
    }

    bool SequencedEvents()
    {
        bool sequenced = false;

        // A stored time ahead of the clock is cleared, so it reads as long ago.
        if (lastReturnTime > Time.realtimeSinceStartup)
        {
            lastReturnTime = 0;
        }

        if (lastReturnTime + 1 > Time.realtimeSinceStartup)
        {
            sequenced = true;
        }

        // Updated on every call, so the one-second window is measured from the latest call.
        lastReturnTime = Time.realtimeSinceStartup;

        return sequenced;
    }
}
