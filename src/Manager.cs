/*
 * Runs a practice player for improvised rapping over beats. The user picks a beat, a style and
 * volumes, and Update then drives the chosen style each frame, along with background crossfades,
 * the time display and ad pauses. The selected style's name in StyleName.text acts as the mode
 * switch for Update and HideStyleInfo. beatPlaying holds the current beat, CurrentGrito and
 * TurnoReplicaStyle track the presenter's shout sequence, and styleIndex walks the shuffled word
 * lists. SelectStyle shows an info panel, and closing it through HideStyleInfo arms the style. In
 * battle mode, SelectBatallaBeat arms the shouts, and SubirAudioBatalla uploads the trimmed
 * microphone recording.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using UnityEngine.Advertisements;
using UnityEngine.Audio;

public class Manager : MonoBehaviour
{

    /// <summary>
    /// The beat currently selected; SelectBeat replaces it with the AudioSource on the clicked
    /// button, and most methods check it for null before use.
    /// </summary>
    public AudioSource beatPlaying = new AudioSource();

    public int idBatallando;
    public float tiempoBatallaReal;
    public UILabel tiempoBatallaRealLabel;

    /// <summary>
    /// While false, Update may show an ad and pauses the beat while the ad is on screen.
    /// </summary>
    private bool isFullVersion;

    public GameObject cargandoBeat;
    /// <summary>
    /// While true, Update steps through the shout sequence for the style in StyleName; it is
    /// cleared after the closing shout and whenever a beat or style is chosen.
    /// </summary>
    public bool TurnoReplicaStyle;
    /// <summary>
    /// Seconds of beat time between shouts, set from the clip length in HideStyleInfo and
    /// SelectBatallaBeat.
    /// </summary>
    public float tiempoEntreGritos;
    /// <summary>
    /// Number of the next shout step; each step in Update fires only when this matches, so each
    /// shout plays at most once per run.
    /// </summary>
    public int CurrentGrito;

    /// <summary>
    /// Index 0 is the opening shout, 1 and 2 are picked by Random.Range(1, 3), whose integer
    /// maximum is exclusive, 3 marks the change of rounds and 4 closes; at least five clips are
    /// needed.
    /// </summary>
    public AudioClip[] VocesPresentador;

    public GameObject PlayPauseButton;
    public GameObject[] BeatsButtons;

    /// <summary>
    /// Toggled by ClickRandomBeat; while true, Update jumps to a random beat when the current one
    /// nears its end.
    /// </summary>
    private bool randomBeat;
    public TweenScale TweenxSecondConfig;
    public TweenScale TweenStyleInfo;

    public UILabel StyleInfoLabel;
    public UIInput XSecondInput;
    public UILabel StyleWord;

    /// <summary>
    /// Static, so these groups are shared by every Manager and can be read without a reference to
    /// an instance.
    /// </summary>
    public static AudioMixerGroup StyleMixer;
    public static AudioMixerGroup BeatMixer;

    /// <summary>
    /// Records a user pause, so the ad handling in Update does not resume a beat the user stopped.
    /// </summary>
    private bool isPause;

    public Texture2D[] backgroundsTextures;
    public UITexture Background1;
    public UITexture Background2;

    public List<string> ListaDeConceptos;
    public List<string> ListaDeSustantivos;
    public List<string> ListaDeEmociones;

    public AudioMixer MasterMixer;

    public UILabel BeatName;
    public UILabel StyleName;
    public UnityEngine.UI.Text BeatTime;
    public UISlider BeatPercentageSlider;

    /// <summary>
    /// Accumulates frame time and is reset to 0 each time the background changes.
    /// </summary>
    private float timeBackgroundChange;
    public float SecondsForBackgroundChange;

    /// <summary>
    /// Counts seconds towards the next timed word; timeForXsecondsReset is the interval, and 0
    /// turns the timed word off.
    /// </summary>
    private float xSeconds;
    private float timeForXsecondsReset = 10;
    public GameObject xSecondsChange;

    /// <summary>
    /// Position in the shuffled word list currently in use; SelectStyle resets it to 0.
    /// </summary>
    private int styleIndex;

    /// <summary>
    /// Lowered by SelectBeat when a beat that ran past 20 seconds is replaced; when it reaches 0,
    /// Update shows an ad and sets it back to 3.
    /// </summary>
    private int advCounter = 3;
    void Awake()
    {
        // FindMatchingGroups returns an array, so indexing [0] throws if the mixer has no group
        // matching the path.
        StyleMixer = MasterMixer.FindMatchingGroups("Style")[0];
        BeatMixer = MasterMixer.FindMatchingGroups("Beat")[0];

        // Ads are set up only where the platform supports them; precaching lets
        // Advertisement.isReady become true later in Update.
        if (Advertisement.isSupported)
        {
            Advertisement.allowPrecache = true;
            Advertisement.Initialize("YOUR_GAME_ID", false);
        }
    }

    void Start()
    {
        // Keeps the screen on while beats play for long stretches.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Hides the word popup until ShowStyleWord tweens it in.
        StyleWord.transform.parent.localScale = Vector3.zero;
        // Resources.Load returns null for a missing asset, so the ToString call would then throw.
        // Splitting on runs of whitespace gives one word per entry, but leading or trailing
        // whitespace adds an empty entry.
        TextAsset asset = Resources.Load("Sustantivos") as TextAsset;
        String[] words = Regex.Split(asset.ToString(), "\\s+");
        for (int i = 0; i < words.Length; i++)
        {
            ListaDeSustantivos.Add(words[i]);
        }
        TextAsset asset2 = Resources.Load("Emociones") as TextAsset;
        String[] words2 = Regex.Split(asset2.ToString(), "\\s+");
        for (int i = 0; i < words2.Length; i++)
        {
            ListaDeEmociones.Add(words2[i]);
        }
        TextAsset asset3 = Resources.Load("Temas") as TextAsset;
        // Concepts are split on hyphens instead of whitespace, so one concept can hold several
        // words.
        String[] words3 = Regex.Split(asset3.ToString(), "-");
        for (int i = 0; i < words3.Length; i++)
        {
            ListaDeConceptos.Add(words3[i]);
        }
    }

    void Update()
    {
        // In the last half second of the clip, SelectBeat restarts playback from 0 on a random
        // beat, which makes this test false on the next frame. The scroll list then centres on
        // that beat's button.
        if (beatPlaying != null && beatPlaying.time > beatPlaying.clip.length - 0.5f && randomBeat == true)
        {
            GameObject randomBeatButton = BeatsButtons[UnityEngine.Random.Range(0, BeatsButtons.Length)];
            SelectBeat(randomBeatButton, PlayPauseButton);
            randomBeatButton.transform.parent.GetComponent<UICenterOnChild>().CenterOn(randomBeatButton.transform);
        }
        // Shout steps are tested in order. Each one fires when beat time passes its multiple of
        // tiempoEntreGritos and CurrentGrito equals its number, so a large jump in time can fire
        // several steps in one frame.
        if (beatPlaying != null && beatPlaying.isPlaying && TurnoReplicaStyle == true)
        {
            switch (StyleName.text)
            {
                // Example: with a 120 s clip, the interval is 120 / 4 = 30 s. Random shouts play
                // at 30 s and 90 s, index 3 plays at 60 s, and the closing shout starts at 120
                // minus its own length so it ends with the beat.
                case "Una ronda y una replica":
                    if (beatPlaying.time >= tiempoEntreGritos && CurrentGrito == 1)
                    {
                        this.GetComponent<AudioSource>().clip = VocesPresentador[UnityEngine.Random.Range(1, 3)];
                        this.GetComponent<AudioSource>().Play();
                        CurrentGrito++;

                    }
                    if (beatPlaying.time >= tiempoEntreGritos * 2 && CurrentGrito == 2)
                    {
                        this.GetComponent<AudioSource>().clip = VocesPresentador[3];
                        this.GetComponent<AudioSource>().Play();
                        CurrentGrito++;
                    }
                    if (beatPlaying.time >= tiempoEntreGritos * 3 && CurrentGrito == 3)
                    {
                        this.GetComponent<AudioSource>().clip = VocesPresentador[UnityEngine.Random.Range(1, 3)];
                        this.GetComponent<AudioSource>().Play();
                        CurrentGrito++;
                    }
                    if (beatPlaying.time >= beatPlaying.clip.length - VocesPresentador[4].length && CurrentGrito == 4)
                    {
                        this.GetComponent<AudioSource>().clip = VocesPresentador[4];
                        this.GetComponent<AudioSource>().Play();
                        TurnoReplicaStyle = false;
                    }
                    break;
                // Example: with a 120 s clip, the interval is 120 / 6 = 20 s. Shouts play at 20,
                // 40, 60 (index 3, the change of rounds), 80 and 100 s, and the closing shout
                // plays at the end.
                case "Dos rondas y una replica":
                    if (beatPlaying.time >= tiempoEntreGritos && CurrentGrito == 1)
                    {
                        this.GetComponent<AudioSource>().clip = VocesPresentador[UnityEngine.Random.Range(1, 3)];
                        this.GetComponent<AudioSource>().Play();
                        CurrentGrito++;

                    }
                    if (beatPlaying.time >= tiempoEntreGritos * 2 && CurrentGrito == 2)
                    {
                        this.GetComponent<AudioSource>().clip = VocesPresentador[UnityEngine.Random.Range(1, 3)];
                        this.GetComponent<AudioSource>().Play();
                        CurrentGrito++;
                    }
                    if (beatPlaying.time >= tiempoEntreGritos * 3 && CurrentGrito == 3)
                    {
                        this.GetComponent<AudioSource>().clip = VocesPresentador[UnityEngine.Random.Range(1, 3)];
                        this.GetComponent<AudioSource>().Play();
                        CurrentGrito++;
                    }
                    if (beatPlaying.time >= tiempoEntreGritos * 4 && CurrentGrito == 4)
                    {
                        this.GetComponent<AudioSource>().clip = VocesPresentador[3];
                        this.GetComponent<AudioSource>().Play();
                        CurrentGrito++;
                    }
                    if (beatPlaying.time >= tiempoEntreGritos * 5 && CurrentGrito == 5)
                    {
                        this.GetComponent<AudioSource>().clip = VocesPresentador[UnityEngine.Random.Range(1, 3)];
                        this.GetComponent<AudioSource>().Play();
                        CurrentGrito++;
                    }
                    if (beatPlaying.time >= beatPlaying.clip.length - VocesPresentador[4].length && CurrentGrito == 6)
                    {
                        this.GetComponent<AudioSource>().clip = VocesPresentador[4];
                        this.GetComponent<AudioSource>().Play();
                        TurnoReplicaStyle = false;
                    }
                    break;
                // Counts the battle time down each frame and shows it rounded to whole seconds.
                // Every shout here also starts SubirAudioBatalla, which stops the beat two seconds
                // later, and this ends the isPlaying condition above.
                case "Batalla":
                    tiempoBatallaReal -= Time.deltaTime;
                    tiempoBatallaRealLabel.text = tiempoBatallaReal.ToString("0");

                    if (beatPlaying.time >= tiempoEntreGritos && CurrentGrito == 1)
                    {
                        this.GetComponent<AudioSource>().clip = VocesPresentador[1];
                        this.GetComponent<AudioSource>().Play();
                        StartCoroutine(SubirAudioBatalla(idBatallando));
                        CurrentGrito++;

                    }
                    if (beatPlaying.time >= tiempoEntreGritos * 2 && CurrentGrito == 2)
                    {
                        this.GetComponent<AudioSource>().clip = VocesPresentador[1];
                        this.GetComponent<AudioSource>().Play();
                        StartCoroutine(SubirAudioBatalla(idBatallando));
                        CurrentGrito++;
                    }
                    if (beatPlaying.time >= tiempoEntreGritos * 3 && CurrentGrito == 3)
                    {
                        this.GetComponent<AudioSource>().clip = VocesPresentador[1];
                        this.GetComponent<AudioSource>().Play();
                        StartCoroutine(SubirAudioBatalla(idBatallando));
                        CurrentGrito++;
                    }
                    if (beatPlaying.time >= beatPlaying.clip.length - VocesPresentador[4].length && CurrentGrito == 4)
                    {
                        this.GetComponent<AudioSource>().clip = VocesPresentador[4];
                        this.GetComponent<AudioSource>().Play();
                        StartCoroutine(SubirAudioBatalla(idBatallando));
                        TurnoReplicaStyle = false;
                    }
                    break;
            }
        }
        // Timed words run only while a beat plays, the style info panel is shrunk to zero, the
        // interval is positive and no shout sequence is active.
        if (beatPlaying != null && beatPlaying.isPlaying && TweenStyleInfo.transform.localScale == Vector3.zero && (timeForXsecondsReset > 0) && TurnoReplicaStyle == false)
        {
            xSeconds += Time.deltaTime;
            if (xSeconds >= timeForXsecondsReset)
            {
                xSeconds = 0;
                // If speech is still playing, this tick passes with no word. xSeconds is already
                // reset, so the next try comes a full interval later.
                if (!PhaaxTTS.IsPlaying())
                {
                    switch (StyleName.text)
                    {
                        case "Sustantivos":
                            string randomSustantivo = ListaDeSustantivos[styleIndex];
                            styleIndex++;
                            // Wrapping styleIndex to 0 makes the shuffled list repeat in the same
                            // order once every word has been used.
                            if (styleIndex >= ListaDeSustantivos.Count)
                            {
                                styleIndex = 0;
                            }
                            if (!PhaaxTTS.IsPlaying() && !PhaaxTTS.IsLoading())
                            {
                                PhaaxTTS.Say("es_es", randomSustantivo, 1.0f, 2.0f);
                            }
                            // The word is still shown on screen when speech is busy or loading;
                            // only the spoken part is skipped.
                            StartCoroutine(ShowStyleWord(randomSustantivo));
                            break;
                        case "Emociones":
                            string randomEmocion = ListaDeEmociones[styleIndex];
                            styleIndex++;
                            if (styleIndex >= ListaDeEmociones.Count)
                            {
                                styleIndex = 0;
                            }
                            if (!PhaaxTTS.IsPlaying() && !PhaaxTTS.IsLoading())
                            {
                                PhaaxTTS.Say("es_es", randomEmocion, 1.0f, 2.0f);
                            }
                            StartCoroutine(ShowStyleWord(randomEmocion));
                            break;
                        // Conceptos has no timed word; its concept is given once, in
                        // HideStyleInfo.
                        case "Conceptos":
                            break;
                    }
                }
            }
        }

        if (isFullVersion == false && Advertisement.isReady())
        {
            if (advCounter <= 0)
            {
                // options.pause asks the ad library to pause the game while the ad is shown; the
                // result callback is left empty.
                ShowOptions options = new ShowOptions();
                options.pause = true;
                options.resultCallback = result =>
                {

                };
                Advertisement.Show(null, options);
                advCounter = 3;
            }
            // The beat is held paused while the ad is on screen. After the ad, it resumes only if
            // the user had not paused it.
            if (Advertisement.isShowing)
            {
                beatPlaying.Pause();
            }
            else if (isPause == false && beatPlaying != null)
            {
                beatPlaying.UnPause();
            }
        }

        // These UI refreshes run every frame, whatever the style.
        ChangeBackground(Background1, Background2);
        ShowBeatTime();
        SetBeatPercentage(BeatPercentageSlider);
    }

    /// <summary>
    /// A second call within three seconds replaces the text, and the earlier coroutine's reverse
    /// tween then hides the new word early.
    /// </summary>
    public IEnumerator ShowStyleWord(string palabra)
    {
        StyleWord.text = palabra;
        StyleWord.transform.parent.GetComponent<TweenScale>().PlayForward();
        yield return new WaitForSeconds(3);
        StyleWord.transform.parent.GetComponent<TweenScale>().PlayReverse();
    }

    /// <summary>
    /// Two stacked textures crossfade. The one at alpha 0 gets a random texture and fades in while
    /// the other fades out, and the same texture may be picked twice in a row. Midway through a
    /// fade neither is at 0, so the else branch runs.
    /// </summary>
    public void ChangeBackground(UITexture background1, UITexture background2)
    {
        timeBackgroundChange += Time.deltaTime;
        if (timeBackgroundChange >= SecondsForBackgroundChange)
        {
            timeBackgroundChange = 0;

            if (background1.alpha == 0)
            {
                int texturaIndex = UnityEngine.Random.Range(0, backgroundsTextures.Length);
                background1.mainTexture = backgroundsTextures[texturaIndex];
                background1.GetComponent<TweenAlpha>().PlayForward();
                background2.GetComponent<TweenAlpha>().PlayReverse();
            }
            else
            {
                int texturaIndex = UnityEngine.Random.Range(0, backgroundsTextures.Length);
                background2.mainTexture = backgroundsTextures[texturaIndex];
                background1.GetComponent<TweenAlpha>().PlayReverse();
                background2.GetComponent<TweenAlpha>().PlayForward();
            }
        }
    }

    public void SelectBeat(GameObject button, GameObject pausePlayButton)
    {
        // Ignored while the battle panel is open, so beat, style, play and volume controls cannot
        // interfere with a battle.
        if (GetComponent<ManagerBatalla>().batallaPanel.gameObject.activeSelf == false)
        {
            // Shows the loading indicator only when the clip's audio data is not yet loaded.
            if (button.GetComponent<AudioSource>().clip.loadState != AudioDataLoadState.Loaded)
            {
                cargandoBeat.GetComponent<TweenAlpha>().ResetToBeginning();
                cargandoBeat.GetComponent<TweenAlpha>().PlayForward();
            }
            // Stops the presenter and ends any shout sequence, so steps timed for the old beat do
            // not fire on the new one.
            this.GetComponent<AudioSource>().Stop();
            TurnoReplicaStyle = false;
            BeatName.text = button.name;
            if (beatPlaying != null)
            {
                if (beatPlaying.time > 20)
                {
                    advCounter--;
                }
                beatPlaying.Stop();
            }
            // Child 1 is the icon shown while playing and child 0 the one shown while paused;
            // PlayPause reads the same children.
            pausePlayButton.transform.GetChild(0).gameObject.SetActive(false);
            pausePlayButton.transform.GetChild(1).gameObject.SetActive(true);
            beatPlaying = button.GetComponent<AudioSource>();
            beatPlaying.Play();
        }
    }
    public void SelectStyle(GameObject button)
    {
        if (GetComponent<ManagerBatalla>().batallaPanel.gameObject.activeSelf == false)
        {
            TurnoReplicaStyle = false;
            // The button's name becomes the style, and it must match the case strings used here,
            // in Update and in HideStyleInfo exactly.
            StyleName.text = button.name;
            switch (button.name)
            {
                case "Emociones":
                    // Each word style restarts at index 0 of a freshly shuffled list.
                    styleIndex = 0;
                    Shuffle(ListaDeEmociones);
                    ShowStyleInfo("Emociones al azar son reproducidas por Google Voice(Necesita Internet)");
                    break;
                case "Sustantivos":
                    styleIndex = 0;
                    Shuffle(ListaDeSustantivos);
                    ShowStyleInfo("Palabras al azar son reproducidas por Google Voice(Necesita internet)");
                    break;
                case "Una ronda y una replica":
                    // Shout styles only show a notice here; HideStyleInfo arms them, and only when
                    // a beat is selected.
                    if (beatPlaying != null)
                    {
                        ShowStyleInfo("El presentador 'Tano' separara las rondas con sus clasicos gritos");
                    }
                    else
                    {
                        ShowStyleInfo("Para usar este estilo primero debe elegir un beat");
                    }
                    break;
                case "Dos rondas y una replica":
                    if (beatPlaying != null)
                    {
                        ShowStyleInfo("El presentador 'Tano' separara las rondas con sus clasicos gritos");
                    }
                    else
                    {
                        ShowStyleInfo("Para usar este estilo primero debe elegir un beat");
                    }
                    break;
                case "Conceptos":
                    Shuffle(ListaDeConceptos);
                    ShowStyleInfo("Concepto al azar para improvisar sobre el beat");
                    break;
                // Only the interval label changes to 0 here.
                case "None":
                    xSecondsChange.GetComponentInChildren<UILabel>().text = "0";
                    break;
            }
        }
    }

    public void PlayPause(GameObject button)
    {
        if (GetComponent<ManagerBatalla>().batallaPanel.gameObject.activeSelf == false)
        {
            // Child 0 being active means the player is paused, so this branch resumes. The icons
            // swap even when no beat is selected.
            if (button.transform.GetChild(0).gameObject.activeSelf)
            {
                if (beatPlaying != null)
                {
                    isPause = false;
                    beatPlaying.UnPause();
                }
                button.transform.GetChild(0).gameObject.SetActive(false);
                button.transform.GetChild(1).gameObject.SetActive(true);

            }
            else
            {
                if (beatPlaying != null)
                {
                    isPause = true;
                    beatPlaying.Pause();
                }
                button.transform.GetChild(0).gameObject.SetActive(true);
                button.transform.GetChild(1).gameObject.SetActive(false);
            }
        }
    }

    public void ShowBeatTime()
    {
        if (beatPlaying != null)
        {
            // Example: a time of 75.4 s gives "01:15", and a clip of 200 s gives "03:20", shown as
            // "01:15 / 03:20".
            string minutes = Mathf.Floor(beatPlaying.time / 60).ToString("00");
            string seconds = Mathf.Floor(beatPlaying.time % 60).ToString("00");

            float AudioTimeLength = beatPlaying.clip.length;
            string minutesLength = Mathf.Floor(AudioTimeLength / 60).ToString("00");
            string secondsLength = Mathf.Floor(AudioTimeLength % 60).ToString("00");

            //mostrar el tiempo  del audio
            BeatTime.text = minutes + ":" + seconds + " / " + minutesLength + ":" + secondsLength;

        }
    }
    public void SetBeatVolume(float vol)
    {
        if (GetComponent<ManagerBatalla>().batallaPanel.gameObject.activeSelf == false)
        {
            // Maps the slider value 0..1 to 0..-40 dB on the exposed mixer parameter "BeatVolume";
            // for example, 0.5 gives -20 dB.
            MasterMixer.SetFloat("BeatVolume", -(vol * 40));
        }
    }
    public void SetStyleVolume(float vol)
    {
        if (GetComponent<ManagerBatalla>().batallaPanel.gameObject.activeSelf == false)
        {
            // Same mapping over 0..-50 dB; for example, 0.5 gives -25 dB.
            MasterMixer.SetFloat("StyleVolume", -(vol * 50));
        }
    }

    public void SetBeatPercentage(UISlider SliderPer)
    {
        if (beatPlaying != null)
        {
            // The slider shows the fraction played; for example, 30 s into a 120 s clip gives
            // 0.25.
            SliderPer.value = beatPlaying.time / beatPlaying.clip.length;
        }
    }

    public void ShowXSecondConfig()
    {
        TweenxSecondConfig.PlayForward();
    }

    public void HideXSecondConfig(UIInput tiempo)
    {
        float segundos;
        // Text that is not a number is treated as 10 seconds.
        if (!float.TryParse(tiempo.value, out segundos))
        {
            segundos = 10;
        }
        // Values above 10 are used as typed, the exact text "0" turns timed words off, and
        // anything else, such as "5" or "0.0", becomes 10.
        if (segundos > 10)
        {
            xSecondsChange.GetComponentInChildren<UILabel>().text = tiempo.value;
            timeForXsecondsReset = segundos;
        }
        else if (tiempo.value == "0")
        {
            xSecondsChange.GetComponentInChildren<UILabel>().text = "0";
            timeForXsecondsReset = 0;
        }
        else
        {
            xSecondsChange.GetComponentInChildren<UILabel>().text = "10";
            timeForXsecondsReset = 10;
        }
        // Starting the counter five seconds short of the entered value makes the first word come
        // about five seconds later. For example, 30 gives xSeconds 25 and a word after 5 s, while
        // "5" gives xSeconds 0 against an interval of 10, so the first word comes after 10 s.
        xSeconds = segundos - 5;
        TweenxSecondConfig.PlayReverse();
    }

    public void OnlyHideXSecondConfig()
    {
        TweenxSecondConfig.PlayReverse();
    }
    public void ShowStyleInfo(string texto)
    {
        // While this panel is scaled up, Update's timed words stay paused.
        TweenStyleInfo.PlayForward();
        StyleInfoLabel.text = texto;
    }
    public void HideStyleInfo()
    {
        TweenStyleInfo.PlayReverse();
        // Closing the panel starts the style. Resetting xSeconds puts the next timed word a full
        // interval after the first one given here.
        xSeconds = 0;
        if (!PhaaxTTS.IsPlaying())
        {
            switch (StyleName.text)
            {
                case "Sustantivos":
                    string randomSustantivo = ListaDeSustantivos[styleIndex];
                    styleIndex++;
                    if (!PhaaxTTS.IsPlaying())
                    {
                        PhaaxTTS.Say("es_es", randomSustantivo, 1.0f, 2.0f);
                    }
                    StartCoroutine(ShowStyleWord(randomSustantivo));
                    break;
                case "Emociones":
                    string randomEmocion = ListaDeEmociones[styleIndex];
                    styleIndex++;
                    if (!PhaaxTTS.IsPlaying())
                    {
                        PhaaxTTS.Say("es_es", randomEmocion, 1.0f, 2.0f);
                    }
                    StartCoroutine(ShowStyleWord(randomEmocion));
                    break;
                case "Una ronda y una replica":
                    // Resets the step counter, sets the interval to a quarter of the clip and
                    // restarts the beat from 0, so Update's thresholds count from the opening
                    // shout. CurrentGrito then becomes 1, which enables the first step in Update.
                    if (beatPlaying != null)
                    {
                        CurrentGrito = 0;
                        TurnoReplicaStyle = true;
                        tiempoEntreGritos = beatPlaying.clip.length / 4;
                        beatPlaying.Stop();
                        beatPlaying.Play();
                        this.GetComponent<AudioSource>().clip = VocesPresentador[0];
                        this.GetComponent<AudioSource>().Play();
                        CurrentGrito++;
                    }
                    break;
                case "Dos rondas y una replica":
                    if (beatPlaying != null)
                    {
                        CurrentGrito = 0;
                        TurnoReplicaStyle = true;
                        // Uses sixths of the clip for two rounds and a reply; otherwise the same
                        // as the case above.
                        tiempoEntreGritos = beatPlaying.clip.length / 6;
                        beatPlaying.Stop();
                        beatPlaying.Play();
                        this.GetComponent<AudioSource>().clip = VocesPresentador[0];
                        this.GetComponent<AudioSource>().Play();
                        CurrentGrito++;
                    }
                    break;
                case "Conceptos":
                    // Takes the first entry of the list that SelectStyle shuffled, so each
                    // selection of the style gives a random concept.
                    string randomConcepto = ListaDeConceptos[0];
                    styleIndex++;
                    if (!PhaaxTTS.IsPlaying())
                    {
                        PhaaxTTS.Say("es_es", randomConcepto, 1.0f, 2.0f);
                    }
                    StartCoroutine(ShowStyleWord(randomConcepto));
                    break;
            }
        }
    }

    public void ClickRandomBeat(GameObject texture)
    {
        // Tints the button green while random beats are on and white while they are off.
        randomBeat = !randomBeat;
        texture.GetComponent<UITexture>().color = randomBeat ? Color.green : Color.white;
    }

    /// <summary>
    /// Shuffles the list in place with Fisher–Yates: n runs from Count-1 down to 1, and each
    /// position n is swapped with a random index from 0 to n. Lists of 0 or 1 items stay unchanged.
    /// </summary>
    public void Shuffle<T>(List<T> list)
    {
        System.Random rng = new System.Random();
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }

    }

    public void SelectBatallaBeat(int beatIndex)
    {
        // SelectBeat does nothing while the battle panel is open, so the beat only changes when
        // that panel is closed at this point.
        GameObject beat = BeatsButtons[beatIndex];
        SelectBeat(beat, PlayPauseButton);
        StyleName.text = "Batalla";

        CurrentGrito = 0;
        TurnoReplicaStyle = true;

        // Both values scale with the clip. For example, a 100 s clip gives 2 s between shouts and
        // a 4 s countdown, which matches the beat being stopped two seconds after the first shout.
        tiempoEntreGritos = beat.GetComponent<AudioSource>().clip.length / 50;
        tiempoBatallaReal = 2 + (beat.GetComponent<AudioSource>().clip.length) / 50;
        // Plays the opening shout and moves to step 1, so Update's battle case takes over from
        // here.
        this.GetComponent<AudioSource>().clip = VocesPresentador[0];
        this.GetComponent<AudioSource>().Play();
        CurrentGrito++;
    }

    public IEnumerator SubirAudioBatalla(int idBatalla)
    {
        // The wait lets the shout that started this coroutine play before the beat, the presenter
        // and the microphone recording are stopped.
        yield return new WaitForSeconds(2);
        tiempoBatallaRealLabel.text = "Enviando respuesta,aguarde...";
        beatPlaying.Stop();
        this.GetComponent<AudioSource>().Stop();
        // A null device name ends recording on the default microphone.
        Microphone.End(null);
        // The recording held by ManagerBatalla is trimmed of silence, and SavWav prepares it for
        // upload.
        AudioClip newClip = SavWav.TrimSilence(GetComponent<ManagerBatalla>().MicrophoneAudio.clip, 0);
        var recordBytes = SavWav.SaveBatalla(newClip);
        // The form sends the battle id, the player's name and the recording as fields IdBatalla,
        // Nombre and recordBytes.
        WWWForm form = new WWWForm();
        form.AddField("IdBatalla", idBatalla.ToString());
        form.AddField("Nombre", Player.nombre);
        form.AddField("recordBytes", recordBytes.ToString());
        WWW www = new WWW("http://battles.example/FreestyleRap/subirAudioBatalla.php", form);
        yield return www;
        Debug.Log(www.text);
        tiempoBatallaRealLabel.text = www.error == null ? "Respuesta enviada" : "Error al enviar la respuesta";
    }
    public void ComprarApp()
    {
        // Opens the store page of the full version.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.QuanoVio.FreestyleRapBattleFull");
    }
}
