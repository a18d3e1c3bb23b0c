/*
 * Plays the enemy's wave attack by moving an array of wave sprites up one at a time and then back
 * down. Each public start method mirrors the sprites and runs one of three coroutines. The small
 * one lifts every wave by the same height, while the medium and hard ones add extra height in
 * bands of the index and play the hurt animation on the way. When every wave has risen, the
 * coroutine applies that attack's damage to the main character and starts the matching stop
 * coroutine, which lowers the waves, restores the mirroring and clears EnemyIsAttacking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DarkWaves : MonoBehaviour {

    /// <summary>
    /// Assigned by the first Start to run; later copies leave it unchanged.
    /// </summary>
    public static DarkWaves instance;

    [SerializeField]
    private Transform[] waves;
    /// <summary>
    /// Seconds between moving one wave and the next, so one pass takes waves.Length times this.
    /// </summary>
    [SerializeField]
    private float timeForWaves;
    [SerializeField]
    private MainCharacter mainCharacter;
    [SerializeField]
    private Animator mainCharacterAnim;

    [Header("Small wave")]
    [SerializeField]
    private float smallAttackHeight;
    [SerializeField]
    private float smallDamage;

    [Header("Medium wave")]
    [SerializeField]
    private float mediumAttackHeight;
    [SerializeField]
    private float mediumDamage;

    [Header("Hard wave")]
    [SerializeField]
    private float hardAttackHeight;
    [SerializeField]
    private float hardDamage;

    private bool finishedWaves;
    /// <summary>
    /// Y of the first wave at Start; the medium and hard stops put every wave at this height, so
    /// any wave that started at another height ends at this one.
    /// </summary>
    private float originalHeight;

    /// <summary>
    /// Each attack size has its own counter, shared by that attack and its stop coroutine; the
    /// attack resets it to zero before starting the stop, and the stop resets it again.
    /// </summary>
    private int smallCounter;
    private int mediumCounter;
    private int hardCounter;

    public bool FinishedWaves
    {
        get
        {
            return finishedWaves;
        }

        set
        {
            finishedWaves = value;
        }
    }

    // Use this for initialization
    void Start () {

        if(instance == null)
        {
            instance = this;
        }

        smallCounter = 0;
        mediumCounter = 0;

        // Reads waves[0], so the array must hold at least one wave.
        originalHeight = waves[0].position.y;
	}

    #region Funciones iniciales

    public void StartSmallAttack()
    {
        FlipWaves();
        StartCoroutine( "SmallAttack" );
    }

    public void StartMediumAttack()
    {
        FlipWaves();
        StartCoroutine("MediumAttack");
    }

    public void StartHardAttack()
    {
        FlipWaves();
        StartCoroutine("HardAttack");
    }

    /// <summary>
    /// Mirrors every wave while an attack runs; UnFlipWaves undoes this when the matching stop
    /// coroutine finishes.
    /// </summary>
    private void FlipWaves()
    {
        for(int x=0; x<waves.Length; x++)
        {
            waves[x].GetComponent<SpriteRenderer>().flipX = true;
        }
    }

    private void UnFlipWaves()
    {
        for (int x = 0; x < waves.Length; x++)
        {
            waves[x].GetComponent<SpriteRenderer>().flipX = false;
        }
    }
    #endregion

    #region Corrutinas para el ataque

    IEnumerator SmallAttack()
    {
        MusicManager.instance.StartMosterAttack();

        // Raises wave n in iteration n; with 15 waves and timeForWaves at 0.2, the rise takes 3
        // seconds before damage is applied.
        smallCounter = 0;
        while (true)
        {
            if (smallCounter >= waves.Length)
            {
                // Set as soon as the rise ends, before the waves come back down; the stop
                // coroutine sets it again.
                finishedWaves = true;
                StartCoroutine("StopSmallAttack");

                smallCounter = 0;
                // Damage is applied once per attack, after every wave has risen.
                mainCharacter.ShowDamage(smallDamage);

                StopCoroutine("SmallAttack");
                break;
            }

            Vector3 myPosition = waves[smallCounter].position;
            waves[smallCounter].position = new Vector3(myPosition.x, myPosition.y + smallAttackHeight, myPosition.z);

            yield return new WaitForSeconds(timeForWaves);

            // Checked after the wait for wave 10, so the hurt animation and hit sound play once,
            // and only when there are at least 11 waves.
            if (smallCounter == 10)
            {
                mainCharacterAnim.SetTrigger("damage");
                MusicManager.instance.StartWaveHit();
            }

            smallCounter++;
        }
    }

    IEnumerator StopSmallAttack()
    {
        // Lowers each wave by the same smallAttackHeight it was raised by, so each returns to the
        // height it had before the attack.
        smallCounter = 0;
        while (true)
        {
            if (smallCounter >= waves.Length)
            {
                finishedWaves = true;

                UnFlipWaves();
                // Clearing this only after the last wave is down keeps player attacks and new
                // enemy attacks blocked for the whole rise and fall.
                AttackStateSingleton.instance.EnemyIsAttacking = false;

                StopCoroutine("StopSmallAttack");
                break;
            }

            Vector3 myPosition = waves[smallCounter].position;
            waves[smallCounter].position = new Vector3(myPosition.x, myPosition.y - smallAttackHeight, myPosition.z);

            yield return new WaitForSeconds(timeForWaves);

            smallCounter++;
        }
    }

    IEnumerator MediumAttack()
    {
        MusicManager.instance.StartMosterAttack();

        mediumCounter = 0;
        while (true)
        {
            if (mediumCounter >= waves.Length)
            {
                finishedWaves = true;
                StartCoroutine("StopMediumAttack");

                mediumCounter = 0;
                mainCharacter.ShowDamage(mediumDamage);

                StopCoroutine("MediumAttack");
                break;
            }

            Vector3 myPosition = waves[mediumCounter ].position;
            // Height per index: with mediumAttackHeight at 0.5, waves 0–3 rise 0.5, waves 4–8 rise
            // 0.6, waves 9–12 rise 0.7 and waves from 13 on rise 0.6.
            if(mediumCounter < 4)
            {
                waves[mediumCounter].position = new Vector3(myPosition.x, myPosition.y + mediumAttackHeight, myPosition.z);
            }else if(mediumCounter >= 4 && mediumCounter < 9)
            {
                waves[mediumCounter].position = new Vector3(myPosition.x, myPosition.y + mediumAttackHeight + 0.1f, myPosition.z);
            }
            else if (mediumCounter >= 9 && mediumCounter < 13)
            {
                // Fires in each of the four iterations for indices 9 to 12, before their wait.
                mainCharacterAnim.SetTrigger("damage");
                waves[mediumCounter].position = new Vector3(myPosition.x, myPosition.y + mediumAttackHeight + 0.2f, myPosition.z);
            }
            else if(mediumCounter >= 13)
            {
                waves[mediumCounter].position = new Vector3(myPosition.x, myPosition.y + mediumAttackHeight + 0.1f, myPosition.z);
            }
            yield return new WaitForSeconds(timeForWaves);

            mediumCounter++;
        }
    }

    IEnumerator StopMediumAttack()
    {
        mediumCounter = 0;
        while (true)
        {
            if (mediumCounter >= waves.Length)
            {
                finishedWaves = true;

                UnFlipWaves();

                AttackStateSingleton.instance.EnemyIsAttacking = false;

                StopCoroutine("StopMediumAttack");
                break;
            }

            Vector3 myPosition = waves[mediumCounter].position;
            // Sets y to originalHeight rather than subtracting, because the waves were raised by
            // different amounts.
            waves[mediumCounter].position = new Vector3(myPosition.x, originalHeight, myPosition.z);

            yield return new WaitForSeconds(timeForWaves);

            mediumCounter++;
        }
    }

    IEnumerator HardAttack()
    {
        MusicManager.instance.StartMosterAttack();

        hardCounter = 0;
        while (true)
        {
            if (hardCounter >= waves.Length)
            {
                finishedWaves = true;
                StartCoroutine("StopHardAttack");

                hardCounter = 0;
                // Damage lands once the rise ends, while the waves are still up.
                mainCharacter.ShowDamage(hardDamage);

                StopCoroutine("HardAttack");
                break;
            }

            Vector3 myPosition = waves[hardCounter].position;
            // Same bands as the medium attack with larger extras: with hardAttackHeight at 1, the
            // waves rise 1, 1.2, 1.4 and 1.2.
            if (hardCounter < 4)
            {
                waves[hardCounter].position = new Vector3(myPosition.x, myPosition.y + hardAttackHeight, myPosition.z);
            }
            else if (hardCounter >= 4 && hardCounter < 9)
            {
                waves[hardCounter].position = new Vector3(myPosition.x, myPosition.y + hardAttackHeight + 0.2f, myPosition.z);
            }
            else if (hardCounter >= 9 && hardCounter < 13)
            {
                mainCharacterAnim.SetTrigger("damage");
                waves[hardCounter].position = new Vector3(myPosition.x, myPosition.y + hardAttackHeight + 0.4f, myPosition.z);
            }
            else if (hardCounter >= 13)
            {
                waves[hardCounter].position = new Vector3(myPosition.x, myPosition.y + hardAttackHeight + 0.2f, myPosition.z);
            }
            yield return new WaitForSeconds(timeForWaves);

            hardCounter++;
        }
    }

    IEnumerator StopHardAttack()
    {
        hardCounter = 0;
        while (true)
        {
            if (hardCounter >= waves.Length)
            {
                finishedWaves = true;

                UnFlipWaves();

                AttackStateSingleton.instance.EnemyIsAttacking = false;

                StopCoroutine("StopHardAttack");
                break;
            }

            Vector3 myPosition = waves[hardCounter].position;
            waves[hardCounter].position = new Vector3(myPosition.x, originalHeight, myPosition.z);

            yield return new WaitForSeconds(timeForWaves);

            hardCounter++;
        }
    }

    #endregion
}
