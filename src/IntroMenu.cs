/*
 * Runs the title screen. Each frame it reads player 0's input through Rewired, moves a six-entry
 * cursor and makes the highlighted entry blink by changing its text alpha. Accept opens the
 * options or credits panels at once. For entries 2 and 5 it enters a confirmed state instead,
 * where the blink speeds up and actSelection finishes the action after one second. Update stops
 * while Time.timeScale is zero, and that is how the options panel holds this menu still.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IntroMenu : MonoBehaviour
{
    //Controlador de input del propio menú


    [Header("Menu intro")]
    public GameObject menuIntro;
    public Text newGame;
    public Text load;
    public Text arcade;
    public Text options;
    public Text credits;
    public Text exit;
    /// <summary>
    /// Index of the highlighted entry, 0 to 5 in the order newGame, load, arcade, options, credits,
    /// exit; paintMenu passes these same numbers to setAlpha.
    /// </summary>
    int cursor; //comienza en 0

    [Header("Variables")]
    public float tiempoParpadeo = 1f;
    public float tiempoEspera;
    SceneLoader loader;
    public int nextScreenID; //Escena Base
    public int loadingScreenID;

    //Audio
    public AudioClip scroll;
    public AudioClip select;
    public AudioClip back;
    public AudioClip block;

    //Campos privados
    float deltaTime;//Tiempo de parpadeo
    /// <summary>
    /// Set to tiempoEspera when the stick is released, so the next push scrolls at once; after a
    /// confirmation it counts the one-second wait in actSelection.
    /// </summary>
    float deltaEspera;//tiempo hasta cambio por return, axis o mouse
    Rewired.Player rePlayer;
    

    //Seleccion
    bool isSelected;

    [Header("Other fields")]
    //Campos a rellenar si no es modo arcade o stand-alone
    public GameObject generalMenu;
    public GameObject OptionMenu;
    public GameObject defaultControllers;

    public GameObject Credits;
    bool showCredits = false;

    int menuSelected = -1; //no hay nada seleccionado(opciones, etc...)

    // Use this for initialization
    void Start()
    {
        rePlayer= Rewired.ReInput.players.GetPlayer(0);
    }

    // Update is called once per frame
    void Update()
    {
        //Si está pausado no haga nada
        if (Time.timeScale == 0)
        {
            // Choosing options sets timeScale to zero, so every frame stops here until timeScale
            // is set back.
            return;
        }

        // Brings the list back whenever it is hidden outside the credits view, for example after
        // the options entry hid it and time runs again.
        if (!generalMenu.activeInHierarchy && !showCredits)
        {
            generalMenu.SetActive(true);
        }


        if (isSelected)
        {
            // The blink phase wraps at tiempoParpadeo and runs five times faster after a
            // confirmation. With tiempoParpadeo 1, a 0.1 s frame adds 0.1 normally or 0.5 when
            // confirmed.
            deltaTime = (deltaTime + Time.deltaTime * 5) % tiempoParpadeo;
        }
        else
        {
            deltaTime = (deltaTime + Time.deltaTime) % tiempoParpadeo;
        }

        //Havilitado el control (volverá a activarse en caso de ser necesario)
        if (!isSelected)
            control();
        else
            actSelection();
        paintMenu();
    }

    void paintMenu()
    {
        switch (menuSelected)
        {
            case -1:
                menuIntro.SetActive(true);
                //Opción 0
                newGame.color = new Color(newGame.color.r, newGame.color.g, newGame.color.b,
                    setAlpha(0));
                //Opción1
                load.color = new Color(load.color.r, load.color.g, load.color.b,
                    setAlpha(1));

                //Opción2
                arcade.color = new Color(arcade.color.r, arcade.color.g, arcade.color.b,
                    setAlpha(2));

                //Opción3
                options.color = new Color(options.color.r, options.color.g, options.color.b,
                    setAlpha(3));

                //Opción4
                credits.color = new Color(credits.color.r, credits.color.g, credits.color.b,
                        setAlpha(4));

                //Exit
                exit.color = new Color(exit.color.r, exit.color.g, exit.color.b,
                    setAlpha(5));
                break;
        }
    }

    void control()
    {
        if (showCredits)
        {
            // While credits are shown, only Accept or Cancel is read, and either one closes them;
            // the return skips all other menu input for that frame.
            if (rePlayer.GetButtonDown("Accept") || rePlayer.GetButtonDown("Cancel"))
            {
                showCredits = false;
                Credits.SetActive(false);
                generalMenu.SetActive(true);
                AudioManager.aManager.playSoundOnce(back);
            }
            return;
        }
        switch (menuSelected)
        {
            case -1:
                //Opciones normales
                if (rePlayer.GetButtonDown("Accept"))
                {
                    // Arcade (2) and exit (5) do not act at once: isSelected hands the following
                    // frames to actSelection, and the zeroed deltaEspera starts its one-second
                    // wait.
                    if (cursor == 2 || cursor == 5)
                    {
                        if (cursor == 2)
                        {
                            defaultControllers.SetActive(true);
                        }
                        //Si alguna de las dos es correcta:
                        deltaEspera = 0f;
                        isSelected = true;
                        AudioManager.aManager.playSoundOnce(select);
                        //Luego volveremos al update, para dar dar por finalizadas las acciones
                        //y para que deje de realizar entradas el usuario
                        //Ello se pausará en los casos especiales
                    }
                    else if (cursor == 3)
                    {
                        generalMenu.SetActive(false);
                        OptionMenu.SetActive(true);

                        // Freezing time makes Update return early, so this menu reads no input
                        // while the options panel is active.
                        Time.timeScale = 0;
                        AudioManager.aManager.playSoundOnce(select);
                    }
                    else if (cursor == 4)
                    {
                        showCredits = true;
                        generalMenu.SetActive(false);
                        Credits.SetActive(true);
                        AudioManager.aManager.playSoundOnce(select);
                    }
                    else
                    {
                        // Entries 0 and 1 have no action and only give the blocked sound.
                        AudioManager.aManager.playSoundOnce(block);
                    }

                }
                else if (rePlayer.GetAxis("Vertical") > .2f)
                {
                    deltaEspera += Time.deltaTime;
                    // With tiempoEspera 0.3, a held stick scrolls on its first frame, because
                    // deltaEspera starts at tiempoEspera, and then once every 0.3 s.
                    if (deltaEspera >= tiempoEspera)
                    {
                        deltaEspera = 0f;
                        deltaTime = 0;
                        cursor--;
                        if (cursor < 0)
                        {
                            // Wraps past the top: from 0 the cursor goes to -1 + 6 = 5, the exit
                            // entry.
                            cursor = cursor + 6;
                        }
                        AudioManager.aManager.playSoundOnce(scroll);
                    }
                }
                else if (rePlayer.GetAxis("Vertical") < -.2f)
                {
                    deltaEspera += Time.deltaTime;
                    if (deltaEspera >= tiempoEspera)
                    {
                        deltaEspera = 0f;
                        deltaTime = 0f;
                        cursor++;
                        if (cursor > 5)
                        {
                            cursor = cursor - 6;
                        }
                        AudioManager.aManager.playSoundOnce(scroll);
                    }
                }
                else
                { deltaEspera = tiempoEspera; }
                break;
        }
    }

    float setAlpha(int c)
    {
        // With tiempoParpadeo 1, the highlighted entry has alpha 1 at phase 0.3 and 0.4 at phase
        // 0.7; every other entry stays at 0.4.
        return cursor == c && deltaTime <= tiempoParpadeo / 2 ? 1f : 0.4f;
    }

    void actSelection()
    {
        deltaEspera += Time.deltaTime;
        // Nothing happens in the first second after a confirmation. After that, exit quits at
        // once, while arcade waits for a new Accept press before it stores nextScreenID, flags
        // loading and opens the loading scene.
        if (deltaEspera >= 1f && menuSelected == -1)
        {
            if (cursor == 2 && rePlayer.GetButtonDown("Accept"))
            {
                //Arcade
                GameManager.gManager.nextScene = nextScreenID;
                GameManager.gManager.loading = true;
                SceneManager.LoadScene(loadingScreenID);//Loading screen
            }
            else if (cursor == 5)
            {
                //Exit
                Application.Quit();
            }
        }
    }
}
