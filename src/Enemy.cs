/*
 * Holds the enemy's life and launches its wave attacks. StartAttack picks a wave size from the
 * enemy power bar, while ForceHardAttack always picks the hard one. Both refuse while the player
 * is attacking; otherwise they set EnemyIsAttacking and then empty the enemy bar.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {

    [SerializeField]
    private float life;
    [SerializeField]
    private float attackDamage;
    [SerializeField]
    private DarkWaves darkWaves;
    [SerializeField]
    private Indicator indicator;

    public float Life
    {
        get
        {
            return life;
        }

        set
        {
            life = value;
        }
    }

    public float AttackDamage
    {
        get
        {
            return attackDamage;
        }

        set
        {
            attackDamage = value;
        }
    }

    public void ShowDamage(float damage)
    {
        // There is no lower bound, so life can go below zero, which AttackStateSingleton treats as
        // the end of the game.
        life -= damage;
    }

    public void StartAttack()
    {
        if (AttackStateSingleton.instance.IsAttacking == false)
        {
            AttackStateSingleton.instance.EnemyIsAttacking = true;

            //Comparar la fuerza del enemigo y ver el ataque a lanzar
            if (indicator.EnemyPowerValue() < 4)
            {
                // EnemyPowerValue truncates the fill times ten: 0.5 gives 5 and a medium attack,
                // and a full bar gives 10 and a hard one.
                darkWaves.StartSmallAttack();
            }
            else if (indicator.EnemyPowerValue() >= 4 && indicator.EnemyPowerValue() < 8)
            {
                darkWaves.StartMediumAttack();
            }
            else if (indicator.EnemyPowerValue() >= 8)
            {
                darkWaves.StartHardAttack();
            }

            // Emptied after the choice, so the bar has to refill before the next attack.
            indicator.SetEnemyValueToZero();
        }
    }

    public void ForceHardAttack()
    {
        if(AttackStateSingleton.instance.IsAttacking == false)
        {
            AttackStateSingleton.instance.EnemyIsAttacking = true;

            darkWaves.StartHardAttack();

            indicator.SetEnemyValueToZero();
        }
    }
}
