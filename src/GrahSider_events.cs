/*
 * Forwards animation events to the linked Grahsider, so animation clips can trigger its jumps,
 * turns and return to walking.
 */
using UnityEngine;

public class GrahSider_events : MonoBehaviour {
    public Grahsider enemy;

    private void ToWalk() {
        enemy.ToWalk();
    }

    private void Elevate() {
        enemy.startJump();
    }

    private void verifyTurn() {
        enemy.verifyTurn();
    }

    private void endTurn() {
        enemy.endTurn();
    }

    private void Flip() {
        enemy.verifyFlip();
    }
}
