/*
 * Forwards Unity's OnTriggerEnter and OnCollisionEnter to one callback each, set at runtime
 * through the two setters. Setting a callback replaces the previous one. Events that arrive while
 * a callback is null are dropped.
 */
using System;
using UnityEngine;

public class ColliderTriggerAction : MonoBehaviour
{
    private System.Action<Collider> actionTrigger;
    private System.Action<Collision> actionCollision;

    private void OnTriggerEnter(Collider other)
    {
        if (actionTrigger != null)
        {
            actionTrigger(other);
        }
    }

    public void SetOnTriggerAction(System.Action<Collider> actionTrigger)
    {
        this.actionTrigger = actionTrigger;
    }

    public void SetOnCollisionAction(System.Action<Collision> actionCollision)
    {
        this.actionCollision = actionCollision;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (actionCollision != null)
        {
            actionCollision(collision);
        }
    }
}
