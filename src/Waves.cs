/*
 * Animates a row of wave transforms in a staggered rise-and-fall for three attack strengths, then
 * reports damage to an enemy. Each public Start method launches a coroutine by name that raises
 * one wave per timeForWaves interval, fires the enemy hit animation and wave-hit sound partway
 * along, and, once every wave is raised, calls enemy.ShowDamage and starts a matching Stop
 * coroutine that lowers the waves one at a time. Each strength has one counter field that its
 * raise and lower coroutines share. finishedWaves becomes true when a raise pass ends and again
 * when the lowering pass ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Waves : MonoBehaviour {

    /// <summary>
    /// Waves move in array order, and the counters index into this array. Start reads element 0, so
    /// the array must not be empty.
    /// </summary>
    [SerializeField]
    Transform[] waves;
    /// <summary>
    /// Seconds to wait after moving each wave. With N waves, one full raise takes about N times
    /// this value.
    /// </summary>
    [SerializeField]
    float timeForWaves;
    [SerializeField]
    Enemy enemy;
    [SerializeField]
    Animator enemyAnimator;
    [Header("Small wave")]
    [SerializeField]
    float smallAttackHeight;
    [SerializeField]
    float smallDamage;
    [Header("Medium wave")]
    [SerializeField]
    float mediumAttackHeight;
    [SerializeField]
    float mediumDamage;
    [Header("Hard wave")]
    [SerializeField]
    float hardAttackHeight;
    [SerializeField]
    float hardDamage;

    /// <summary>
    /// Only the first Waves to run Start is stored here. Later instances leave it pointing at the
    /// first one.
    /// </summary>
    public static Waves instance;

    int smallCounter;
    int mediumCounter;
    int hardCounter;

    /// <summary>
    /// Nothing here sets this back to false, so only callers using the FinishedWaves setter can
    /// clear it.
    /// </summary>
    bool finishedWaves;
    /// <summary>
    /// Read once in Start. Medium and hard lowering snap every wave to this height instead of
    /// undoing each wave's own offset.
    /// </summary>
    float originalHeight;

    public bool FinishedWaves {
        get {
            return finishedWaves;
        }
        set {
            finishedWaves = value;
        }
    }

    private void Start() {
        if (instance == null) {
            instance = this;
        }

        // Initialize
        smallCounter = 0;
        mediumCounter = 0;
        originalHeight = waves[0].position.y;

    }

    /// <summary>
    /// The coroutine is started by its string name so that the StopCoroutine calls inside it can
    /// match that name. Calling this again while a run is active starts a second copy that shares
    /// smallCounter.
    /// </summary>
    public void StartSmallAttack() {
        StartCoroutine("SmallAttack");
    }

    public void StartMediumAttack() {
        StartCoroutine("MediumAttack");
    }

    public void StartHardAttack() {
        StartCoroutine("HardAttack");
    }

    IEnumerator SmallAttack() {

        smallCounter = 0; // Initialize

        while (true) {

            // Stop the loop and deal the damage if the last wave was reaching the position
            if (smallCounter >= waves.Length) {

                finishedWaves = true;

                // StartCoroutine runs StopSmallAttack up to its first yield before returning. So
                // by the next line, smallCounter is already 0 and waves[0] has already been
                // lowered.
                StartCoroutine("StopSmallAttack");

                smallCounter = 0;

                // Apply the damage
                enemy.ShowDamage(smallDamage);

                StopCoroutine("SmallAttack");

                break;
            }

            // Wave movement
            Vector3 myPosition = waves[smallCounter].position;
            waves[smallCounter].position = new Vector3(myPosition.x, myPosition.y + smallAttackHeight, myPosition.z);


            //Enemy reaction
            yield return new WaitForSeconds(timeForWaves);
            // This check comes after the wait, so the hit reaction fires once, after the eleventh
            // wave's interval. With eleven or fewer waves it never fires.
            if(smallCounter == 10) {
                enemyAnimator.SetTrigger("startDamage");
                MusicManager.instance.StartWaveHit();
            }

            smallCounter++;

        }
    }

    IEnumerator StopSmallAttack() {

        smallCounter = 0; // initialize

        while (true) {

            if (smallCounter >= waves.Length) {
                finishedWaves = true;
                StopCoroutine("StopSmallAttack");
                break;
            }

            Vector3 myPosition = waves[smallCounter].position;
            // Small lowering subtracts the same height it added, which returns each wave to its
            // own starting height.
            waves[smallCounter].position = new Vector3(myPosition.x, myPosition.y - smallAttackHeight, myPosition.z);

            yield return new WaitForSeconds(timeForWaves);

            smallCounter++;
        }

    }

    IEnumerator MediumAttack() {

        mediumCounter = 0; // Initialize

        while (true) {

            // Stop the loop and deal the damage if the last wave was reaching the position
            if (mediumCounter >= waves.Length) {

                finishedWaves = true;

                StartCoroutine("StopMediumAttack");

                mediumCounter = 0;

                // Apply the damage
                enemy.ShowDamage(mediumDamage);

                StopCoroutine("MediumAttack");

                break;
            }

            // Wave movement
            Vector3 myPosition = waves[mediumCounter].position;

            // Extra height by index is 0 for 0–3, 0.1 for 4–8, 0.2 for 9–12 and 0.1 for 13 and up,
            // which makes a crest in the middle. For example, with mediumAttackHeight 1, wave 10
            // rises 1.2.
            if (mediumCounter < 4) {
                waves[mediumCounter].position = new Vector3(myPosition.x, myPosition.y + mediumAttackHeight, myPosition.z);
            } else if (mediumCounter >= 4 && mediumCounter < 9) {
                waves[mediumCounter].position = new Vector3(myPosition.x, myPosition.y + mediumAttackHeight + 0.1f, myPosition.z);
            } else if (mediumCounter >= 9 && mediumCounter < 13) {
                // Unlike small, this runs before the wait and on each index from 9 to 12, so the
                // trigger and sound repeat up to four times.
                enemyAnimator.SetTrigger("startDamage");
                MusicManager.instance.StartWaveHit();
                waves[mediumCounter].position = new Vector3(myPosition.x, myPosition.y + mediumAttackHeight + 0.2f, myPosition.z);
            } else if (mediumCounter >= 13) {
                waves[mediumCounter].position = new Vector3(myPosition.x, myPosition.y + mediumAttackHeight + 0.1f, myPosition.z);
            }

            yield return new WaitForSeconds(timeForWaves);

            mediumCounter++;
        }

    }

    IEnumerator StopMediumAttack() {

        mediumCounter = 0; // initialize

        while (true) {

            if (mediumCounter >= waves.Length) {
                finishedWaves = true;
                StopCoroutine("StopMediumAttack");
                break;
            }

            Vector3 myPosition = waves[mediumCounter].position;
            // Only y is replaced, and with a fixed height, so a lowered wave ends level with
            // waves[0]'s starting height whatever offset it rose by.
            waves[mediumCounter].position = new Vector3(myPosition.x, originalHeight, myPosition.z);

            yield return new WaitForSeconds(timeForWaves);

            mediumCounter++;
        }

    }

    IEnumerator HardAttack() {

        hardCounter = 0; // Initialize

        while (true) {

            // Stop the loop and deal the damage if the last wave was reaching the position
            if (hardCounter >= waves.Length) {

                finishedWaves = true;

                StartCoroutine("StopHardAttack");

                hardCounter = 0;

                // Apply the damage
                enemy.ShowDamage(hardDamage);

                StopCoroutine("HardAttack");

                break;
            }

            // Wave movement
            Vector3 myPosition = waves[hardCounter].position;

            // Hard uses the same index bands as medium but doubles the extra offsets to 0.2 and
            // 0.4.
            if (hardCounter < 4) {
                waves[hardCounter].position = new Vector3(myPosition.x, myPosition.y + hardAttackHeight, myPosition.z);
            } else if (hardCounter >= 4 && hardCounter < 9) {
                waves[hardCounter].position = new Vector3(myPosition.x, myPosition.y + hardAttackHeight + 0.2f, myPosition.z);
            } else if (hardCounter >= 9 && hardCounter < 13) {
                enemyAnimator.SetTrigger("startDamage");
                MusicManager.instance.StartWaveHit();
                waves[hardCounter].position = new Vector3(myPosition.x, myPosition.y + hardAttackHeight + 0.4f, myPosition.z);
            } else if (hardCounter >= 13) {
                waves[hardCounter].position = new Vector3(myPosition.x, myPosition.y + hardAttackHeight + 0.2f, myPosition.z);
            }

            yield return new WaitForSeconds(timeForWaves);

            hardCounter++;
        }

    }

    IEnumerator StopHardAttack() {

        hardCounter = 0; // initialize

        while (true) {

            if (hardCounter >= waves.Length) {
                finishedWaves = true;
                StopCoroutine("StopHardAttack");
                break;
            }

            Vector3 myPosition = waves[hardCounter].position;
            // As with medium lowering, every wave snaps back to the shared originalHeight.
            waves[hardCounter].position = new Vector3(myPosition.x, originalHeight, myPosition.z);

            yield return new WaitForSeconds(timeForWaves);

            hardCounter++;
        }

    }

}
