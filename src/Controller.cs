/*
 * Reads player input to move a marker between fixed positions and to launch the player's attack.
 * Up and Down move the indicator one section per press. Attack, when the Indicator allows it,
 * hides the notes, picks a small, medium or hard wave from the power bar, empties the bar and
 * waits until the waves report they have finished. After a further delay it turns validation back
 * on, shows the notes again and allows the next attack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Controller : MonoBehaviour {

    [SerializeField]
    private Transform indicatorTransform;
    [SerializeField]
    private Transform[] validatorSections;
    /// <summary>
    /// Index into validatorSections; it is serialized, so the inspector sets the starting section
    /// and it must lie within the array.
    /// </summary>
    [SerializeField]
    private int currentSection;
    [SerializeField]
    private NotesSpawning notesSpawning;
    [SerializeField]
    private float timeForValidateAgain;

    /// <summary>
    /// Latch flags so a held key moves the indicator only once; they clear only when the axis reads
    /// exactly zero.
    /// </summary>
    private bool isUp;
    private bool isDown;

    /// <summary>
    /// Local guard that stays true from a successful StartAttack until ValidateAgain ends, so a
    /// held Attack key cannot start a second attack.
    /// </summary>
    private bool isAttacking = false;
    private Indicator indicator;

    // Use this for initialization
    void Start () {

        indicator = GetComponentInChildren<Indicator>();

        indicatorTransform.position = validatorSections[currentSection].position;
	}
	
	// Update is called once per frame
	void Update () {

        //Up controller
        if (Input.GetAxisRaw("Up") == 1 && isUp == false)
        {
            isUp = true;
            MoveUpAndDown(true);
        }
        else if(Input.GetAxisRaw("Up") == 0)
        {
            isUp = false;
        }

        //Down controller
        if (Input.GetAxisRaw("Down") == 1 && isDown == false)
        {
            isDown = true;
            MoveUpAndDown(false);
        }
        else if(Input.GetAxisRaw("Down") == 0)
        {
            isDown = false;
        }


        //Attack controller
        if(Input.GetAxisRaw("Attack") == 1f && isAttacking == false)
        {
            StartAttack();
        }
    }

    /// <summary>
    /// Moves the index by one, clamped to 0..Length-1, so a press at either end does nothing; Up
    /// moves toward index 0.
    /// </summary>
    private void MoveUpAndDown(bool up)
    {
        if (up)
        {
            if(currentSection > 0)
            {
                currentSection--;
                indicatorTransform.position = validatorSections[currentSection].position;
            }

        }
        else
        {
            if(currentSection < validatorSections.Length - 1)
            {
                currentSection++;
                indicatorTransform.position = validatorSections[currentSection].position;
            }

        }
    }

    private void StartAttack()
    {

        // CanAttack needs the power bar above minimumPowerToAttack and no enemy attack under way.
        if (indicator.CanAttack())
        {
            isAttacking = true;
            AttackStateSingleton.instance.IsAttacking = true;
            // Clearing IsValidating stops Indicator from filling either power bar while the attack
            // plays.
            AttackStateSingleton.instance.IsValidating = false;

            // Only active children are returned, so inactive pooled notes stay as they are; notes
            // spawned later are hidden by NotesSpawning while IsAttacking is true.
            SpriteRenderer[] sprites = notesSpawning.GetComponentsInChildren<SpriteRenderer>();

            foreach(SpriteRenderer sprite in sprites)
            {
                sprite.enabled = false;
            }

            StartCoroutine("AttackPhase");
        }
    }

    IEnumerator AttackPhase()
    {
        // Cleared first so that a true left over from an earlier attack does not end the wait
        // below at once.
        Waves.instance.FinishedWaves = false;
        MusicManager.instance.StartMermaidAttack();

        //Fase de comparar la fuerza del indicador con el número de notas musicales que aciertes
        if (indicator.PowerValue() < 4)
        {
            // PowerValue truncates the fill times ten: 0.35 gives 3 and a small attack, 0.65 gives
            // 6 and a medium one, and 0.8 or more gives a hard one.
            Waves.instance.StartSmallAttack();
        }
        else if (indicator.PowerValue() >= 4 && indicator.PowerValue() < 8)
        {
            Waves.instance.StartMediumAttack();
        }
        else if (indicator.PowerValue() >= 8)
        {
            Waves.instance.StartHardAttack();
        }

        // The bar is emptied after the choice, so the next attack must be charged from zero.
        indicator.SetValueToZero();

        bool conditionToContinue = false;
        // Polls once per frame until Waves reports that the attack has finished.
        while (!conditionToContinue)
        {
            yield return new WaitForEndOfFrame();

            if (Waves.instance.FinishedWaves == true)
            {
                conditionToContinue = true;
            }
        }

        // IsValidating stays false until ValidateAgain runs, so for timeForValidateAgain seconds
        // neither bar fills.
        AttackStateSingleton.instance.IsAttacking = false;


        StartCoroutine("ValidateAgain");
    }

    IEnumerator ValidateAgain()
    {
        // Waits in scaled time, so once game over sets timeScale to zero this wait does not end.
        yield return new WaitForSeconds(timeForValidateAgain);

        AttackStateSingleton.instance.IsValidating = true;

        //Las notas vuelven a aparecer
        SpriteRenderer[] sprites = notesSpawning.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer sprite in sprites)
        {
            sprite.enabled = true;
        }

        // This is the last step, so the Attack key works again only after the notes are visible.
        isAttacking = false;
    }
}
