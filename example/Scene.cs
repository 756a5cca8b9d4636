// The start: builds the scene as the Unity scene holds it, runs the player loop and takes typed commands
// (click NAME, type NAME TEXT, slide NAME VALUE, wait SECONDS, escape, show). Art and sound are blank placeholders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Audio;

public class Scene
{
    /// <summary>
    /// Handlers of the buttons made by Button, keyed by the button object. A click on any other
    /// visible UIButton falls back to SendMessage("OnClick").
    /// </summary>
    readonly Dictionary<GameObject, Action> clicks = new Dictionary<GameObject, Action>();
    /// <summary>
    /// Handlers of the sliders made by Slider, only BeatVolume and StyleVolume. The slide command
    /// looks its slider up here after setting the value, and another slider has no entry.
    /// </summary>
    readonly Dictionary<GameObject, Action<float>> slides = new Dictionary<GameObject, Action<float>>();
    /// <summary>
    /// Root of all that Run and Show can reach. The cameras, viewport corners and battle widget
    /// templates are made without a parent, so no command sees them.
    /// </summary>
    readonly GameObject ui;

    public Scene()
    {
        PlayerLoop.Clear();
        ui = new GameObject("UI");
        GameObject root = new GameObject("Manager");
        root.AddComponent<AudioSource>();
        Manager manager = root.AddComponent<Manager>();
        ManagerBatalla batalla = root.AddComponent<ManagerBatalla>();
        ManagerOptions options = root.AddComponent<ManagerOptions>();
        Login login = root.AddComponent<Login>();
        RecordManager record = root.AddComponent<RecordManager>();
        // The microphone source sits on its own child, apart from the AudioSource on Manager
        // itself.
        batalla.MicrophoneAudio = Add<AudioSource>("Microfono", root);

        manager.MasterMixer = new AudioMixer("Master", "Style", "Beat");
        manager.ListaDeSustantivos = new List<string>();
        manager.ListaDeEmociones = new List<string>();
        manager.ListaDeConceptos = new List<string>();
        // Silent presenter clips of 1.5, 1, 1, 1.5 and 2 seconds.
        manager.VocesPresentador = new[] { Silence("Presentador0", 1.5f), Silence("Presentador1", 1), Silence("Presentador2", 1), Silence("Presentador3", 1.5f), Silence("Presentador4", 2) };
        manager.backgroundsTextures = new[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
        manager.SecondsForBackgroundChange = 10;
        // Background1 starts opaque and Background2 transparent. Both carry a TweenAlpha.
        manager.Background1 = Fade(Add<UITexture>("Background1", ui), 1);
        manager.Background2 = Fade(Add<UITexture>("Background2", ui), 0);

        GameObject main = Make("Principal", ui);
        GameObject beats = Make("Beats", main);
        beats.AddComponent<UICenterOnChild>();
        manager.BeatsButtons = new GameObject[4];
        for (int i = 0; i < manager.BeatsButtons.Length; i++)
        {
            // Each beat button passes itself. PlayPauseButton is read only when the click happens,
            // which matters because it is assigned after this loop.
            manager.BeatsButtons[i] = Button("Beat" + (i + 1), beats, b => manager.SelectBeat(b, manager.PlayPauseButton));
            // Each beat has its own 180-second silent clip, which is 180000 samples at Silence's
            // rate.
            manager.BeatsButtons[i].AddComponent<AudioSource>().clip = Silence("Beat" + (i + 1), 180);
        }
        // One PlayPause button is shared by Manager, ManagerBatalla and RecordManager.
        manager.PlayPauseButton = batalla.PlayPauseButton = record.PlayPauseButton = Button("PlayPause", main, manager.PlayPause);
        Make("Play", manager.PlayPauseButton);
        // The Pause icon starts inactive, so Show and click skip it until it is activated.
        Make("Pause", manager.PlayPauseButton).SetActive(false);
        Button("RandomBeat", main, manager.ClickRandomBeat).AddComponent<UITexture>();
        // Each style handler gets its button object, whose name is the style. The names with
        // spaces still work with click, since click takes the whole rest of the line as the name.
        foreach (string estilo in new[] { "Sustantivos", "Emociones", "Conceptos", "Una ronda y una replica", "Dos rondas y una replica", "None" })
        {
            Button(estilo, main, manager.SelectStyle);
        }
        manager.xSecondsChange = Button("XSegundos", main, b => manager.ShowXSecondConfig());
        Label("XSegundosLabel", manager.xSecondsChange, "10");
        manager.BeatName = Label("BeatName", main, "");
        manager.StyleName = Label("StyleName", main, "None");
        manager.BeatTime = Add<UnityEngine.UI.Text>("BeatTime", main);
        manager.BeatPercentageSlider = Add<UISlider>("BeatProgress", main);
        Slider("BeatVolume", main, manager.SetBeatVolume);
        Slider("StyleVolume", main, manager.SetStyleVolume);
        Button("Comprar", main, b => manager.ComprarApp());
        record.RecButton = Button("Rec", main, b => record.StartStopRecord());
        Make("RecIcon", record.RecButton);
        Make("StopIcon", record.RecButton).SetActive(false);
        GameObject opciones = Button("Options", ui, b => options.ShowOptions());

        // StyleInfo and XSecondConfig start at scale zero, which Visible treats as hidden. Their
        // labels, inputs and buttons can be neither shown nor clicked until a TweenScale forward
        // sets scale one.
        manager.TweenStyleInfo = Make("StyleInfo", ui).AddComponent<TweenScale>();
        manager.TweenStyleInfo.transform.localScale = Vector3.zero;
        manager.StyleInfoLabel = Label("StyleInfoLabel", manager.TweenStyleInfo.gameObject, "");
        Button("AceptarInfo", manager.TweenStyleInfo.gameObject, b => manager.HideStyleInfo());
        // Palabra gets a TweenScale but keeps scale one, so StyleWord is visible from the start.
        GameObject palabra = Make("Palabra", ui);
        palabra.AddComponent<TweenScale>();
        manager.StyleWord = Label("StyleWord", palabra, "");
        manager.TweenxSecondConfig = Make("XSecondConfig", ui).AddComponent<TweenScale>();
        manager.TweenxSecondConfig.transform.localScale = Vector3.zero;
        manager.XSecondInput = Add<UIInput>("XSecondInput", manager.TweenxSecondConfig.gameObject);
        Button("AceptarXSegundos", manager.TweenxSecondConfig.gameObject, b => manager.HideXSecondConfig(manager.XSecondInput));
        Button("CancelarXSegundos", manager.TweenxSecondConfig.gameObject, b => manager.OnlyHideXSecondConfig());
        // CargandoBeat and PanelRecord start at alpha 0. Alpha plays no part in Visible, so both
        // panels and their children are still listed by show and can be clicked.
        manager.cargandoBeat = Fade(Add<UIWidget>("CargandoBeat", ui), 0).gameObject;

        record.PanelRecord = Fade(Add<UIWidget>("PanelRecord", ui), 0).gameObject;
        record.aud = record.PanelRecord.AddComponent<AudioSource>();
        record.recordTime = Add<UnityEngine.UI.Text>("RecordTime", record.PanelRecord);
        // Disabled, so Show leaves RecordTime out until it is enabled again.
        record.recordTime.enabled = false;
        record.RecordPercentajeSlider = Add<UISlider>("RecordProgress", record.PanelRecord);
        Button("PlayRecord", record.PanelRecord, b => record.PlayRecrod());
        // SaveRecord gets the save button's own UIButton, and CancelRecord gets the same one
        // through guardar.
        UIButton guardar = Button("SaveRecord", record.PanelRecord, b => record.SaveRecord(b.GetComponent<UIButton>())).GetComponent<UIButton>();
        Button("CancelRecord", record.PanelRecord, b => record.CancelRecord(guardar));
        record.ObjetosAOcultar = new[] { record.RecButton, opciones };

        GameObject panelOptions = options.PanelOptions = Make("PanelOptions", ui);
        // The options panel starts inactive, so nothing under it can be typed into, clicked or
        // shown until it is activated.
        panelOptions.SetActive(false);
        options.OcultarAlAbrirPanel = new List<GameObject> { main };
        login.nombreUsuario = options.usuario = Label("NombreUsuario", panelOptions, "Desconectado");
        login.monedasUsuario = Label("Money", panelOptions, "Money-0");
        login.Wins = Label("Wins", panelOptions, "Wins-0");
        login.Loses = Label("Loses", panelOptions, "Loses-0");
        login.Likes = Label("Likes", panelOptions, "Likes-0");
        // Order matters: index 0 is Login, whose label is added below, and indexes 2 to 5 are
        // disabled below.
        options.Botones = new[]
        {
            Button("Login", panelOptions, b => options.ShowLogin(options.LabelBtnLogin.color)),
            Button("Registro", panelOptions, b => options.ShowRegister()),
            Button("MisBatallas", panelOptions, b => { options.ShowMisFrees(); batalla.MostrarMisBatallas(); }),
            Button("TopBatallas", panelOptions, b => { options.ShowMejoresFrees(); batalla.MostrarTopBatallas(); }),
            Button("UltimasBatallas", panelOptions, b => { options.ShowUltimosFrees(); batalla.MostrarUltimasBatallas(); }),
            batalla.btnBatallar = Button("Batallar", panelOptions, b => batalla.Batallar())
        };
        // Made after the array, so the Login handler reads LabelBtnLogin and its color only at
        // click time, when the color is already black.
        options.LabelBtnLogin = Label("LoginLabel", options.Botones[0], "Login");
        options.LabelBtnLogin.color = Color.black;
        // Starting at 2 leaves Login and Registro usable. MisBatallas, TopBatallas,
        // UltimasBatallas and Batallar are disabled, and a click on them only runs a frame.
        for (int i = 2; i < options.Botones.Length; i++)
        {
            UIButton boton = options.Botones[i].GetComponent<UIButton>();
            boton.enabled = false;
            // Gives the disabled buttons the gray disabled color as their default look.
            boton.defaultColor = boton.disabledColor;
        }

        login.LoginHud = Make("PanelLogin", panelOptions);
        login.usuarioLabel = Add<UIInput>("Usuario", login.LoginHud);
        login.passwordLabel = Add<UIInput>("Clave", login.LoginHud);
        Button("Conectar", login.LoginHud, b => login.Conectar());
        Button("CrearCuenta", login.LoginHud, b => login.BtnRegistrar());
        login.RegisterHud = Make("PanelRegistro", panelOptions);
        login.usuarioLabelReg = Add<UIInput>("UsuarioRegistro", login.RegisterHud);
        login.passwordLabelReg = Add<UIInput>("ClaveRegistro", login.RegisterHud);
        login.confirmPasswordLabelReg = Add<UIInput>("ConfirmarClave", login.RegisterHud);
        login.emailReg = Add<UIInput>("Email", login.RegisterHud);
        Button("Registrar", login.RegisterHud, b => login.Registrar());
        login.AlertLogin = Label("AlertLoginLabel", Make("AlertaLogin", panelOptions), "");
        // The accept button goes into the alert panel, the label's parent, so hiding that panel
        // hides both.
        Button("AceptarAlertaLogin", login.AlertLogin.transform.parent.gameObject, b => login.AceptarAlertaLogin());
        login.AlertRegister = Label("AlertRegisterLabel", Make("AlertaRegistro", panelOptions), "");
        Button("AceptarAlertaRegistro", login.AlertRegister.transform.parent.gameObject, b => login.AceptarAlertaRegister());

        GameObject panelMisBatallas = Make("PanelMisBatallas", panelOptions);
        batalla.misBatallasGrid = Add<UIGrid>("GridMisBatallas", panelMisBatallas);
        GameObject panelTop = Make("PanelTop", panelOptions);
        batalla.topBatallasGrid = Add<UIGrid>("GridTop", panelTop);
        GameObject panelUltimas = Make("PanelUltimas", panelOptions);
        batalla.lastBatallasGrid = Add<UIGrid>("GridUltimas", panelUltimas);
        GameObject panelBatalla = Make("Batalla", panelOptions);
        batalla.batallaPanel = panelBatalla.transform;
        batalla.Batallador1 = Label("Batallador1", panelBatalla, "");
        batalla.Batallador2 = Label("Batallador2", panelBatalla, "");
        manager.tiempoBatallaRealLabel = Label("TiempoBatalla", panelBatalla, "");
        options.Paneles = new[] { login.LoginHud, login.RegisterHud, panelMisBatallas, panelTop, panelUltimas, panelBatalla };
        // Take(5) hides the login, register and three list panels but leaves panelBatalla, the
        // sixth, active. The two alert panels are hidden as well.
        foreach (GameObject panel in options.Paneles.Take(5).Append(login.AlertLogin.transform.parent.gameObject).Append(login.AlertRegister.transform.parent.gameObject))
        {
            panel.SetActive(false);
        }
        // Templates for battle list entries, made at the root outside ui. Only the first two carry
        // batallaStats, whose OnClick a click reaches through SendMessage.
        batalla.widgetMisBatallas = Widget("WidgetMisBatallas", true);
        batalla.widgetBatallasFinalizadas = Widget("WidgetTopBatallas", true);
        batalla.widgetBatallasEnVoto = Widget("WidgetUltimasBatallas", false);

        // The cameras and viewport corners are roots too, and the viewport spans from (-1, 0.5) to
        // (0, -0.5).
        Add<Camera>("Main Camera", null).orthographicSize = 1;
        UIViewport viewport = Add<Camera>("ViewportCamera", null).gameObject.AddComponent<UIViewport>();
        viewport.topLeft = Make("TopLeft", null).transform;
        viewport.topLeft.position = new Vector3(-1, 0.5f, 0);
        viewport.bottomRight = Make("BottomRight", null).transform;
        viewport.bottomRight.position = new Vector3(0, -0.5f, 0);

        // One frame runs before any command is read.
        PlayerLoop.Frame();
    }

    // Runs one typed command, then a frame; returns what it prints.
    public string Run(string line)
    {
        // Splits on single spaces. For "type Usuario ana lopez", words[0] is type, rest is
        // "Usuario ana lopez" and value is "ana lopez". Click and wait use rest, while type and
        // slide use words[1], so only click takes a name with spaces.
        string[] words = line.Trim().Split(' ');
        string rest = line.Trim().Substring(words[0].Length).Trim();
        string value = words.Length > 1 ? rest.Substring(words[1].Length).Trim() : "";
        switch (words[0])
        {
            case "click":
                // Searches ui and its visible descendants depth first, and the first object with
                // that name and a UIButton wins.
                GameObject target = Visible(ui).FirstOrDefault(o => o.name == rest && o.GetComponent<UIButton>() != null);
                if (target == null)
                {
                    return "Nothing to click: " + rest + "\n";
                }
                // A disabled button is skipped without a message, yet a frame still runs below.
                if (target.GetComponent<UIButton>().enabled)
                {
                    if (clicks.TryGetValue(target, out Action click))
                    {
                        click();
                    }
                    else
                    {
                        // Objects not made by Button get the message, so an OnClick method on
                        // their components runs.
                        target.SendMessage("OnClick");
                    }
                }
                break;
            case "type":
                // First throws InvalidOperationException when no visible object has that name.
                Visible(ui).First(o => o.name == words[1]).GetComponent<UIInput>().value = value;
                break;
            case "slide":
                GameObject slider = Visible(ui).First(o => o.name == words[1]);
                // Parsed with the invariant culture, so a value is written as 0.5, not 0,5. The
                // registered handler then gets the stored value.
                slider.GetComponent<UISlider>().value = float.Parse(value, CultureInfo.InvariantCulture);
                slides[slider](slider.GetComponent<UISlider>().value);
                break;
            case "wait":
                // Wait returns at once with no extra frame, leaving the time passing to
                // PlayerLoop.Run.
                PlayerLoop.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                return "";
            case "escape":
                PlayerLoop.PressKey(KeyCode.Escape);
                break;
            case "show":
                return Show();
            default:
                return "Unknown command: " + line + "\n";
        }
        // Click, type, slide and escape each end with one frame and print nothing.
        PlayerLoop.Frame();
        return "";
    }

    /// <summary>
    /// Prints one line per label, enabled UI Text and slider on visible objects, in Visible's
    /// order. Label newlines become spaces, and sliders show two decimals, so 0.5 prints as 0.50.
    /// </summary>
    string Show()
    {
        StringBuilder text = new StringBuilder();
        foreach (GameObject o in Visible(ui))
        {
            UILabel label = o.GetComponent<UILabel>();
            UnityEngine.UI.Text uiText = o.GetComponent<UnityEngine.UI.Text>();
            UISlider slider = o.GetComponent<UISlider>();
            if (label != null) text.AppendLine(o.name + ": " + label.text.Replace("\n", " "));
            if (uiText != null && uiText.enabled) text.AppendLine(o.name + ": " + uiText.text);
            if (slider != null) text.AppendLine(o.name + ": " + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
        }
        return text.ToString();
    }

    /// <summary>
    /// Yields parent first, then recurses into each child that is active and not at scale zero. A
    /// hidden child hides its whole subtree, while parent itself is yielded even when inactive.
    /// </summary>
    static IEnumerable<GameObject> Visible(GameObject parent)
    {
        IEnumerable<GameObject> children = Enumerable.Range(0, parent.transform.childCount).Select(i => parent.transform.GetChild(i).gameObject);
        return new[] { parent }.Concat(children.Where(c => c.activeSelf && c.transform.localScale != Vector3.zero).SelectMany(Visible));
    }

    static GameObject Make(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        // A null parent makes a root object.
        go.transform.parent = parent?.transform;
        return go;
    }

    static T Add<T>(string name, GameObject parent) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    static UILabel Label(string name, GameObject parent, string text)
    {
        UILabel label = Add<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    static T Fade<T>(T widget, float alpha) where T : UIWidget
    {
        widget.gameObject.AddComponent<TweenAlpha>();
        widget.alpha = alpha;
        return widget;
    }

    /// <summary>
    /// Mono silent clip at 1000 samples a second. seconds * 1000 is truncated, so 1.5 seconds gives
    /// 1500 samples.
    /// </summary>
    static AudioClip Silence(string name, float seconds)
    {
        return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }

    /// <summary>
    /// A root widget with a Titulo and a Fecha label, and stats adds batallaStats.
    /// </summary>
    static GameObject Widget(string name, bool stats)
    {
        GameObject widget = Make(name, null);
        widget.AddComponent<UISprite>();
        widget.AddComponent<UIButton>();
        if (stats)
        {
            widget.AddComponent<batallaStats>();
        }
        Label("Titulo", widget, "");
        Label("Fecha", widget, "");
        return widget;
    }

    GameObject Button(string name, GameObject parent, Action<GameObject> onClick)
    {
        GameObject button = Make(name, parent);
        button.AddComponent<UIButton>();
        // The handler passes the button itself to onClick, and Run's click calls it in place of
        // SendMessage.
        clicks[button] = () => onClick(button);
        return button;
    }

    void Slider(string name, GameObject parent, Action<float> onChange)
    {
        // Registers onChange under the slider's object for the slide command.
        slides[Add<UISlider>(name, parent).gameObject] = onChange;
    }
}

public static class Program
{
    public static void Main()
    {
        Scene scene = new Scene();
        // Reads commands until input ends or PlayerLoop.quit is set, printing each result.
        for (string line; !PlayerLoop.quit && (line = Console.ReadLine()) != null;)
        {
            Console.Write(scene.Run(line));
        }
    }
}
