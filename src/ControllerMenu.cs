/*
 * A Unity menu that binds game controllers to up to four Rewired players and rebinds each player's
 * joystick buttons and movement for a fixed set of actions. The currentAction delegate holds the
 * active state method, and Update calls it once per frame. Each act method handles input and moves
 * to the next state through a start or back method, which sets colors and the cursor first. The
 * cursor, deltaTime and deltaAxis fields are shared by the cursor movers, the blink coloring and
 * the assign states, so their meaning depends on the active state. Timing uses
 * Time.realtimeSinceStartup, so the menu still runs while Time.timeScale is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;

public class ControllerMenu : MonoBehaviour {

	/*-----------------------------------------------------*/
	//TYPES
	/*-----------------------------------------------------*/
	[Serializable]
	public struct ButtonImages{
		/// <summary>
		/// Sprites shown for bound elements; none fills any empty slot in setImages.
		/// </summary>
		public Sprite a,b,x,y,ls,rs,lt,rt;
		public Sprite start, back, lStick, rStick,cross, none;
	};

	[Serializable]
	public struct ScreenControls{
		public Text playerControl;
		/// <summary>
		/// Each array needs at least three Images, because setImages writes indices 0 to 2.
		/// </summary>
		public Image[] jump, shoot, dash, special, box, pause, weapon1, weapon2, movement;
	};

	/// <summary>
	/// Each state is a parameterless method that Update invokes through currentAction.
	/// </summary>
	private delegate void State();

	List <string> buttonsName = new List<string> (new string[] {"A","X","B","Y","Left Trigger","Right Trigger","Left Shoulder","Right Shoulder", "Start", "Back"});
	List <string> axisName = new List<string> (new string[] {"Left Stick","Right Stick","D-Pad"});

	/*-----------------------------------------------------*/
	//UI ELEMENTS
	/*-----------------------------------------------------*/
	[Header ("Texts in screen")]
	public Text[] menues;
	/// <summary>
	/// Indexed by player row 0 to 3; updateControllersMenu writes four entries, and Colorizer
	/// blinks the entry at the cursor together with playersID.
	/// </summary>
	public Text[] controllersID;
	public Text[] playersID;
	public Text PlayerActionText;
	/// <summary>
	/// Indexed by the button-menu cursor: 0 to 7 are button actions and 8 is movement.
	/// </summary>
	public Text[] actionsName;
	public Text pressAnyButton;
	/// <summary>
	/// Turned on only by justShow.
	/// </summary>
	public Text[] justShowingText;

	[Header ("Containers")]
	public GameObject[] MenuesContainers;
	
	[Header ("Objects containers")]
	public ButtonImages buttonImages;
	public ScreenControls screenControls;

	/*-----------------------------------------------------*/
	//VARIABLES & OTHERS
	/*-----------------------------------------------------*/
	[Header ("Cursor")]
	public float blinkTime;
	/// <summary>
	/// How long a stick must be held before the cursor auto-repeats; see canChangeOption.
	/// </summary>
	public float cursorTime;
	public Color selectedColor, unselectedColor;

	private int cursor;				//Used to store the position of the pointer
	/// <summary>
	/// Compares the delegate's method name, so renaming actSupMenu changes this result.
	/// </summary>
	public bool isInSupMenu{
		get {return currentAction.Method.Name == "actSupMenu";}
	}
	private int selectedPlayer;
	/// <summary>
	/// Real seconds since the last frame; canChangeOption adds it to deltaAxis.
	/// </summary>
	private float 	realDeltaTime;
	/// <summary>
	/// deltaTime is the blink clock and restarts when the cursor moves; deltaAxis is how long the
	/// stick has been held; savedTime is the real time at the end of the last Update.
	/// </summary>
	private float 	deltaTime,		//Used to control the blink time
					deltaAxis,
					savedTime;

	[Header ("Other")]
	public bool canExit;
	public GameObject prevMenu;
	private State currentAction;			//Current state


	/*-----------------------------------------------------*/
	//START
	/*-----------------------------------------------------*/
	void Start(){
		currentAction = actSupMenu;
		pressAnyButton.enabled = false;
	}
	
	
	void Update () {
		// Time is added before the state runs, so the state sees this frame's elapsed time;
		// savedTime is stored afterwards for the next frame.
		deltaTime +=  Time.realtimeSinceStartup - savedTime;
		realDeltaTime = Time.realtimeSinceStartup - savedTime;
		currentAction();
		savedTime = Time.realtimeSinceStartup;
	}


	/*-----------------------------------------------------*/
	//STATE ACTIONS
	/*-----------------------------------------------------*/
	void actSupMenu(){
		//Move cursor
		moveCursor (menues.Length, false);
		// Colorizer also wraps deltaTime, which keeps the blink running in the top menu.
		Colorizer (menues);
		for (int i = 0; i < MenuesContainers.Length; i++) {
			if(MenuesContainers[i] != null){
				MenuesContainers[i].SetActive(cursor == i);
			}
		}
		// Cursor 0 is the controller-assignment page and 1 is the button page; each keeps its
		// labels live while it is previewed.
		if (cursor == 0) {
			updateControllersMenu();
		}else if(cursor ==1){
			updateButtonsMenu();
		}

		//States change
		if (getButtonDown ("Accept")) {
			if (cursor == 0) {
				currentAction = startAssignMenu;
			}else if(cursor == 1){
				currentAction = startButtonsMenu;
			}
		} else if(canExit && getButtonDown("Cancel")){
			// Closing resets the cursor so the menu reopens on its first entry; with no previous
			// menu to return to, the game is unpaused.
			transform.parent.gameObject.SetActive(false);
			cursor = 0;
			if(prevMenu != null){
				prevMenu.SetActive(true);
			}else{
				GameManager.gManager.paused = false;
				Time.timeScale = 1;
			}		
		}
	}

	//ASSIGN MENU

	void startAssignMenu(){
		// The chosen top entry stays lit while the player rows take the cursor, starting at player
		// 1.
		menues [0].color = selectedColor;
		menues [1].color = unselectedColor;
		currentAction = actAssignMenu;
		cursor = 0;
	}

	/// <summary>
	/// Unlike startAssignMenu, this keeps the cursor, so the same player row stays selected after
	/// an assignment.
	/// </summary>
	void backToAssignMenu(){
		menues [0].color = selectedColor;
		menues [1].color = unselectedColor;
		currentAction = actAssignMenu;
	}

	void actAssignMenu(){
		updateControllersMenu ();
		//Move cursor
		moveCursor (4, true);
		Colorizer (controllersID, playersID);
		//States change
		if (getButtonDown ("Accept")) {
			currentAction = startAssigment;
		} else if (getButtonDown ("Cancel")) {
			cursor = 0;
			// Sets every row back to selectedColor when leaving, so no row is left dimmed by the
			// blink.
			ColorizeAll (controllersID, playersID);
			currentAction = actSupMenu;
		}
	}

	void startAssigment(){
		// Restarting the clock makes the dot animation begin with no dots.
		deltaTime = 0;
		Colorizer (controllersID, playersID);
		currentAction = assinging;
		pressAnyButton.enabled = true;
		controllersID [cursor].text = "ASSIGNING";
	}

	void assinging(){
		//Blinking
		if (deltaTime >= blinkTime) {
			// Keeps deltaTime in [0, blinkTime), so the dot count below stays from 0 to 3.
			deltaTime %= blinkTime;
		}
		// The dot count is floor(deltaTime / blinkTime * 4). For example, blinkTime 1 and
		// deltaTime 0.6 give 2 dots: "ASSIGNING..".
		controllersID[cursor].text = "ASSIGNING" + "....".Substring (0,(int)(deltaTime / blinkTime * 4));
		//Picks input
		Controller controllerUsed = getControllerUsed ();
		if(controllerUsed != null){
			// Works as a toggle: a press on a controller the player already owns removes it, and
			// otherwise adds it.
			if(ReInput.players.GetPlayer(cursor).controllers.ContainsController(controllerUsed)){
				ReInput.players.GetPlayer(cursor).controllers.RemoveController(controllerUsed);
			}else{
				ReInput.players.GetPlayer(cursor).controllers.AddController(controllerUsed, true);
			}
			pressAnyButton.enabled = false;
			// The next frame restores colors and returns to the row list; updateControllersMenu
			// then replaces the "ASSIGNING" text.
			currentAction = backToAssignMenu;
		}
	}


	//BUTTONS MENU
	void startButtonsMenu(){
		menues[0].color = unselectedColor;
		menues[1].color = selectedColor;
		currentAction = actButtonMenu;
		// -1 is the player-selector row shown by PlayerActionText, above action items 0 to 8.
		cursor = -1;
	}

	void backToButtonsMenu(){
		menues[0].color = unselectedColor;
		menues[1].color = selectedColor;
		// Refreshes the images right away, so the new binding shows before the next state runs.
		updateButtonsMenu ();
		currentAction = actButtonMenu;
	}

	void actButtonMenu(){
		updateButtonsMenu();

		//Move cursor
		moveCursor2 ();
		Colorizer (actionsName);

		// PlayerActionText is not in any Colorizer array, so its blink is done here with the same
		// half-cycle rule.
		if (cursor == -1) {
			if(deltaTime < blinkTime/2){
				PlayerActionText.color = selectedColor;
			}else{
				PlayerActionText.color = unselectedColor;
			}
			
		}else{
			PlayerActionText.color = selectedColor;
		}
		//Select next player
		if(cursor == -1 && getButtonDown("Accept")){
			// Cycles through players 0 to 3, with 3 wrapping back to 0.
			selectedPlayer = (selectedPlayer + 1) % 4;
		} else if(cursor != -1 && ReInput.players.GetPlayer(selectedPlayer).GetButtonDown("Accept")){
			currentAction = startButtonAssign;
		}else if(getButtonDown("Cancel")){
			// The top menu comes back with the button page highlighted.
			cursor = 1;
			ColorizeAll (actionsName,new Text[]{PlayerActionText});
			currentAction = actSupMenu;
		}

	}

	void startButtonAssign(){
		// Restarts the clock so the dot animation on the action label starts empty.
		deltaTime = 0;
		Colorizer (actionsName);
		currentAction = actButtonAssign;
	}

	void actButtonAssign(){
		//Blinking
		if (deltaTime >= blinkTime) {
			deltaTime %= blinkTime;
		}
		
		// Existing dots are stripped before new ones are added, so the label must not contain '.'
		// itself.
		actionsName [cursor].text = actionsName [cursor].text.Replace (".",string.Empty) + "....".Substring (0,(int)(deltaTime / blinkTime * 4));

		//Picks input
		Controller controllerUsed = ReInput.players.GetPlayer(selectedPlayer).controllers.GetController(ControllerType.Joystick,0);
		if(controllerUsed == null){
			currentAction = backToButtonsMenu;
			actionsName [cursor].text = actionsName [cursor].text.Replace (".", string.Empty);
			return;
		}

		List<ControllerPollingInfo> dataToAssign;
		//buttons from 1 to 8
		if(cursor < 8){
			dataToAssign = new List<ControllerPollingInfo> (ReInput.players.GetPlayer(selectedPlayer).controllers.polling.PollControllerForAllButtonsDown(ControllerType.Joystick,0));
			if(dataToAssign.Count == 0){
				return;
			}
		}else{
			// For movement, axes are polled first. If none moved, or the first is element 4 or 5,
			// only button elements 16 to 19 are accepted; anything else keeps the state waiting.
			dataToAssign = new List<ControllerPollingInfo> (ReInput.players.GetPlayer(selectedPlayer).controllers.polling.PollControllerForAllAxes(ControllerType.Joystick,0));
			if(dataToAssign.Count == 0 || dataToAssign[0].elementIdentifierId == 4 || dataToAssign[0].elementIdentifierId == 5){
				dataToAssign = new List<ControllerPollingInfo> (ReInput.players.GetPlayer(selectedPlayer).controllers.polling.PollControllerForAllButtonsDown(ControllerType.Joystick,0));
				if(dataToAssign.Count == 0){
					return;
				}else if(dataToAssign[0].elementIdentifierId != 16 && dataToAssign[0].elementIdentifierId != 17 && dataToAssign[0].elementIdentifierId != 18 && dataToAssign[0].elementIdentifierId != 19 ){
					return;
				}
			}
		}

		// These action names must match the Rewired action names and the ones updateButtonsMenu
		// reads, including "Granade".
		switch (cursor) {
			case 0:
				assignButon(dataToAssign[0].elementIdentifierId, "Jump");
				break;
			case 1:
				assignButon(dataToAssign[0].elementIdentifierId, "Shoot");
				break;
			case 2:
				assignButon(dataToAssign[0].elementIdentifierId, "Dash");
				break;
			case 3:
				assignButon(dataToAssign[0].elementIdentifierId, "Granade");
				break;
			case 4:
				assignButon(dataToAssign[0].elementIdentifierId, "Box");
				break;
			case 5:
				assignButon(dataToAssign[0].elementIdentifierId, "Pause");
				break;
			case 6:
				assignButon(dataToAssign[0].elementIdentifierId, "Weapon1");
				break;
			case 7:
				assignButon(dataToAssign[0].elementIdentifierId, "Weapon2");
				break;
			case 8:
				// Moving either element of a pair binds both of its axes, one to Horizontal and
				// one to Vertical. Each assignAxis call toggles, so doing it again unbinds the
				// pair.
				if(dataToAssign[0].elementIdentifierId == 0 || dataToAssign[0].elementIdentifierId == 1){
					assignAxis(0, dataToAssign[0].elementIdentifierName, "Horizontal");
					assignAxis(1, dataToAssign[0].elementIdentifierName, "Vertical");
				}else if(dataToAssign[0].elementIdentifierId == 2 || dataToAssign[0].elementIdentifierId == 3){
					assignAxis(2, dataToAssign[0].elementIdentifierName, "Horizontal");
					assignAxis(3, dataToAssign[0].elementIdentifierName, "Vertical");
				}else if(dataToAssign[0].elementIdentifierId == 16 || dataToAssign[0].elementIdentifierId == 17 || dataToAssign[0].elementIdentifierId == 18 || dataToAssign[0].elementIdentifierId == 19){
					// The first id of each pair is bound to the positive pole and the second to
					// the negative pole.
					assignButon(17, 19, "Horizontal");
					assignButon(16, 18, "Vertical");
				}
				break;
		}
		// Removes the blink dots so the plain label is shown again.
		actionsName [cursor].text = actionsName [cursor].text.Replace (".", string.Empty);
		currentAction = backToButtonsMenu;
	}

	/// <summary>
	/// Works as a toggle on the player's joystick map with category 0 and layout 0. A bound element
	/// is removed; an unbound one is added only while the action has fewer than 3 button maps,
	/// matching the three icon slots. For example, with Jump on A and X, pressing B adds it,
	/// pressing Y then does nothing, and pressing A removes A.
	/// </summary>
	void assignButon(int identifier, string action){
		int idToRemove = -1;
		int elementsCount = 0;
		Controller controllerUsed = ReInput.players.GetPlayer(selectedPlayer).controllers.Joysticks [0];
		IEnumerable maps = ReInput.players.GetPlayer(selectedPlayer).controllers.maps.GetMap(ControllerType.Joystick,controllerUsed.id,0,0).GetButtonMapsWithAction (action);
		if (maps != null) {
			foreach (ActionElementMap map in maps) {
				elementsCount ++;
				if(map.elementIdentifierId == identifier){
					idToRemove = map.id;
				}
			}
		}
		if (idToRemove != -1) {
			ReInput.players.GetPlayer (selectedPlayer).controllers.maps.GetMap (ControllerType.Joystick, controllerUsed.id, 0, 0).DeleteElementMap (idToRemove);
		}else if(elementsCount < 3){
			ReInput.players.GetPlayer (selectedPlayer).controllers.maps.GetMap (ControllerType.Joystick, controllerUsed.id, 0, 0).ReplaceOrCreateElementMap(ElementAssignment.ButtonAssignment(identifier, ReInput.mapping.GetAction(action).id,Pole.Positive));
		}
	}

	/// <summary>
	/// Toggles two buttons as one positive/negative pair. Both are removed only if both are bound,
	/// and both are added only if neither is bound and the action has fewer than 6 element maps. If
	/// just one is bound, nothing changes.
	/// </summary>
	void assignButon(int identifier, int identifier2, string action){
		int idToRemove = -1;
		int idToRemove2 = -1;
		int elementsCount = 0;
		Controller controllerUsed = ReInput.players.GetPlayer(selectedPlayer).controllers.Joysticks [0];
		IEnumerable maps = ReInput.players.GetPlayer(selectedPlayer).controllers.maps.GetMap(ControllerType.Joystick,controllerUsed.id,0,0).GetElementMapsWithAction (action);
		if (maps != null) {
			foreach (ActionElementMap map in maps) {
				elementsCount ++;
				if(map.elementIdentifierId == identifier){
					idToRemove = map.id;
				}
				if(map.elementIdentifierId == identifier2){
					idToRemove2 = map.id;
				}
			}
		}
		if (idToRemove != -1 && idToRemove2 !=-1) {
			ReInput.players.GetPlayer (selectedPlayer).controllers.maps.GetMap (ControllerType.Joystick, controllerUsed.id, 0, 0).DeleteElementMap (idToRemove);
			ReInput.players.GetPlayer (selectedPlayer).controllers.maps.GetMap (ControllerType.Joystick, controllerUsed.id, 0, 0).DeleteElementMap (idToRemove2);
		}else if(idToRemove == -1 && idToRemove2 == -1 && elementsCount < 6){
			ReInput.players.GetPlayer (selectedPlayer).controllers.maps.GetMap (ControllerType.Joystick, controllerUsed.id, 0, 0).ReplaceOrCreateElementMap(ElementAssignment.ButtonAssignment(identifier, ReInput.mapping.GetAction(action).id,Pole.Positive));
			ReInput.players.GetPlayer (selectedPlayer).controllers.maps.GetMap (ControllerType.Joystick, controllerUsed.id, 0, 0).ReplaceOrCreateElementMap(ElementAssignment.ButtonAssignment(identifier2, ReInput.mapping.GetAction(action).id,Pole.Negative));
		}
	}

	/// <summary>
	/// Toggles a full-axis, non-inverted binding of the given axis element to the action, adding it
	/// only while the action has fewer than 6 element maps.
	/// </summary>
	void assignAxis(int identifier,string elIden, string action){
		int idToRemove = -1;
		int elementsCount = 0;
		Controller controllerUsed = ReInput.players.GetPlayer(selectedPlayer).controllers.Joysticks [0];
		IEnumerable maps = ReInput.players.GetPlayer(selectedPlayer).controllers.maps.GetMap(ControllerType.Joystick,controllerUsed.id,0,0).GetElementMapsWithAction (action);
		if (maps != null) {
			foreach (ActionElementMap map in maps) {
				elementsCount ++;
				if(map.elementIdentifierId == identifier){
					idToRemove = map.id;
				}
			}
		}
		if (idToRemove != -1) {
			ReInput.players.GetPlayer (selectedPlayer).controllers.maps.GetMap (ControllerType.Joystick, controllerUsed.id, 0, 0).DeleteElementMap (idToRemove);
		}else if(elementsCount < 6){
			ReInput.players.GetPlayer (selectedPlayer).controllers.maps.GetMap (ControllerType.Joystick, controllerUsed.id, 0, 0).ReplaceOrCreateElementMap(ElementAssignment.FullAxisAssignment(identifier, ReInput.mapping.GetAction(action).id,false));
		}
	}


	/*-----------------------------------------------------*/
	//AUXILIAR
	/*-----------------------------------------------------*/
	void updateControllersMenu(){
		// Fills four rows. Rows past playerCount show "Not asigned"; the others list non-keyboard
		// controllers such as "Joystick 0, Joystick 1".
		for (int i = 0; i < 4; i++) {
			if(ReInput.players.playerCount <= i){
				controllersID[i].text = "Not asigned";
			}else{
				controllersID[i].text = string.Empty;
				foreach (Controller c in ReInput.players.GetPlayer(i).controllers.Controllers) {
					if(c.type == ControllerType.Keyboard){
						continue;
					}
					controllersID[i].text += c.type + " " + c.id + ", ";
				}
				if(controllersID[i].text.Length > 0){
					// Cuts the trailing ", " left after the last controller.
					controllersID[i].text = controllersID[i].text.Substring(0,controllersID[i].text.Length-2);
				}else{
					controllersID[i].text = "None";
				}
			}
		}
	}

	void updateButtonsMenu(){
		// Redraws every icon set for the selected player, so it is called after each rebind and
		// each frame on the button page.
		Controller cont = ReInput.players.GetPlayer (selectedPlayer).controllers.GetController (ControllerType.Joystick, 0);
		screenControls.playerControl.text = "Player " + (selectedPlayer + 1) + ": " + (cont != null ? cont.type + " " + cont.id : "Not assigned");
		setImages (screenControls.jump, getActionSprites ("Jump"));
		setImages (screenControls.shoot, getActionSprites ("Shoot"));
		setImages (screenControls.dash, getActionSprites ("Dash"));
		setImages (screenControls.special, getActionSprites ("Granade"));
		setImages (screenControls.box, getActionSprites ("Box"));
		setImages (screenControls.pause, getActionSprites ("Pause"));
		setImages (screenControls.weapon1, getActionSprites ("Weapon1"));
		setImages (screenControls.weapon2, getActionSprites ("Weapon2"));
		setImages (screenControls.movement, getAxisSprites ("Horizontal", "Vertical"));
	}

	/// <summary>
	/// Returns up to three sprites in map order, with nulls if the player has no joystick. An
	/// element name outside the switch leaves its slot null and does not advance index, so the next
	/// match overwrites it.
	/// </summary>
	Sprite[] getActionSprites(string action){
		Sprite[] sprites = new Sprite[3];
		Player player = ReInput.players.GetPlayer (selectedPlayer);
		Controller cont = player.controllers.GetController (ControllerType.Joystick,0);
		if (cont == null) {
			return sprites;
		}
		int index = 0;
		foreach (ActionElementMap map in player.controllers.maps.ElementMapsWithAction(ControllerType.Joystick, action,false)) {
			if(index >= 3){
				break;
			}
			switch (map.elementIdentifierName) {
				case "A":
					sprites [index] = buttonImages.a;
				break;
				case "X":
					sprites [index] = buttonImages.x;
				break;
				case "B":
					sprites [index] = buttonImages.b;
				break;
				case "Y":
					sprites [index] = buttonImages.y;
				break;
				case "Left Trigger":
					sprites [index] = buttonImages.lt;
				break;
				case "Right Trigger":
					sprites [index] = buttonImages.rt;
				break;
				case "Left Shoulder":
					sprites [index] = buttonImages.ls;
				break;
				case "Right Shoulder":
					sprites [index] = buttonImages.rs;
				break;
				case "Start":
					sprites [index] = buttonImages.start;
				break;
				case "Back":
					sprites [index] = buttonImages.back;
				break;
			}
			if(sprites[index] != null){
				index ++;
			}
		}
		return sprites;
	}

	/// <summary>
	/// Collects up to three icons across both actions. Each stick or the cross group appears at
	/// most once, however many of its axes or buttons are mapped, and a repeat leaves the slot null
	/// so index does not advance.
	/// </summary>
	Sprite[] getAxisSprites(string action1, string action2){
		Sprite[] sprites = new Sprite[3];
		Player player = ReInput.players.GetPlayer (selectedPlayer);
		Controller cont = player.controllers.GetController (ControllerType.Joystick,0);
		if (cont == null) {
			return sprites;
		}
		int index = 0;
		bool addedLeftStick = false;
		bool addedRightStick = false;
		bool addedCross = false;
		foreach (ActionElementMap map in player.controllers.maps.ElementMapsWithAction(action1,true)) {
			if(index >= 3){
				break;
			}
			switch (map.elementIdentifierName) {
				case "Left Stick X":
				case "Left Stick Y":
					if(!addedLeftStick){
						sprites [index] = buttonImages.lStick;
						addedLeftStick = true;
					}
				break;
				case "Right Stick X":
				case "Right Stick Y":
					if(!addedRightStick){
						sprites [index] = buttonImages.rStick;
						addedRightStick = true;
					}
				break;
				case "D-Pad Up":
				case "D-Pad Down":
				case "D-Pad Left":
				case "D-Pad Right":
					if(!addedCross){
						sprites [index] = buttonImages.cross;
						addedCross = true;
					}
				break;
			}
			if(sprites[index] != null){
				index ++;
			}
		}
		foreach (ActionElementMap map in player.controllers.maps.ElementMapsWithAction(action2,true)) {
			if(index >= 3){
				break;
			}
			switch (map.elementIdentifierName) {
				case "Left Stick X":
				case "Left Stick Y":
					if(!addedLeftStick){
						sprites [index] = buttonImages.lStick;
						addedLeftStick = true;
					}
				break;
				case "Right Stick X":
				case "Right Stick Y":
					if(!addedRightStick){
						sprites [index] = buttonImages.rStick;
						addedRightStick = true;
					}
				break;
				case "D-Pad Up":
				case "D-Pad Down":
				case "D-Pad Left":
				case "D-Pad Right":
					if(!addedCross){
						sprites [index] = buttonImages.cross;
						addedCross = true;
					}
				break;
			}
			if(sprites[index] != null){
				index ++;
			}
		}
		return sprites;
	}

	void setImages(Image[] images, Sprite[] sprites){
		// Empty slots show the none sprite, and SetNativeSize resizes each Image to its sprite.
		images[0].sprite = sprites[0] != null ? sprites[0] : buttonImages.none;
		images[0].SetNativeSize();
		images[1].sprite = sprites[1] != null ? sprites[1] : buttonImages.none;
		images[1].SetNativeSize();
		images[2].sprite = sprites[2] != null ? sprites[2] : buttonImages.none;
		images[2].SetNativeSize();
	}

	bool getButtonDown(string button){
		// True if any player pressed the button this frame.
		foreach(Player player in ReInput.players.AllPlayers){
			if(player.GetButtonDown(button)){
				return true;
			}
		}
		return false;
	}

	float getAxis(string axis){
		float value = 0;
		foreach (Player player in ReInput.players.AllPlayers) {
			// Sums every player's axis, so two players pushing in opposite directions can cancel
			// out below the 0.2 threshold.
			value += player.GetAxis(axis);
		}		
		return value;
	}

	bool canChangeOption(){
		// The first frame of a push moves at once, because deltaAxis was reset to 0 when the stick
		// was centered.
		bool startHolding = deltaAxis == 0;
		deltaAxis +=realDeltaTime;
		if(deltaAxis > cursorTime){
			// After the first hold of cursorTime, moves repeat about every quarter of cursorTime.
			// For example, with cursorTime 0.4 the second move comes after 0.4 s and later ones
			// come about every 0.1 s.
			deltaAxis -= cursorTime / 4;
			return true;
		}
		if(startHolding){
			return true;
		}
		return false;
	}

	void moveCursor(int max, bool vertical){
		float joystickInput;
		if (vertical) {
			joystickInput = getAxis ("Vertical");
		} else {
			joystickInput = getAxis ("Horizontal");
		}
		// A positive axis moves the cursor toward lower indices, wrapping into [0, max). For
		// example, with max 4, moving up from 0 gives 3.
		if (joystickInput > 0.2) {
			if(canChangeOption()){
				cursor--;
				if (cursor < 0) {
					cursor += max;
				}
				// Restarting the blink makes the newly selected item show at once.
				deltaTime = 0;
			}
		} else if (joystickInput < -0.2) {
			if(canChangeOption()){
				cursor++;
				if (cursor >= max) {
					cursor -= max;
				}
				deltaTime = 0;
			}
		}else{
			// A centered stick clears the hold timer, so the next push moves right away.
			deltaAxis = 0;
		}
	}

	/// <summary>
	/// Moves over the button-page layout: -1 is the player row and 0 to 8 are items. Vertical steps
	/// are clamped to that range and are checked before horizontal input. Horizontal moves jump by
	/// 6: left from 7 gives 1 and from 2 gives -1, while right from -1 gives 6 and from 3 gives 8.
	/// </summary>
	void moveCursor2(){
		float joystickInputY = getAxis ("Vertical");
		float joystickInputX = getAxis ("Horizontal");
		if(joystickInputY > 0.2){
			if(canChangeOption()){
				cursor--;
				if(cursor < -1){
					cursor = -1;
				}
				deltaTime = 0;
			}
		}else if(joystickInputY < -0.2){
			if(canChangeOption()){
				cursor++;
				if(cursor >= 8){
					cursor = 8;
				}
				deltaTime = 0;
			}
		}else if(joystickInputX < -0.2){
			if(canChangeOption()){
				cursor = Mathf.Max(-1,cursor-6);
				deltaTime = 0;
			}
		}else if(joystickInputX > 0.2 && cursor == -1){
			if(canChangeOption()){
				cursor = 6;
				deltaTime = 0;
			}
		}else if(joystickInputX > 0.2 && cursor > -1){
			if(canChangeOption()){
				cursor = Mathf.Min(cursor+6,8);
				deltaTime = 0;
			}
		}else{
			deltaAxis = 0;
		}
	}

	/// <summary>
	/// The same cursor index selects the item in every array, so in the assign menu the controller
	/// and player texts of one row blink together. A cursor of -1 matches no item.
	/// </summary>
	void Colorizer(Text[] a, Text[] b = null, Text[] c = null){
		//Blinking
		if (deltaTime > blinkTime) {
			deltaTime -= blinkTime;
		}
		
		//Pointer blink
		for(int i = 0; i < a.Length; i ++){
			if(i == cursor){
				if(deltaTime < blinkTime/2){
					a[i].color = selectedColor;
				}else{
					a[i].color = unselectedColor;
				}
			}else{
				a[i].color = unselectedColor;
			}
		}
		if (b == null) {
			return;
		}
		for(int i = 0; i < b.Length; i ++){
			if(i == cursor){
				if(deltaTime < blinkTime/2){
					b[i].color = selectedColor;
				}else{
					b[i].color = unselectedColor;
				}
			}else{
				b[i].color = unselectedColor;
			}
		}
		if (c == null) {
			return;
		}
		for(int i = 0; i < c.Length; i ++){
			if(i == cursor){
				if(deltaTime < blinkTime/2){
					c[i].color = selectedColor;
				}else{
					c[i].color = unselectedColor;
				}
			}else{
				c[i].color = unselectedColor;
			}
		}
	}

	/// <summary>
	/// Paints every text in the arrays with selectedColor, which is used when leaving a sub-page.
	/// </summary>
	void ColorizeAll(Text[] a, Text[] b = null, Text[] c = null){
		//Blinking
		if (deltaTime > blinkTime) {
			deltaTime -= blinkTime;
		}
		
		for(int i = 0; i < a.Length; i ++){
			a[i].color = selectedColor;
		}
		if (b == null) {
			return;
		}
		for(int i = 0; i < b.Length; i ++){
			b[i].color = selectedColor;
		}
		if (c == null) {
			return;
		}
		for(int i = 0; i < c.Length; i ++){
			c[i].color = selectedColor;
		}
	}

	Controller getControllerUsed(){
		// Returns the first match in ReInput.controllers order, or null when no such controller
		// has a button down.
		foreach (Controller cont in ReInput.controllers.Controllers) {
			if(cont.type == ControllerType.Keyboard || cont.type == ControllerType.Mouse){
				continue;
			}
			if(cont.GetAnyButtonDown()){
				return cont;
			}
		}
		return null;
	}


	/// <summary>
	/// Shows the button page for display only. The justShowing state ignores all input, and the
	/// icons are drawn once here and not refreshed afterwards.
	/// </summary>
	public void justShow(){
		menues [0].gameObject.SetActive (false);
		menues [1].gameObject.SetActive (false);
		if (MenuesContainers [0] != null) {
			MenuesContainers [0].SetActive (false);
		}
		if (MenuesContainers [1] != null) {
			MenuesContainers [1].SetActive (true);
		}
		updateButtonsMenu ();
		foreach (Text text in justShowingText) {
			text.gameObject.SetActive(true);
		}
		currentAction = justShowing;
	}

	public void justShowing(){
	}

	void OnEnable(){
		// Resetting savedTime keeps the time spent while disabled from counting as one large
		// frame.
		deltaTime = 0;
		savedTime = Time.realtimeSinceStartup;
	}

}
