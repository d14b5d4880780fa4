/*
 * Runs the in-game pause menu as a small state machine: Update calls whichever method
 * currentAction holds. Timing uses Time.realtimeSinceStartup, so the cursor and blink keep working
 * whatever Time.timeScale is. The main list offers resume, options, main menu and exit. The last
 * two switch to a yes/no question state, which either acts or returns to the list with the cursor
 * back on the entry that opened it. setPlayer must be called before a state polls input, because
 * rePlayer is only assigned there.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Rewired;

public class PauseMenu : MonoBehaviour
{
    /******************Explicación de las variables de cada clase************************
     *
     * DEPENDIENTES DEL ESCENARIO
     *
     * cursorWaitTime: Tiempo que tiene que mantenerse pulsado el stick
     * para que el cursor se mueva a la siguiente casilla
     * mainMenuId: Menú principal de la aplicación
     * menuIntro: Intro del menú
     */

    [Header("Scene objects")]
    public GameObject menuIntro;
    public Text resume;
    public Text options;
    public Text mainMenu;
    public Text exit;

    public GameObject controllerMenu;

    public GameObject question;
    public Text yes;
    public Text no;


    [Header("Variables")]
    float deltaTime;
    float deltaTimeAxis;
    float realDeltaTime;
    float deltaEspera;
    /// <summary>
    /// Real time at the end of the previous Update; realDeltaTime is the gap from it to the current
    /// frame.
    /// </summary>
    float savedTime;

    public float cursorWaitTime;

    Player rePlayer;
    bool isSelected;
    int cursor;//en 0 comienza el deltaTiime

    //Escenas y audio
    public int mainMenuID;
    public int loadingScreenID;

    public AudioClip scroll;
    public AudioClip select;
    public AudioClip back;

    delegate void State();

    [Header("Other fields")]
    //otros campos
    public Color selectedColor;
    public Color unselectedColor;

    public float tiempoParpadeo = 1f;

    State currentAction;

    // Use this for initialization
    void Start()
    {
        deltaTime = 0;
        cursor = 0;
        savedTime = Time.realtimeSinceStartup;//cantidad de tiempo que lleva jugando desde que comenzó el juego

        currentAction = new State(StartSupMenu);
    }

    // Update is called once per frame
    void Update()
    {
        // Real-time gaps are used here because Time.deltaTime is scaled by Time.timeScale and
        // stays at zero while timeScale is zero.
        deltaTime += Time.realtimeSinceStartup - savedTime;
        realDeltaTime = Time.realtimeSinceStartup - savedTime;
        currentAction();

        savedTime = Time.realtimeSinceStartup;
    }

    //Funciones llamadas por los botones u otros scripts//////////////////////////////////////// 
    public void StartSupMenu()
    {
        currentAction = new State(SupMenu);
        deltaTime = 0;
        cursor = 0;
        // Resetting savedTime keeps any time before this call out of the next frame's gap, so the
        // blink starts from zero.
        savedTime = Time.realtimeSinceStartup;//cantidad de tiempo que lleva jugando desde que comenzó el juego
        AudioManager.aManager.playSoundOnce(select);
    }

    //Funciones mientras está el menú activo|////////////////////////////////////////////////////
    void SupMenu()
    {
        // Four entries, cursor 0 to 3, in the order of the array passed to Colorizer.
        moveCursor(4, true);
        Colorizer(new Text[] { resume, options, mainMenu, exit });
        //seleccionar
        if (rePlayer.GetButtonDown("Accept"))
        {
            if (cursor == 0)
            {
                cursor = 0;
                // Resuming hides this object, which stops its Update, and restores normal time and
                // the GameManager pause flag.
                gameObject.SetActive(false);
                Time.timeScale = 1f;
                GameManager.gManager.paused = false;
                AudioManager.aManager.playSoundOnce(back);
            }
            else if (cursor == 1)
            {
                // Options hands control to controllerMenu and leaves timeScale and the paused flag
                // as they are.
                gameObject.SetActive(false);
                controllerMenu.SetActive(true);
                AudioManager.aManager.playSoundOnce(select);
            }
            else if (cursor == 2)
            {
                menuIntro.SetActive(false);
                question.SetActive(true);
                // The question opens on yes; in both question states cursor 0 is yes and 1 is no.
                cursor = 0;
                currentAction = new State(MainMenuQuestion);
                AudioManager.aManager.playSoundOnce(select);
            }
            else if (cursor == 3)
            {
                menuIntro.SetActive(false);
                question.SetActive(true);
                cursor = 0;
                currentAction = new State(ExitQuestion);
                AudioManager.aManager.playSoundOnce(select);
            }
        }
        else if (rePlayer.GetButtonDown("Cancel") || rePlayer.GetButtonDown("Pause"))
        {
            // Cancel or Pause resumes the game the same way the resume entry does.
            cursor = 0;
            gameObject.SetActive(false);
            Time.timeScale = 1f;
            GameManager.gManager.paused = false;
            AudioManager.aManager.playSoundOnce(select);
        }
    }

    void MainMenuQuestion()
    {
        moveCursor(2, true);
        Colorizer(new Text[] { yes, no });
        if (rePlayer.GetButtonDown("Accept"))
        {
            if (cursor == 0)
            {
                // Time is set back to normal before leaving, and the GameManager object is
                // destroyed before the loading scene opens.
                Time.timeScale = 1f;
                AudioManager.aManager.playSoundOnce(select);
                Destroy(GameManager.gManager.gameObject);
                SceneManager.LoadScene(loadingScreenID);
            }
            else
            {
                menuIntro.SetActive(true);
                question.SetActive(false);
                // Returning puts the cursor back on the main-menu entry (2) that opened the
                // question.
                cursor = 2;
                currentAction = new State(SupMenu);
                AudioManager.aManager.playSoundOnce(back);
            }
        }
        else if (rePlayer.GetButtonDown("Cancel"))
        {
            menuIntro.SetActive(true);
            question.SetActive(false);
            cursor = 2;
            currentAction = new State(SupMenu);
            AudioManager.aManager.playSoundOnce(back);
        }
    }

    void ExitQuestion()
    {
        moveCursor(2, true);
        Colorizer(new Text[] { yes, no });
        if (rePlayer.GetButtonDown("Accept"))
        {
            if (cursor == 0)
            {
                AudioManager.aManager.playSoundOnce(select);
                Application.Quit();
            }
            else
            {
                AudioManager.aManager.playSoundOnce(back);
                menuIntro.SetActive(true);
                question.SetActive(false);
                // Back on the exit entry (3) that opened this question.
                cursor = 3;
                currentAction = new State(SupMenu);
            }
        }
        else if (rePlayer.GetButtonDown("Cancel"))
        {
            AudioManager.aManager.playSoundOnce(back);
            menuIntro.SetActive(true);
            question.SetActive(false);
            cursor = 3;
            currentAction = new State(SupMenu);
        }
    }

    //Funciones de control

    //Recibe el jugador al que seguirá el menú
    public void setPlayer(int playerID)
    {
        rePlayer = ReInput.players.GetPlayer(playerID);
    }

    /// <summary>
    /// The phase drops by one period only when it goes past it. The entry at index cursor shows
    /// selectedColor in the first half of the period and unselectedColor in the second; every other
    /// entry shows unselectedColor.
    /// </summary>
    void Colorizer(Text[] a)
    {
        if (deltaTime > tiempoParpadeo)
        {
            deltaTime -= tiempoParpadeo;
        }
        //Realiza con el tiempo el parpadeo
        for (int i = 0; i < a.Length; i++)
        {
            if (i == cursor)
            {
                if (deltaTime < tiempoParpadeo / 2)
                {
                    //set color to selected
                    a[i].color = selectedColor;
                }
                else
                {
                    //set color to uselected
                    a[i].color = unselectedColor;
                }
            }
            else
            {
                //set color to unselected
                a[i].color = unselectedColor;
            }
        }
    }

    //Ajustar en función del juego
    void moveCursor(int max, bool vertical)
    {
        float controlAxis;

        if (vertical)
        {
            controlAxis = rePlayer.GetAxis("Vertical");
        }
        else
        {
            controlAxis = rePlayer.GetAxis("Horizontal");
        }

        // A push up (positive axis) moves to a lower index and wraps by max: with max 4, from 0
        // the cursor goes to 3.
        if (controlAxis > 0.2)
        {
            if (canChangeOption())
            {
                AudioManager.aManager.playSoundOnce(scroll);
                cursor--;
                if (cursor < 0)
                {
                    cursor += max;
                }
                deltaTime = 0;
            }
        }
        else if (controlAxis < -0.2)
        {
            if (canChangeOption())
            {
                AudioManager.aManager.playSoundOnce(scroll);
                cursor++;
                if (cursor >= max)
                {
                    cursor -= max;
                }
                deltaTime = 0;
            }
        }
        else
        {
            // Releasing the stick clears the hold time, so the next push moves immediately.
            deltaTimeAxis = 0;
        }
    }

    bool canChangeOption()
    {
        bool firstTime = deltaTimeAxis == 0;

        deltaTimeAxis += realDeltaTime;
        // The first frame of a push always moves. Holding past cursorWaitTime moves again and
        // removes a quarter of cursorWaitTime from the hold time, so later moves come every
        // quarter period: with 0.4, moves come at 0, after 0.4 s, then every 0.1 s.
        if (deltaTimeAxis > cursorWaitTime)
        {
            deltaTimeAxis -= cursorWaitTime / 4;
            return true;
        }
        else if (firstTime)
        {
            return true;
        }
        return false;
    }
}
