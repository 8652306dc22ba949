/*
 * Plain holder for a snapshot of an hour and minute plus health, hunger and radiation values, set
 * once through the constructor without checks.
 */
using UnityEngine;

public class DestroyedCheckpointDataHolder
{
    public int currentHour;
    public int currentMinute;

    public float currentHealth;
    public float currentHunger;
    public float currentRadiation;

    public DestroyedCheckpointDataHolder(int currentHour, int currentMinute, float currentHealth, float currentHunger, float currentRadiation)
    {
        this.currentHour = currentHour;
        this.currentMinute = currentMinute;
        this.currentHealth = currentHealth;
        this.currentHunger = currentHunger;
        this.currentRadiation = currentRadiation;
    }
}
