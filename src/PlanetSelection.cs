/*
 * Runs a planet selection screen laid out as a carousel along four anchor points. Start hides
 * every planet at initialPoint with zero size, puts the first at backPoint and begins an advance,
 * so the screen opens by bringing planet 0 forward. Update is in one of three modes: advancing,
 * going back or idle. The moving modes scramble the name label and animate planets and background
 * stars, and the camera shakes as each move starts. Idle reads input to move, to change a
 * difficulty multiplier between 1 and 32, or to start the chosen planet's level through
 * GameManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rewired;
using Com.LuisPedroFonseca.ProCamera2D;

public class PlanetSelection : MonoBehaviour
{
        [Header("Objetos necesarios")]
        public Text planetNameText;

        public Text planetDifHeader;
        public Text planetDifText;
        public Slider slider;
        public Transform handle;
        public Transform centralPoint;
        public Transform background;
        //Estrellas temblorosas
        [System.Serializable]
        public class StarsArray
        {
            public Transform[] stars;
            /// <summary>
            /// Per-planet step for this group: at planet index n, its stars have scale 1 + n *
            /// scale and x position -n * mov.
            /// </summary>
            public float scale;
            public float mov;
        }
        public StarsArray[] stars;

        //Posiciones
        public Transform initialPoint;
        public Transform backPoint;
        public Transform showPoint;
        /// <summary>
        /// A planet enters at initialPoint, waits at backPoint, is shown at showPoint and leaves
        /// through finalPoint.
        /// </summary>
        public Transform finalPoint;

        //Co-op
        public GameObject coltP;

        //tamaño máximo
        public float maxSize = 1f;
        /// <summary>
        /// maxSize is the scale at showPoint, minSize at backPoint and OutsideMaxSize at
        /// finalPoint; planets at initialPoint have scale zero.
        /// </summary>
        public float minSize;
        public float OutsideMaxSize = 2f;

        //Duraciones y contadores
        [Header("Variables")]
        public int framerate;
        public float transitionTime = 1f;
        /// <summary>
        /// How many times the placeholder name is rerolled over one transition.
        /// </summary>
        public int numberOfRandomNames = 5;
        /// <summary>
        /// Hold time between multiplier steps while the vertical stick is held.
        /// </summary>
        public float detectionTime = 0.2f;

        //Planetas recibidos En las escenas
        [System.Serializable]
        public class Planet
        {
            public Transform planet;
            public string name;
            /// <summary>
            /// Scene index loaded for this planet; Accept is ignored when it is 0 or less.
            /// </summary>
            public int level;
        }
        public Planet[] planetArray;

        Player rePlayer;

        /// <summary>
        /// Index of the planet at showPoint; it is -1 until the opening advance finishes.
        /// </summary>
        int selectedPlanet;

        bool avanzando;
        bool volviendo;
        /// <summary>
        /// Transition progress from 0 to 1, advanced by Time.deltaTime / transitionTime;
        /// uneditedDeltaTime holds the same transition's raw seconds.
        /// </summary>
        float deltaTime;
        float uneditedDeltaTime;

        const string glyphs = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        int multiplicador;

        public AudioClip scroll;
        public AudioClip select;

        ProCamera2DShake camShake;

        float deltaDetectionTime;

        // Use this for initialization
        void Start()
        {
            // The second-player object is hidden when there are fewer than two saved players.
            if (GameManager.gManager.savedPlayers.Length < 2)
            {
                coltP.SetActive(false);
            }
            GameManager.gManager.camara.AddCameraTarget(centralPoint.transform);
            multiplicador = GameManager.gManager.multiplicador;
            slider.value = multiplicador;
            planetDifText.text = multiplicador + "";
            // The value label follows the slider handle, offset a little right and up, and is
            // placed again after each multiplier change.
            planetDifText.transform.position = handle.transform.position + new Vector3(0.05f, 0.2f);
            getDifString();
            planetNameText.text = getRandomString();
            //Shake the cam
            camShake = GameManager.gManager.camara.GetComponent<ProCamera2DShake>();
            if (camShake != null)
            {
                camShake.Strength.x = 0.2f;
                camShake.Strength.y = 0.2f;
                camShake.Vibrato = 10;
                camShake.Smoothness = 0.2f;
                camShake.Randomness = 0.1f;
                // The shake lasts one transition, and these settings stay on the component, so
                // later Shake calls in Update reuse them.
                camShake.Duration = transitionTime;
                camShake.Shake();
            }

            rePlayer = ReInput.players.GetPlayer(0);
            foreach (Planet obj in planetArray)
            {
                //Los planetas ya tienen las texturas que requieren de forma previa
                //Todos empiezan invisibles en el punto inicial
                obj.planet.position = initialPoint.position;
                obj.planet.localScale = new Vector3(0.0f, 0.0f);
            }
            // With -1 and avanzando set, the first Update runs an advance with no outgoing planet:
            // planet 0 goes from backPoint to showPoint and planet 1 from initialPoint to
            // backPoint.
            selectedPlanet = -1;

            //Set the first planet in his position
            if (planetArray.Length > 0)
            {
                planetArray[0].planet.localScale = new Vector3(minSize, minSize);
                planetArray[0].planet.position = backPoint.position;
            }
            avanzando = true;
        }

        // Update is called once per frame
        void Update()
        {
            //Caso de avanzar
            if (avanzando)
            {
                // Progress bucket before this frame: with numberOfRandomNames 5, progress 0.35 is
                // bucket 1 and 0.45 is bucket 2, and each bucket change rerolls the name.
                int previousTimeIn = (int)(deltaTime / (1f / numberOfRandomNames));
                // The same idea in raw seconds: with framerate 12 the bucket changes every 1/12 s,
                // and only then are planets moved, which gives stepped motion. With framerate 0
                // the width is infinite, every bucket is 0 and planets only jump at the end.
                int uneditedPreviousTimeIn = (int)(uneditedDeltaTime / (1f / framerate));
                deltaTime = Mathf.Clamp(deltaTime + Time.deltaTime / transitionTime, 0f, 1f);
                uneditedDeltaTime += Time.deltaTime;
                if (previousTimeIn != (int)(deltaTime / (1f / numberOfRandomNames)))
                {
                    planetNameText.text = getRandomString();
                }

                if (uneditedPreviousTimeIn != (int)(uneditedDeltaTime / (1f / framerate)))
                {
                    setPlanetPosAV(deltaTime);
                }
                // On completion the planets snap to their end places, the index moves on and the
                // real name replaces the scrambled one; both clocks restart for the next
                // transition.
                if (deltaTime >= 1f)
                {
                    setPlanetPosAV(1f);
                    selectedPlanet++;
                    avanzando = false;
                    deltaTime = 0;
                    uneditedDeltaTime = 0;
                    planetNameText.text = planetArray[selectedPlanet].name;
                }
            }
            else if (volviendo)
            {//Caso de bajar
                // Going back uses the same timing as advancing, with setPlanetPosRE and a
                // decreasing index.
                int previousTimeIn = (int)(deltaTime / (1f / numberOfRandomNames));
                int uneditedPreviousTimeIn = (int)(uneditedDeltaTime / (1f / framerate));
                deltaTime = Mathf.Clamp(deltaTime + Time.deltaTime / transitionTime, 0f, 1f);
                uneditedDeltaTime += Time.deltaTime;
                if (previousTimeIn != (int)(deltaTime / (1f / numberOfRandomNames)))
                {
                    planetNameText.text = getRandomString();
                }
                if (uneditedPreviousTimeIn != (int)(uneditedDeltaTime / (1f / framerate)))
                {
                    setPlanetPosRE(deltaTime);
                }
                if (deltaTime >= 1f)
                {
                    setPlanetPosRE(1f);
                    selectedPlanet--;
                    volviendo = false;
                    deltaTime = 0;
                    uneditedDeltaTime = 0;
                    planetNameText.text = planetArray[selectedPlanet].name;
                }
            }
            //No está en movimiento
            else
            {
                // Accept on a planet with a positive level stores the multiplier, the level as
                // next scene, a zero chunk count and a new seed in GameManager, stops the
                // AudioSource on its object and loads scene 0.
                if (rePlayer.GetButtonDown("Accept") && planetArray[selectedPlanet].level > 0)
                {
                    //Carga la escena
                    AudioManager.aManager.playSoundOnce(select);
                    GameManager.gManager.chunckCount = 0;
                    GameManager.gManager.multiplicador = multiplicador;
                    GameManager.gManager.nextScene = planetArray[selectedPlanet].level;
                    GameManager.gManager.GetComponent<AudioSource>().Stop();
                    GameManager.gManager.setNewSeed();
                    SceneManager.LoadScene(0);
                }
                // A move starts only when a neighbour exists in that direction; the label is
                // scrambled and the camera shaken at once, and the following frames run the
                // matching transition.
                if (rePlayer.GetAxis("Horizontal") > 0.2
                    && selectedPlanet + 1 < planetArray.Length)
                {

                    avanzando = true;
                    planetNameText.text = getRandomString();
                    if (camShake != null)
                    {
                        camShake.Shake();
                    }
                }
                else if (rePlayer.GetAxis("Horizontal") < -0.2
                    && selectedPlanet - 1 >= 0)
                {
                    volviendo = true;
                    planetNameText.text = getRandomString();

                    if (camShake != null)
                    {
                        camShake.Shake();
                    }
                }

                // Up raises and down lowers the multiplier once per detectionTime while held,
                // clamped to 1..32. Releasing sets the timer to detectionTime, so the next push
                // steps at once. Each step also moves the slider and refreshes both difficulty
                // texts.
                if (rePlayer.GetAxis("Vertical") > 0.2)
                {
                    deltaDetectionTime += Time.deltaTime;
                    if (deltaDetectionTime >= detectionTime)
                    {
                        deltaDetectionTime = 0;
                        multiplicador = Mathf.Clamp(multiplicador + 1, 1, 32);
                        slider.value = multiplicador;
                        planetDifText.text = multiplicador + "";
                        planetDifText.transform.position = handle.transform.position + new Vector3(0.05f, 0.2f);
                        getDifString();
                        AudioManager.aManager.playSoundOnce(scroll);
                    }
                }
                else if (rePlayer.GetAxis("Vertical") < -0.2)
                {
                    deltaDetectionTime += Time.deltaTime;
                    if (deltaDetectionTime >= detectionTime)
                    {
                        deltaDetectionTime = 0;
                        multiplicador = Mathf.Clamp(multiplicador - 1, 1, 32);
                        slider.value = multiplicador;
                        planetDifText.text = multiplicador + "";
                        planetDifText.transform.position = handle.transform.position + new Vector3(0.05f, 0.2f);
                        getDifString();
                        AudioManager.aManager.playSoundOnce(scroll);
                    }
                }
                else
                {
                    deltaDetectionTime = detectionTime;
                }
            }
        }

        void setPlanetPosAV(float f)
        {
            /* Llegadas a puntos iniciales y finales:
             *  Punto inicial: Full start + design start
             *  Show point: Idle
             *  Back point: Ready for show
             *  Final point: Ready to back
             */

            //Avance
            if (selectedPlanet >= 0)
            {
                // The planet being left goes from showPoint to finalPoint and grows from maxSize
                // to OutsideMaxSize. x is linear and y uses SmoothStep, so the path bends when the
                // two points differ in both x and y.
                planetArray[selectedPlanet].planet.position =
                    new Vector3(Mathf.Lerp(showPoint.position.x, finalPoint.position.x, f),
                    Mathf.SmoothStep(showPoint.position.y, finalPoint.position.y, f),
                    planetArray[selectedPlanet].planet.position.z);
                planetArray[selectedPlanet].planet.localScale = new Vector3(Mathf.Lerp(maxSize, OutsideMaxSize, f), Mathf.Lerp(maxSize, OutsideMaxSize, f));
            }
            //planeta del medio
            if (selectedPlanet + 1 < planetArray.Length)
            {
                // The next planet moves from backPoint into showPoint and grows from minSize to
                // maxSize.
                planetArray[selectedPlanet + 1].planet.position =
                        new Vector3(Mathf.Lerp(backPoint.position.x, showPoint.position.x, f),
                        Mathf.SmoothStep(backPoint.position.y, showPoint.position.y, f),
                        planetArray[selectedPlanet + 1].planet.position.z);
                planetArray[selectedPlanet + 1].planet.localScale = new Vector3(Mathf.Lerp(minSize, maxSize, f), Mathf.Lerp(minSize, maxSize, f));
            }

            //planeta segundo
            if (selectedPlanet + 2 < planetArray.Length)
            {
                // The planet after that enters from initialPoint to backPoint and grows from zero
                // to minSize.
                planetArray[selectedPlanet + 2].planet.position =
                        new Vector3(Mathf.Lerp(initialPoint.position.x, backPoint.position.x, f),
                        Mathf.SmoothStep(initialPoint.position.y, backPoint.position.y, f),
                        planetArray[selectedPlanet + 2].planet.position.z);
                planetArray[selectedPlanet + 2].planet.localScale = new Vector3(Mathf.Lerp(0, minSize, f), Mathf.Lerp(0, minSize, f));
            }

            //Movement of stars - avance
            foreach (StarsArray star in stars)
            {
                // Stars move from the values for index selectedPlanet to those for the next index.
                // At the opening advance (-1) with scale 0.1 and mov 2, the scale goes from 0.9 to
                // 1 and x from 2 to 0.
                foreach (Transform t in star.stars)
                {
                    //scale
                    t.localScale = new Vector3(Mathf.Lerp(1 + selectedPlanet *
                        star.scale, 1 + (selectedPlanet + 1) * star.scale, f),
                        Mathf.Lerp(1 + selectedPlanet * star.scale,
                        1 + (selectedPlanet + 1) * star.scale, f), 1);

                    //Mov
                    t.position = new Vector3(Mathf.Lerp(0 - selectedPlanet * star.mov,
                         0 - (selectedPlanet + 1) * star.mov, f), t.position.y, t.position.z);
                }
            }
        }

        /// <summary>
        /// Reverses one advance step. Progress comes from the deltaTime field rather than the
        /// parameter; at the final call with 1f the field is already clamped to 1, so both agree.
        /// </summary>
        void setPlanetPosRE(float f)
        {
            /* Llegadas a puntos iniciales y finales:
             *  Punto inicial: Full start + design start
             *  Show point: Idle
             *  Back point: Ready for show
             *  Final point: Ready to back
             */

            //core
            planetArray[selectedPlanet].planet.position =
                new Vector3(Mathf.Lerp(showPoint.position.x, backPoint.position.x, deltaTime),
                Mathf.SmoothStep(showPoint.position.y, backPoint.position.y, deltaTime),
                planetArray[selectedPlanet].planet.position.z);
            // The shown planet returns to backPoint and shrinks from maxSize to minSize.
            planetArray[selectedPlanet].planet.localScale = new Vector3(Mathf.Lerp(maxSize, minSize, deltaTime), Mathf.Lerp(maxSize, minSize, deltaTime));

            //Previous planet
            if (selectedPlanet - 1 >= 0)
            {
                // The previous planet comes back from finalPoint to showPoint and shrinks from
                // OutsideMaxSize to maxSize.
                planetArray[selectedPlanet - 1].planet.position =
                        new Vector3(Mathf.Lerp(finalPoint.position.x, showPoint.position.x, deltaTime),
                        Mathf.SmoothStep(finalPoint.position.y, showPoint.position.y, deltaTime),
                        planetArray[selectedPlanet - 1].planet.position.z);
                planetArray[selectedPlanet - 1].planet.localScale = new Vector3(Mathf.Lerp(OutsideMaxSize, maxSize, deltaTime), Mathf.Lerp(OutsideMaxSize, maxSize, deltaTime));
            }

            //Next planet
            if (selectedPlanet + 1 < planetArray.Length)
            {
                // The next planet goes back from backPoint to initialPoint and shrinks to zero.
                planetArray[selectedPlanet + 1].planet.position =
                        new Vector3(Mathf.Lerp(backPoint.position.x, initialPoint.position.x, deltaTime),
                        Mathf.SmoothStep(backPoint.position.y, initialPoint.position.y, deltaTime),
                        planetArray[selectedPlanet + 1].planet.position.z);
                planetArray[selectedPlanet + 1].planet.localScale = new Vector3(Mathf.Lerp(minSize, 0f, deltaTime), Mathf.Lerp(minSize, 0f, deltaTime));
            }

            //Movement of stars - vuelta
            foreach (StarsArray star in stars)
            {
                foreach (Transform t in star.stars)
                {
                    //scale
                    t.localScale = new Vector3(Mathf.Lerp(1 + selectedPlanet * star.scale,
                        1 + (selectedPlanet - 1) * star.scale, deltaTime), Mathf.Lerp(1 + selectedPlanet * star.scale,
                        1 + (selectedPlanet - 1) * star.scale, deltaTime), 1);
                    //Mov
                    t.position = new Vector3(Mathf.Lerp(0 - selectedPlanet * star.mov,
                        0 - (selectedPlanet - 1) * star.mov, deltaTime),
                        t.position.y, t.position.z);
                }
            }
        }

        /// <summary>
        /// Picks the header from the multiplier in bands of four, from 1-4 up to 29-32 and above;
        /// for example, 13 falls in the 13-16 band and gets "That's something".
        /// </summary>
        void getDifString()
        {
            //2 dificultades por trio
            if (multiplicador <= 4)
            {
                planetDifHeader.text = "Little baby";
            }
            else if (multiplicador <= 8)
            {
                planetDifHeader.text = "Little kid";
            }
            else if (multiplicador <= 12)
            {
                planetDifHeader.text = "Meh";
            }
            else if (multiplicador <= 16)
            {
                planetDifHeader.text = "That's something";
            }
            else if (multiplicador <= 20)
            {
                planetDifHeader.text = "Make me proud";
            }
            else if (multiplicador <= 24)
            {
                planetDifHeader.text = "Are you sure?";
            }
            else if (multiplicador <= 28)
            {
                planetDifHeader.text = "You like pain";
            }
            else
            {
                planetDifHeader.text = "You must be crazy";
            }
        }

        string getRandomString()
        {
            string randomString = string.Empty;
            // Twelve letters, each picked with the integer form of Random.Range, whose upper bound
            // is exclusive, so indices run from 0 to 25.
            for (int i = 0; i < 12; i++)
            {
                randomString += glyphs[Random.Range(0, glyphs.Length)];
            }
            return randomString;
        }
}
