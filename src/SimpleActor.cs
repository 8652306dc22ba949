/*
 * Drives an Animator from public flags, usually toggled in the inspector. Every FixedUpdate copies
 * the continuous flags into Animator bools and the speed float. The explosion, take and pick flags
 * instead fire a trigger through a coroutine, which clears the flag once its wait ends.
 */
using UnityEngine;

public class SimpleActor : MonoBehaviour {
    public bool explosion;
    public bool walk;
    public bool injuredWalk;
    public bool walkWithItem;
    public bool work;
    public bool take;
    public bool pick;
    public bool looking;
    public bool push;
    public bool spawanie;
    public bool doorOpen;
    public bool soldering;
    [Range(0, 1)]
    public float speedMovement;
    private Animator animator;

    private bool explode;
    private bool _take;
    private bool _pick;

    private void Awake() {
        animator = GetComponent<Animator>();
        // Layer 1 is switched on only once, in Awake; changing spawanie later has no effect.
        if (spawanie) {
            animator.SetLayerWeight(1, 1);
        }
    }

    private void FixedUpdate() {
        // The private guards stay true for the whole coroutine wait. Without them, every fixed
        // step would start another coroutine and fire the trigger again.
        if (explosion && !explode) {
            StartCoroutine(Explode());
        }

        if (take && !_take) {
            StartCoroutine(Take());
        }

        if (pick && !_pick) {
            StartCoroutine(Pick());
        }

        // Injured walking and walking with an item both force "walk" on, whatever the walk flag
        // says.
        if (injuredWalk || walkWithItem) {
            animator.SetBool("walk", true);
        }
        else {
            animator.SetBool("walk", walk);
        }

        animator.SetFloat("speed", speedMovement);
        animator.SetBool("injured", injuredWalk);
        animator.SetBool("item", walkWithItem);
        animator.SetBool("working", work);
        animator.SetBool("looking", looking);
        animator.SetBool("soldering", soldering);
        animator.SetBool("push", push);
        animator.SetBool("doorOpen", doorOpen);
    }

    private System.Collections.IEnumerator Explode() {
        explode = true;
        animator.SetTrigger("explode");
        // The explosion flag stays set for 12 seconds, so setting it again during that time starts
        // nothing.
        yield return new WaitForSeconds(12f);
        explode = false;
        explosion = false;
    }

    private System.Collections.IEnumerator Take() {
        _take = true;
        animator.SetTrigger("take");
        yield return new WaitForSeconds(0.2f);
        _take = false;
        take = false;
    }

    private System.Collections.IEnumerator Pick() {
        _pick = true;
        animator.SetTrigger("pick");
        yield return new WaitForSeconds(0.2f);
        _pick = false;
        pick = false;
    }
}
