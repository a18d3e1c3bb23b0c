/*
 * Drives the match timeline. Pressing Space opens the curtains and, two seconds later, shows the
 * life bars and starts the clock. From then on, each frame advances a timer, starts the music
 * once, spawns the next scheduled note and maps both lives onto the life bars. Notes come from the
 * MusicNotesPool on the same object and appear at a random spawn point, hidden while the player is
 * attacking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotesSpawning : MonoBehaviour {

    [SerializeField]
    private GameObject musicNote;
    /// <summary>
    /// Spawn times in seconds from the start, in ascending order, since only the entry at counter
    /// is checked.
    /// </summary>
    [SerializeField]
    private float[] secondsToSpawn;
    [SerializeField]
    private GameObject[] spawningObjects;
    /// <summary>
    /// Each note spawns this many seconds before its listed time.
    /// </summary>
    [SerializeField]
    private float timeDelay;
    [SerializeField]
    private MusicManager musicManager;
    [SerializeField]
    private GameObject initialText;
    [SerializeField]
    private GameObject[] courtains;
    [SerializeField]
    private Image[] lifeBars;
    [SerializeField]
    private Enemy enemy;
    [SerializeField]
    private MainCharacter mainCharacter;

    private MusicNotesPool musicNotesPool;
    private int counter;
    private bool hasStarted;
    private bool isSpawning;
    private float timer;
    private bool isPlayingMusic;
    private bool startGame;

	// Use this for initialization
	void Start () {

        musicNotesPool = GetComponent<MusicNotesPool>();

        counter = 0;
        timer = 0;

        // Caps the frame rate at 30, which also bounds how often notes can spawn, since at most
        // one spawns per frame.
        Application.targetFrameRate = 30;
	}
	
	// Update is called once per frame
	void Update () {

        if (hasStarted)
        {
            timer += Time.deltaTime;

            //Comenzar la música y olas de fondo
            if (isPlayingMusic == false)
            {
                isPlayingMusic = true;
                PlayMusic();
            }

            // At most one note spawns per frame: with secondsToSpawn[3] at 5 and timeDelay at 1.5,
            // the fourth note spawns on the first frame where timer reaches 3.5.
            if(counter < secondsToSpawn.Length && (timer >= secondsToSpawn[counter] - timeDelay) && !isSpawning)
            {
                isSpawning = true;
                Spawn();
                // Advances even when the pool was empty, so that note is dropped rather than
                // retried.
                counter++;
            }


            //Las olas de fondo también son la barra de vida entonces..
            lifeBars[0].fillAmount = mainCharacter.Life / 100;
            // Lives are read against a scale of 100, so a life of 75 fills its bar to 0.75.
            lifeBars[1].fillAmount = enemy.Life / 100;
        }

        // startGame lets Space work only once; hasStarted is set later, when OpenCourtains
        // finishes.
        if(Input.GetKeyDown(KeyCode.Space) && startGame == false)
        {
            startGame = true;

            StartCoroutine("OpenCourtains");
        }
    }

    private void Spawn()
    {
        GameObject musicNote = musicNotesPool.GetMusicNote();

        if (musicNote != null)
        {
            // Integer Random.Range excludes the maximum, so every spawn point can be picked.
            musicNote.transform.position = spawningObjects[Random.Range(0, spawningObjects.Length)].transform.position;

            SpriteRenderer sprite = musicNote.GetComponentInChildren<SpriteRenderer>();

            // Hides notes spawned during a player attack, matching the notes Controller hid when
            // the attack began.
            if (AttackStateSingleton.instance.IsAttacking)
            {
                sprite.enabled = false;
            }
            else
            {
                sprite.enabled = true;
            }

            musicNote.SetActive(true);
        }

        isSpawning = false;
    }

    private void PlayMusic()
    {
        MusicManager.instance.StartMusic();
        MusicManager.instance.StartWaveBg();
    }

    public void StartGame()
    {
        hasStarted = true;
    }

    public void PrintTime()
    {
        Debug.Log(timer);
    }

    IEnumerator OpenCourtains()
    {
        courtains[0].GetComponent<Animator>().enabled = true;
        courtains[1].GetComponent<Animator>().enabled = true;
        initialText.SetActive(false);

        // The clock and spawning start only after this two-second wait, so the first note time
        // counts from there.
        yield return new WaitForSeconds(2.0f);

        lifeBars[0].gameObject.SetActive(true);
        lifeBars[1].gameObject.SetActive(true);

        hasStarted = true;
    }
}
