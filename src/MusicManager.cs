/*
 * Plays the game's audio clips as one-shots on three sources: the music, the background waves, and
 * a shared effects source for the hit and both attack sounds. Other scripts reach it through the
 * static instance, which the first Start to run assigns.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    public static MusicManager instance;

    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private AudioSource audioSourceBackground;
    [SerializeField]
    private AudioSource audioSourceFx;
    [SerializeField]
    private AudioClip music;
    [SerializeField]
    private AudioClip wavesBg;
    [SerializeField]
    private AudioClip waveHit;
    [SerializeField]
    private AudioClip mermaidAttack;
    [SerializeField]
    private AudioClip monsterAttack;

    // Use this for initialization
    void Start () {

        if(instance == null)
        {
            instance = this;
        }
	}

    public void StartMusic()
    {
        audioSource.PlayOneShot(music);
    }

    public void StartWaveBg()
    {
        audioSourceBackground.PlayOneShot(wavesBg);
    }

    public void StartWaveHit()
    {
        // The effects share audioSourceFx; PlayOneShot lets a new clip overlap one already
        // playing.
        audioSourceFx.PlayOneShot(waveHit);
    }

    public void StartMermaidAttack()
    {
        audioSourceFx.PlayOneShot(mermaidAttack);
    }

    public void StartMosterAttack()
    {
        audioSourceFx.PlayOneShot(monsterAttack);
    }
}
