/*
 * Stores the main character's life and lowers it by the amount DarkWaves passes when a wave attack
 * lands; the value is not clamped, so it can fall below zero.
 */
using UnityEngine;

public class MainCharacter : MonoBehaviour {

    [SerializeField]
    private float life;
    [SerializeField]
    private float damage;
    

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

    public float Damage
    {
        get
        {
            return damage;
        }

        set
        {
            damage = value;
        }
    }

    public void ShowDamage(float damage)
    {
        life -= damage;
    }
}
