/*
 * Carries players standing on a moving object. On contact, a player becomes a child of this
 * transform and is added to a list. Each frame, players are released again if they are airborne
 * (unless keepParentInJump is set) or, with removeParentInSides, if they are beyond the box's
 * horizontal edges. With setRunning, each player gets setRunning(runRight) when attached and
 * unsetRunning when released, and finish releases everyone.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovingEntity : MonoBehaviour {

	List<BasicPlayer> players;
	public bool keepParentInJump;
	public bool removeParentInSides;
	public bool setRunning;
	public bool runRight;
	BoxCollider2D box;

	void Start () {
		players = new List<BasicPlayer>();
		box = GetComponent<BoxCollider2D>();
	}
	
	// Update is called once per frame
	void Update () {
		if(!keepParentInJump) {
			// i only advances when nothing was removed, so the element that shifts into slot i
			// after RemoveAt is not skipped.
			for(int i = 0;i < players.Count;) {
				if (!players[i].isGrounded()) {
					if (setRunning) {
						players[i].unsetRunning();
					}

					players[i].transform.SetParent(null);
					players.RemoveAt(i);
				}
				else
					i++;
			}
		}


		if(removeParentInSides) {
			for(int i = 0;i < players.Count;) {
				// The box's world x range is this position plus the collider offset, plus or minus
				// half its width.
				if(players[i].transform.position.x < transform.position.x + box.offset.x - box.size.x / 2 ||
					players[i].transform.position.x > transform.position.x + box.offset.x + box.size.x / 2) {
					if (setRunning) { 
						players[i].unsetRunning();
					}

					players[i].transform.SetParent(null);
					players.RemoveAt(i);
				}
				else
					i++;
			}
		}
	}

	void OnCollisionEnter2D(Collision2D col) {
		BasicPlayer player = col.gameObject.GetComponent<BasicPlayer>();
		if (player != null) {
			// Find returns null when there is no match, so a player already on the list is not
			// attached twice.
			if (!players.Find(x => x.gameObject.GetInstanceID() == player.gameObject.GetInstanceID())) {
				if (setRunning) { 
					player.setRunning(runRight);
				}

				col.gameObject.transform.SetParent(transform);
				players.Add(player);
			}
		}

	}

	public void finish() {
		if (setRunning) {
			foreach(BasicPlayer player in players) {
				player.unsetRunning();
			}
		}

		// DetachChildren unparents every child of this transform, not only the listed players.
		transform.DetachChildren();
		players = new List<BasicPlayer>();
	}
}
