using UnityEngine;

/*
 * class which represents a general menu item, with a navegation struct which
 * determines towards which direction the ui cursor has to move if requested
 * onto this object.
 * 
 * it's assume that this item is static up until the first frame
 * */
using Rewired;
using UnityEngine.EventSystems;
public class BasicMenuItem : MonoBehaviour {

	/*(e.g. if the button is left will
	 * depend on right pointing toward other object
	 * */
	[System.Serializable]
	public class MenuItemClass{
		public BasicMenuItem item;
		public enum NextButton{UP, DOWN, LEFT, RIGHT};
		public NextButton button;
	}

	/*the list of objects*/
	public MenuItemClass[] nextMenuItems;

	public Vector2 selectorSize;

	public Rewired.Player rePlayer;

	// Use this for initialization
	void Start () {
		
		// Always reads player 0, so every item answers to the same controller.
		rePlayer = ReInput.players.GetPlayer(0);
	
	}
	
	/// <summary>
	/// Shared by every item, so the one-move-per-frame limit holds across the whole menu; -1
	/// matches no frame.
	/// </summary>
	static int movedInFrame = -1;

	/// <summary>
	/// Moves the UI cursor from this item, when it holds it, onto next; once a frame, so the item
	/// reached does not pass it on in the same frame.
	/// </summary>
	void moveTo(BasicMenuItem next){
		EventSystem events = EventSystem.current;
		if (events == null || events.currentSelectedGameObject != gameObject || movedInFrame == Time.frameCount)
			return;
		movedInFrame = Time.frameCount;
		events.SetSelectedGameObject(next.gameObject);
	}

	// Update is called once per frame
	void Update () {
	
		// Directions are tried right, left, up, down; with diagonal input or duplicate entries,
		// only the first move in a frame succeeds.
		if(rePlayer.GetAxisRaw("Horizontal") > 0){
			for(int i = 0 ; i< nextMenuItems.Length; ++i){
				if (nextMenuItems[i].button == MenuItemClass.NextButton.RIGHT){
					moveTo(nextMenuItems[i].item);
				}
					
			}
		}
			
		if(rePlayer.GetAxisRaw("Horizontal")< 0){
			for(int i = 0 ; i< nextMenuItems.Length; ++i){
				if (nextMenuItems[i].button == MenuItemClass.NextButton.LEFT){
					moveTo(nextMenuItems[i].item);
				}

			}
		}
			
		if(rePlayer.GetAxisRaw("Vertical") > 0){
			for(int i = 0 ; i< nextMenuItems.Length; ++i){
				if (nextMenuItems[i].button == MenuItemClass.NextButton.UP){
					moveTo(nextMenuItems[i].item);
				}

			}
		}
			
		if(rePlayer.GetAxisRaw("Vertical")< 0){
			for(int i = 0 ; i< nextMenuItems.Length; ++i){
				if (nextMenuItems[i].button == MenuItemClass.NextButton.DOWN){
					moveTo(nextMenuItems[i].item);
				}

			}
		}
	}
}
