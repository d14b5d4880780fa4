using UnityEngine;

/*
 * class which represents a general menu item, with a navegation struct which
 * determines towards which direction the ui cursor has to move if requested
 * onto this object.
 * 
 * it's assume that this item is static up until the first frame
 * */
using Rewired;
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
		
		rePlayer = ReInput.players.GetPlayer(0);
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if(rePlayer.GetAxisRaw("Horizontal") > 0){
			for(int i = 0 ; i< nextMenuItems.Length; ++i){
				if (nextMenuItems[i].button == MenuItemClass.NextButton.RIGHT){
				}
					
			}
		}
			
		if(rePlayer.GetAxisRaw("Horizontal")< 0){
			for(int i = 0 ; i< nextMenuItems.Length; ++i){
				if (nextMenuItems[i].button == MenuItemClass.NextButton.LEFT){
				}

			}
		}
			
		if(rePlayer.GetAxisRaw("Vertical") > 0){
			for(int i = 0 ; i< nextMenuItems.Length; ++i){
				if (nextMenuItems[i].button == MenuItemClass.NextButton.UP){
				}

			}
		}
			
		if(rePlayer.GetAxisRaw("Vertical")< 0){
			for(int i = 0 ; i< nextMenuItems.Length; ++i){
				if (nextMenuItems[i].button == MenuItemClass.NextButton.DOWN){
				}

			}
		}
	}
}
