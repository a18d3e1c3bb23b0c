/*
 * Counts hits and misses of falling notes into two power bars and turns them into attack strength.
 * Each frame a ray from this object along world forward looks for a note; a hit returns the note
 * to its pool and, while validating, adds a tenth to the player's bar. MissedNotes adds a tenth to
 * the enemy bar and may start an enemy attack. The value methods read each bar as a whole number
 * from 0 to 10.
 */
using UnityEngine;
using UnityEngine.UI;

public class Indicator : MonoBehaviour {

    [SerializeField]
    private float distanceToCheck;
    [SerializeField]
    private LayerMask layerMask;
    [SerializeField]
    private Image powerBar;
    [SerializeField]
    private Image powerBarEnemy;
    /// <summary>
    /// Compared with the player bar times ten, so 5 means the fill must exceed 0.5.
    /// </summary>
    [SerializeField]
    private float minimumPowerToAttack;
    [SerializeField]
    private NotesSpawning notesSpawning;
    [SerializeField]
    private Enemy enemy;

    [SerializeField]
    private Image[] characterShells;
    [SerializeField]
    private Image[] enemyShells;

    private RaycastHit hit;
    /// <summary>
    /// Keeps one note from counting twice: it stays true until a frame whose ray hits nothing.
    /// </summary>
    private bool isComparing;
	
	// Update is called once per frame
	void Update () {

        Debug.DrawRay(transform.position, Vector3.forward * distanceToCheck, Color.red);

        if (Physics.Raycast(transform.position, Vector3.forward, out hit, distanceToCheck, layerMask))
        {
            GameObject musicNote = hit.collider.gameObject;

            if (hit.collider.CompareTag("MusicNote") && isComparing == false)
            {
                // The note is removed whether or not the hit counts, so notes caught during an
                // attack are simply cleared.
                musicNote.GetComponent<MusicNote>().DestroyNote();

                isComparing = true;

                if(AttackStateSingleton.instance.IsAttacking == false && AttackStateSingleton.instance.IsValidating == true)
                {
                    powerBar.fillAmount += 0.1f;
                }
            }
        }
        else
        {
            isComparing = false;
        }
    }

    public void MissedNotes()
    {
        if (AttackStateSingleton.instance.IsAttacking == false && AttackStateSingleton.instance.IsValidating == true)
        {
            powerBarEnemy.fillAmount += 0.1f;

            // A bar value above 4 means at least five misses since the bar was last emptied; no
            // enemy attack starts while one is already running.
            if((powerBarEnemy.fillAmount * 10) > 4 && AttackStateSingleton.instance.EnemyIsAttacking == false)
            {
                // A full bar always forces a hard attack.
                if ((powerBarEnemy.fillAmount * 10) == 10)
                {
                    enemy.ForceHardAttack();
                }
                else
                {
                    // Integer Range excludes the maximum, so this is a one-in-two chance per miss.
                    if (Random.Range(0, 2) == 1)
                    {
                        enemy.StartAttack();
                    }
                }
            }
        }
    }

    public bool CanAttack()
    {
        if((powerBar.fillAmount * 10) > minimumPowerToAttack && AttackStateSingleton.instance.EnemyIsAttacking == false)
        {
            return true;
        }

        return false;
    }

    public int PowerValue()
    {
        // Truncates, so a fill of 0.79 gives 7.
        return (int)(powerBar.fillAmount * 10);
    }

    public void SetValueToZero()
    {
        powerBar.fillAmount = 0;
    }

    public int EnemyPowerValue()
    {
        return (int)(powerBarEnemy.fillAmount * 10);
    }

    public void SetEnemyValueToZero()
    {
        powerBarEnemy.fillAmount = 0;
    }
}
