/*
 * Holds the shared battle flags that the other scripts read and write through the static instance,
 * and ends the match. Each frame Update checks both life values; once one reaches zero or below,
 * it sets the game-over flags and the end text. It then disables itself and runs a coroutine that
 * closes the curtains, hides the bars and freezes time two seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AttackStateSingleton : MonoBehaviour {

    /// <summary>
    /// Set by the first Start to run; a later copy leaves it unchanged, so every caller shares one
    /// set of flags.
    /// </summary>
    public static AttackStateSingleton instance;

    [SerializeField]
    private GameObject finalPanel;
    [SerializeField]
    private Enemy enemy;
    [SerializeField]
    private MainCharacter mainCharacter;
    [SerializeField]
    private Animator[] courtainsAnim;
    [SerializeField]
    private Text initialTxt;
    [SerializeField]
    private GameObject[] lifeBars;
    [SerializeField]
    private GameObject[] powerBars;


    /// <summary>
    /// Player attack in progress; Controller sets it, and Indicator, Enemy and NotesSpawning read
    /// it.
    /// </summary>
    private bool isAttacking;
    /// <summary>
    /// While true, hits and misses may fill the power bars; it starts true and is cleared for the
    /// length of a player attack.
    /// </summary>
    private bool isValidating;
    /// <summary>
    /// Set by Enemy when a wave attack starts and cleared by DarkWaves once the waves are lowered;
    /// while set it blocks player attacks and further enemy attacks.
    /// </summary>
    private bool enemyIsAttacking;
    private bool gameOver;
    private bool characterWon;

    public bool IsAttacking
    {
        get
        {
            return isAttacking;
        }

        set
        {
            isAttacking = value;
        }
    }

    public bool IsValidating
    {
        get
        {
            return isValidating;
        }

        set
        {
            isValidating = value;
        }
    }

    public bool EnemyIsAttacking
    {
        get
        {
            return enemyIsAttacking;
        }

        set
        {
            enemyIsAttacking = value;
        }
    }

    public bool GameOver
    {
        get
        {
            return gameOver;
        }

        set
        {
            gameOver = value;
        }
    }

    public bool CharacterWon
    {
        get
        {
            return characterWon;
        }

        set
        {
            characterWon = value;
        }
    }

    // Use this for initialization
    void Start () {

        if(instance == null)
        {
            instance = this;
        }

        // Notes count toward the power bars from the first frame.
        isValidating = true;
    }
	
	// Update is called once per frame
	void Update () {

        // The enemy check comes first, so if both lives are at or below zero in the same frame,
        // this branch sets the flags.
        if (enemy.Life <= 0)
        {
            characterWon = false;
            gameOver = true;
            initialTxt.text = "Fin del juego";
        }
        else if(mainCharacter.Life <= 0)
        {
            characterWon = true;
            gameOver = true;
            initialTxt.text = "Continuará...";
        }

        if (gameOver)
        {
            // Update stops here so the closing coroutine starts once; the coroutine runs on while
            // the script is disabled.
            enabled = false;
            StartCoroutine("CloseCourtines");
        }
    }

    /// <summary>
    /// Runs once at game over: closes both curtain animators, shows the end text and hides both
    /// life and power bars, then after two seconds of scaled time sets timeScale to zero, which
    /// freezes scaled time.
    /// </summary>
    IEnumerator CloseCourtines()
    {
        courtainsAnim[0].SetTrigger("close");
        courtainsAnim[1].SetTrigger("close");

        initialTxt.gameObject.SetActive(true);

        lifeBars[0].gameObject.SetActive(false);
        lifeBars[1].gameObject.SetActive(false);

        powerBars[0].gameObject.SetActive(false);
        powerBars[1].gameObject.SetActive(false);

        yield return new WaitForSeconds(2.0f);

        Time.timeScale = 0;
    }
}
