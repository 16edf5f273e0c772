/*
 * A ScriptableObject describing one sound event: its candidate clips, how to choose among them, a
 * start delay, ranged volume and pitch, and a minimum gap between plays. PostAudioEvent throttles
 * requests and passes itself to AudioManager, which then reads audioClip, volume and pitch from
 * it. Reading audioClip can advance the stored selection index.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "AudioObject")]
public class AudioObject : ScriptableObject {

	public enum ClipSelectType
    {
        Random,
        RandomNoRepeat,
        Sequence
    }
    public AudioClip[] audioClips;
    public ClipSelectType clipSelectType;

	float lastPlay;

	public float minInterval = 0.5f;

	public float playbackDelay;

    public FloatMinMax Volume = new FloatMinMax(1);
    public FloatMinMax Pitch = new FloatMinMax(1);

    int lastReturnId;

    #region PostEvent
    public void PostAudioEvent()
    {	
		// During the first second of Time.time, every post plays without the interval check.
		if (Time.time < 1)
		{
        	AudioManager.Instance.ReceiveAudioEvent (this);
			lastPlay = Time.time;
			return;
		}

		// If the stored time is ahead of the clock, the clip cycle restarts, and -100 makes the
		// check below pass.
		if (lastPlay > Time.time)
		{
			ResetClipSelectCycle();
			lastPlay = -100;
		}

		// With minInterval 0.5 and lastPlay 2.0, a post at 2.4 is ignored and one at 2.6 plays.
		if (lastPlay + minInterval < Time.time)
		{
        	AudioManager.Instance.ReceiveAudioEvent (this);
			lastPlay = Time.time;
		}
    }
    #endregion

    public float volume
    {
        get
        {
            return Volume.GetValue();
        }
    }
    public float pitch
    {
        get
        {
            return Pitch.GetValue();
        }
    }
    
    public AudioClip audioClip
    {
        get
        {
            if(GameHandler.Instance.testBuild && audioClips.Length == 0)
            {
                return AudioManager.Instance.debugAudioClip;
            }
            if(audioClips.Length == 0)
            {
                return null;
            }
            if(audioClips.Length == 1)
            {
                return audioClips[0];
            }

            switch (clipSelectType)
            {
                case ClipSelectType.Random:
                    return audioClips[Random.Range(0, audioClips.Length)];

                case ClipSelectType.RandomNoRepeat:
                    int id = Random.Range(0, audioClips.Length);

                    // Reached only with two or more clips, so a different index is eventually
                    // drawn.
                    while (id == lastReturnId)
                    {
                        id = Random.Range(0, audioClips.Length);
                    }
                    lastReturnId = id;
                    return audioClips[lastReturnId];

                case ClipSelectType.Sequence:

                    // lastReturnId holds the 1-based position of the last clip; with three clips
                    // it runs 1, 2, 3, 1, giving indices 0, 1, 2, 0.
                    lastReturnId++;

                    if(lastReturnId > audioClips.Length)
                    {
                        lastReturnId = 1;
                    }

                    return audioClips[lastReturnId - 1];

            }
            return audioClips[Random.Range(0, audioClips.Length)];
        }
    }

    //Reset cycled clips
	public void ResetClipSelectCycle()
    {
		lastReturnId = 0;
	}
}
