/*
 * Weapon shop menu: a four-row list scrolls over weaponInfo and is controlled by the vertical axis
 * of Rewired player 0. detectControls moves the cursor or the scroll offset and sets update.
 * Update then redraws the icons, names, properties, upgrade bars and preview animation once. Every
 * frame, checkDesc types out the selected weapon's description at charsPerSecond and keeps the
 * dolphin speaking until the text is complete.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine.UI;
using Rewired;

public class Shop : MonoBehaviour {
    Rewired.Player rePlayer;
    [System.Serializable]
    public struct WeaponInfo {
        public int weaponId;
        public Sprite weaponSprite;
        public string weaponName;
        public string weaponDesc;
        public string weaponProperty1;
        public string weaponProperty2;
        public string weaponProperty3;
    }

    [Header("Weapons section")]
    public Image weaponMenuSelected;
    public Image selectionCursor;
    public Image[] weapons;
    public Animator prevAnim;
    public Text prop1;
    public Text prop2;
    public Text prop3;
    public Animator dolphinAnim;

    public WeaponInfo[] weaponInfo;
    public Text[] textWeaponsName;
    public Text textWeaponsDesc;

    public Color turnedOn;
    public Color turnedOff;

    public Image[] ammoBar;
    public Image[] attackBar;
    public Image[] speedBar;
    public Image[] rangeBar;

    public float charsPerSecond;
    float currentDescDelta;

    /// <summary>
    /// cursor is the highlighted visible row (0 to 3) and scroll is the index of the first visible
    /// entry, so the selected weapon is cursor + scroll.
    /// </summary>
    int cursor;
    int scroll;
    Vector3 prevPos;

    /// <summary>
    /// Starts true so the menu is drawn on the first frame.
    /// </summary>
    bool update = true;
    float deltaTime;
    bool moving;

    public int getSelectedWeapon {
		get { return cursor + scroll;}
	}

    void Start() {
        rePlayer = ReInput.players.GetPlayer(0);
        prevAnim.SetTrigger("Enter");
        prevAnim.SetInteger("Weapon", cursor + scroll);
    }

    void Update() {
        detectControls();
        if (update) {
            // Resetting the timer makes the description of the new selection start typing from its
            // first character.
            currentDescDelta = 0;
            update = false;
            selectionCursor.transform.position = new Vector3(selectionCursor.transform.position.x, weapons[cursor].transform.position.y, selectionCursor.transform.position.z);
            WeaponInfo info;
            // Each icon slot reads weaponInfo at i + scroll, so weaponInfo must have at least
            // weapons.Length + scroll entries.
            for (int i = 0; i < weapons.Length; i++) {
                info = weaponInfo[i + scroll];
                weapons[i].sprite = info.weaponSprite;
            }
            // Exactly four name labels are filled, matching the four cursor rows.
            for (int i = 0; i < 4; i++) {
                info = weaponInfo[i + scroll];
                textWeaponsName[i].text = info.weaponName;
            }

            info = weaponInfo[cursor + scroll];
            prop1.text = info.weaponProperty1;
            prop2.text = info.weaponProperty2;
            prop3.text = info.weaponProperty3;

            setColors();

            prevAnim.SetTrigger("Enter");
            prevAnim.SetInteger("Weapon", cursor + scroll);
        }

        checkDesc();
    }

    void checkDesc() {
        WeaponInfo info = weaponInfo[cursor + scroll];
        currentDescDelta += Time.deltaTime;
        // For example, with 20 characters per second, 0.5 s shows 10 characters, clamped to the
        // description's length.
        int charCount = Mathf.Clamp((int)(currentDescDelta * charsPerSecond), 0, info.weaponDesc.Length);

        textWeaponsDesc.text = info.weaponDesc.Substring(0, charCount);

        // The dolphin stops speaking once the whole description is shown.
        if(charCount >= info.weaponDesc.Length) {
            dolphinAnim.SetBool("Speak", false);
        }
        else {
            dolphinAnim.SetBool("Speak", true);
        }
    }
    
    void setColors() {
        PlayerData data = GameManager.gManager.savedPlayers[0];
        int weaponId = weaponInfo[cursor + scroll].weaponId;
        PlayerWeapon playerWeapon = data.getWeaponUpgrades(weaponId);

    
        // Bar i is lit when i is at most the upgrade level, so level 0 lights one bar and level 2
        // lights bars 0 to 2; attackBar's length sets the count for all four bars.
        for(int i=0;i<attackBar.Length;i++) {
            ammoBar[i].color = i <= playerWeapon.ammoUpgrade ? turnedOn : turnedOff;
            attackBar[i].color = i <= playerWeapon.weaponValue1 ? turnedOn : turnedOff;
            speedBar[i].color = i <= playerWeapon.weaponValue2 ? turnedOn : turnedOff;
            rangeBar[i].color = i <= playerWeapon.weaponValue3 ? turnedOn : turnedOff;
        }

    }

    void detectControls() {
        // A tilt past 0.2 moves the selection at once on the first frame; while the stick is held,
        // a further step happens every 0.3 s.
        if(rePlayer.GetAxis("Vertical") > 0.2) {
            deltaTime += Time.deltaTime;
            if(deltaTime < 0.3 && moving) {
                return;
            }
            deltaTime = 0f;
            if (!moving) {
                moving = true;
            }
            // update is set even when already at an end of the list, so the description restarts
            // typing.
            update = true;

            // Moving up first moves the cursor to row 0, then scrolls until the first entry is
            // shown.
            if (cursor > 0) {
                cursor--;
            }
            else if(scroll > 0) {
                scroll--;
            }
        }
        else if(rePlayer.GetAxis("Vertical") < -0.2) {
            deltaTime += Time.deltaTime;
            if (deltaTime < 0.3 && moving) {
                return;
            }
            deltaTime = 0f;
            if (!moving) {
                moving = true;
            }
            update = true;

            // Moving down first moves the cursor to row 3, then scrolls until the last entry sits
            // on that row.
            if (cursor < 3) {
                cursor++;
            }
            else if(scroll < weaponInfo.Length - 4) {
                scroll++;
            }
        }

        else {
            // Releasing the stick resets the timer, so the next press moves at once.
            deltaTime = 0;
            moving = false;
        }


    }

}
