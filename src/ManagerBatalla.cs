/*
 * Drives the battle screens against a web backend. It fills three NGUI grids (the player's
 * battles, the top battles and the latest battles), matches the player with a waiting opponent or
 * registers a new waiting battle, and plays back recorded turns before resuming the beat at the
 * right turn. Each public action starts a coroutine. The coroutine issues a WWW request, yields
 * until it completes, and parses the reply as records separated by '~' with fields separated by
 * spaces. State is read from and written to the sibling Manager and ManagerOptions components and
 * the static Player class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ManagerBatalla : MonoBehaviour
{

    /// <summary>
    /// Receives the looping microphone clip started when a match is joined in BuscarOponente.
    /// </summary>
    public AudioSource MicrophoneAudio;
    public GameObject widgetMisBatallas;
    public GameObject widgetBatallasEnVoto;
    public GameObject widgetBatallasFinalizadas;
    public UIGrid misBatallasGrid;
    public UIGrid topBatallasGrid;
    public UIGrid lastBatallasGrid;
    public GameObject PlayPauseButton;
    /// <summary>
    /// Its active state also gates ManagerOptions.ShowOptions and RecordManager.StartStopRecord, so
    /// those do nothing while a battle is shown.
    /// </summary>
    public Transform batallaPanel;
    /// <summary>
    /// Locked and turned yellow while a match is being sought;
    /// ManagerOptions.ActualizarBotonBatallar sets the same state from a server query.
    /// </summary>
    public GameObject btnBatallar;

    public UILabel Batallador1;
    public UILabel Batallador2;

    void Start()
    {
        // Hiding the battle panel at startup leaves the options menu and recording usable until a
        // battle begins.
        batallaPanel.gameObject.SetActive(false);
    }

    void Update()
    {

    }


    /// <summary>
    /// Starts the coroutine that clears and refills misBatallasGrid; the next two methods do the
    /// same for the latest and top grids.
    /// </summary>
    public void MostrarMisBatallas()
    {
        StartCoroutine(MostrarMisBatallasCorroutine());
    }

    public void MostrarUltimasBatallas()
    {
        StartCoroutine(MostrarUltimasBatallasCorroutine());
    }

    public void MostrarTopBatallas()
    {
        StartCoroutine(MostrarTopBatallasCorroutine());
    }

    public void Batallar()
    {
        // PlayPause is called only when a beat is set and actually playing, so the search never
        // starts a stopped beat.
        if (GetComponent<Manager>().beatPlaying != null && GetComponent<Manager>().beatPlaying.isPlaying)
        {
            GetComponent<Manager>().PlayPause(PlayPauseButton);
        }
        StartCoroutine(BuscarOponente());
    }

    /// <summary>
    /// Looks for a waiting battle whose stored skill is closest to the player's and joins it, or
    /// registers a new waiting battle when none is returned.
    /// </summary>
    public IEnumerator BuscarOponente()
    {
        // The button stays locked after this coroutine ends; only ActualizarBotonBatallar
        // re-enables it.
        btnBatallar.GetComponent<UIButton>().enabled = false;
        btnBatallar.GetComponent<UIButton>().defaultColor = Color.yellow;
        WWW www = new WWW("http://freestyle-battles.example/FreestyleRap/getBatallasSinEmpezar.php");
        yield return www;

        #region seleccion batalla
        // Each record reads "id skill name". The piece after the final '~' is not a record.
        string[] batallas = www.text.Split('~');
        int last = batallas.Length;

        // quito el ultimo string (esta el  espacio)
        batallas = batallas.Where(w => w != batallas[last - 1]).ToArray();

        // Skill is wins minus losses, the same value StartServer sends when creating a battle.
        int skillDiference = Player.wins - Player.loses;

        // Picks the smallest distance between a record's skill and the player's. Example: wins 5
        // and loses 2 give 3; candidates with skills 1 and 4 score 2 and 1, so the skill-4 battle
        // wins. Ties keep server order because OrderBy is stable. An empty list yields null.
        string seleccionado = batallas.OrderBy(x => Mathf.Abs(int.Parse(x.Split(' ')[1]) - skillDiference)).FirstOrDefault();
        #endregion

        if (seleccionado != null)
        {
            // The int overload of Random.Range excludes the upper bound, so the result is a valid
            // BeatsButtons index.
            int ranBeat = UnityEngine.Random.Range(0, GetComponent<Manager>().BeatsButtons.Length);
			
            // Joins the chosen battle, sending its id, the player's name and the beat index. The
            // reply is not read.
            WWW www2 = new WWW("http://freestyle-battles.example/FreestyleRap/IniciarBatalla.php?idBatalla=" + WWW.EscapeURL(seleccionado.Split(' ')[0]) + "&nombre=" + WWW.EscapeURL(Player.nombre) + "&beat=" + ranBeat);
            yield return www2;

            GetComponent<Manager>().idBatallando = int.Parse(seleccionado.Split(' ')[0]);
            // Default device, looping, 120-second buffer at 8000 Hz.
            MicrophoneAudio.clip = Microphone.Start(null, true, 120, 8000);
            GetComponent<Manager>().SelectBatallaBeat(ranBeat);

            batallaPanel.gameObject.SetActive(true);

            Batallador1.text = Player.nombre;
            // Field 2 of the chosen record is the waiting player's name.
            Batallador2.text = seleccionado.Split(' ')[2];

            GetComponent<ManagerOptions>().ShowPanelBatalla();
        }
        else
        {
            // No waiting battle was returned, so this player's own battle is registered for others
            // to find.
            StartCoroutine(StartServer());
        }
    }

    public IEnumerator StartServer()
    {
        WWW www = new WWW("http://freestyle-battles.example/FreestyleRap/CrearBatalla.php?nombre=" + WWW.EscapeURL(Player.nombre) + "&skill=" + ((Player.wins - Player.loses).ToString()));
        yield return www;
    }

    /// <summary>
    /// Sends only the battle id; the reply is not inspected.
    /// </summary>
    public IEnumerator TerminarBatalla(int idBatalla)
    {
        WWW www = new WWW("http://freestyle-battles.example/FreestyleRap/TerminarBatalla.php?idBatalla=" + idBatalla);
        yield return www;
    }

    public void EscucharBatalla(string record1, string record2, string record3, string record4,string nombreCliente,string nombreServer)
    {
        StartCoroutine(EscucharBatallaCorroutine(record1,record2,record3,record4,nombreCliente,nombreServer));
    }

    /// <summary>
    /// Shows the battle panel and plays the four recorded turns one after another.
    /// </summary>
    public IEnumerator EscucharBatallaCorroutine(string record1, string record2, string record3, string record4,string nombreCliente,string nombreServer)
    {


        GetComponent<Manager>().StyleName.text = "EscuchandoBatalla";
        batallaPanel.gameObject.SetActive(true);

        Batallador1.text =nombreCliente;
        Batallador2.text = nombreServer;

        GetComponent<ManagerOptions>().ShowPanelBatalla();

        // Record values are paths relative to the server folder. Each turn waits for its clip's
        // full length before the next download starts, so turns never overlap on the single
        // AudioSource.
        WWW www = new WWW("http://freestyle-battles.example/FreestyleRap/" + record1);
        yield return www;

        GetComponent<AudioSource>().clip = www.audioClip;
        GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(www.audioClip.length);

        WWW www2 = new WWW("http://freestyle-battles.example/FreestyleRap/" + record2);
        yield return www2;

        GetComponent<AudioSource>().clip = www2.audioClip;
        GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(www2.audioClip.length);

        WWW www3 = new WWW("http://freestyle-battles.example/FreestyleRap/" + record3);
        yield return www3;

        GetComponent<AudioSource>().clip = www3.audioClip;
        GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(www3.audioClip.length);

        WWW www4 = new WWW("http://freestyle-battles.example/FreestyleRap/" + record4);
        yield return www4;

        GetComponent<AudioSource>().clip = www4.audioClip;
        GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(www4.audioClip.length);
    }

    public void ContinuarBatalla(int beatIndex,int numTurno, string record1, string record2, string record3, string record4,string nombreCliente,string nombreServer)
    {
        StartCoroutine(ContinuarBatallaCorroutine(beatIndex,numTurno, record1, record2, record3, record4,nombreCliente, nombreServer));
    }

    /// <summary>
    /// Replays the recorded turns passed in, then prepares the beat so the player can record the
    /// next turn.
    /// </summary>
    public IEnumerator ContinuarBatallaCorroutine(int beatIndex,int numTurno, string record1, string record2, string record3, string record4,string nombreCliente,string nombreServer)
    {

        Batallador1.text = nombreCliente;
        Batallador2.text = nombreServer;

        WWW www;
        // Empty record strings mark turns not yet recorded and are skipped. The remaining turns
        // play in order, each waiting for its clip's length.
        if (record1 != string.Empty)
        {
            www = new WWW("http://freestyle-battles.example/FreestyleRap/" + record1);
            yield return www;
            GetComponent<AudioSource>().clip = www.audioClip;
            GetComponent<AudioSource>().Play();
            yield return new WaitForSeconds(www.audioClip.length);
        }
        if (record2 != string.Empty)
        {
            www = new WWW("http://freestyle-battles.example/FreestyleRap/" + record2);
            yield return www;
            GetComponent<AudioSource>().clip = www.audioClip;
            GetComponent<AudioSource>().Play();
            yield return new WaitForSeconds(www.audioClip.length);
        }
        if (record3 != string.Empty)
        {
            www = new WWW("http://freestyle-battles.example/FreestyleRap/" + record3);
            yield return www;
            GetComponent<AudioSource>().clip = www.audioClip;
            GetComponent<AudioSource>().Play();
            yield return new WaitForSeconds(www.audioClip.length);
        }
        if (record4 != string.Empty)
        {
            www = new WWW("http://freestyle-battles.example/FreestyleRap/" + record4);
            yield return www;
            GetComponent<AudioSource>().clip = www.audioClip;
            GetComponent<AudioSource>().Play();
            yield return new WaitForSeconds(www.audioClip.length);
        }
        // beatIndex must be a valid BeatsButtons index. The beat plays on that button's own
        // AudioSource, separately from this component's AudioSource.
        GameObject nextBeat = GetComponent<Manager>().BeatsButtons[beatIndex];
        GetComponent<Manager>().SelectBeat(nextBeat, PlayPauseButton);
        batallaPanel.gameObject.SetActive(true);
        GetComponent<Manager>().StyleName.text = "Batalla";
        GetComponent<Manager>().TurnoReplicaStyle = true;
        // The beat is treated as four equal segments, one per turn. Example: a 120 s beat with
        // numTurno 2 gives 30 s per turn, CurrentGrito 3, tiempoBatallaReal 32, and playback
        // starting at 60 s.
        GetComponent<Manager>().tiempoEntreGritos = nextBeat.GetComponent<AudioSource>().clip.length / 4;
        GetComponent<Manager>().CurrentGrito = numTurno+1;
        GetComponent<Manager>().tiempoBatallaReal = 2 + (nextBeat.GetComponent<AudioSource>().clip.length / 4);
        // Presenter voice 1 plays on this object's AudioSource while the beat starts on its own
        // source, so both sound together.
        GetComponent<AudioSource>().clip = GetComponent<Manager>().VocesPresentador[1];
        GetComponent<AudioSource>().Play();
        nextBeat.GetComponent<AudioSource>().time =  GetComponent<Manager>().tiempoEntreGritos*numTurno;
        nextBeat.GetComponent<AudioSource>().Play();
    }

    public IEnumerator MostrarMisBatallasCorroutine()
    {
        #region limpiar batallas anteriores
        // Destroy takes effect at the end of the frame. The old widgets are gone before the
        // request below completes, not immediately.
        List<Transform> batallasChildList = this.misBatallasGrid.GetChildList();
        foreach (Transform child in batallasChildList)
        {
            Destroy(child.gameObject);
        }
        #endregion

        // WWW para obtener las batallas
        WWW www = new WWW("http://freestyle-battles.example/FreestyleRap/getMisBatallas.php?nombre=" + WWW.EscapeURL(Player.nombre));
        yield return www;

        // The loop stops at Length - 1 because the reply ends with '~', leaving an empty trailing
        // piece.
        string[] result = www.text.Split('~');

        for (int i = 0; i < result.Length - 1; i++)
        {
            GameObject myNewBattle = Instantiate(widgetMisBatallas);
            misBatallasGrid.AddChild(myNewBattle.transform);
            myNewBattle.transform.localScale = Vector3.one;

            // Fields 4 and 5 are the two parts of the reply deadline, shown on separate lines.
            myNewBattle.transform.GetChild(1).GetComponent<UILabel>().text = "Fecha limite para responder: " + result[i].Split(' ')[4] + "\n" + result[i].Split(' ')[5];
            // Field 2 becomes the widget's name, which the widget's own scripts can read.
            myNewBattle.transform.name = result[i].Split(' ')[2];
            myNewBattle.GetComponent<batallaStats>().setTurno();

            // Field 3 is the battle state. Codes other than 0-3 leave the prefab's default look.
            switch (result[i].Split(' ')[3])
            {
                case "0":
                    myNewBattle.GetComponent<UISprite>().color = Color.white;
                    myNewBattle.transform.GetChild(0).GetComponent<UILabel>().text = "Esperando oponente";
                    myNewBattle.GetComponent<UIButton>().enabled = false;
                    break;
                case "1":
                    // When field 11 is not the player's name it is the player's turn: the widget
                    // is green and clickable. Otherwise it is yellow and locked.
                    if (result[i].Split(' ')[11] != Player.nombre)
                    {
                        myNewBattle.GetComponent<UISprite>().color = Color.green;
                        myNewBattle.GetComponent<UIButton>().enabled = true;
                        myNewBattle.transform.GetChild(0).GetComponent<UILabel>().text = "Tu turno:" + result[i].Split(' ')[0] + " vs " + result[i].Split(' ')[1];
                    }
                    else
                    {
                        myNewBattle.GetComponent<UISprite>().color = Color.yellow;
                        myNewBattle.GetComponent<UIButton>().enabled = false;
                        myNewBattle.transform.GetChild(0).GetComponent<UILabel>().text = "Su turno:" + result[i].Split(' ')[0] + " vs " + result[i].Split(' ')[1];
                    }
                    break;
                case "2":
                    myNewBattle.GetComponent<UISprite>().color = Color.blue;
                    // Voting and finished battles stay clickable, with hover and pressed colours
                    // matching their blue or red tint.
                    myNewBattle.GetComponent<UIButton>().hover = new Color(0, 0.1f, 1);
                    myNewBattle.GetComponent<UIButton>().pressed = Color.blue;
                    myNewBattle.transform.GetChild(0).GetComponent<UILabel>().text = "En votacion:" + result[i].Split(' ')[0] + " vs " + result[i].Split(' ')[1];
                    myNewBattle.GetComponent<UIButton>().enabled = true;
                    break;
                case "3":
                    myNewBattle.GetComponent<UISprite>().color = Color.red;
                    myNewBattle.GetComponent<UIButton>().hover = new Color(1,0.1f,0);
                    myNewBattle.GetComponent<UIButton>().pressed = Color.red;
                    myNewBattle.transform.GetChild(0).GetComponent<UILabel>().text = "Finalizada:" + result[i].Split(' ')[0] + " vs " + result[i].Split(' ')[1];
                    myNewBattle.GetComponent<UIButton>().enabled = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the top grid. Records read "id name1 name2" and the trailing empty piece is
    /// skipped, as in the other lists.
    /// </summary>
    public IEnumerator MostrarTopBatallasCorroutine()
    {
        #region limpiar batallas anteriores
        List<Transform> batallasChildList = this.topBatallasGrid.GetChildList();
        foreach (Transform child in batallasChildList)
        {
            Destroy(child.gameObject);
        }
        #endregion

        // WWW para obtener las batallas
        WWW www = new WWW("http://freestyle-battles.example/FreestyleRap/getTopBatallas.php");
        yield return www;

        string[] result = www.text.Split('~');

        for (int i = 0; i < result.Length - 1; i++)
        {
            GameObject myNewBattle = Instantiate(widgetBatallasFinalizadas);
            topBatallasGrid.AddChild(myNewBattle.transform);
            myNewBattle.transform.localScale = Vector3.one;

            myNewBattle.GetComponent<UIButton>().hover = new Color(1, 0.1f, 0);
            myNewBattle.GetComponent<UIButton>().pressed = Color.red;
            myNewBattle.transform.GetChild(0).GetComponent<UILabel>().text = result[i].Split(' ')[1]+"\n vs \n"+result[i].Split(' ')[2];
            // Field 0 becomes the widget name, as field 2 does in the player's own list.
            myNewBattle.transform.name = result[i].Split(' ')[0];
            myNewBattle.GetComponent<batallaStats>().setTurno();
            myNewBattle.GetComponent<UIButton>().enabled = true;
        }
    }

    /// <summary>
    /// Same layout as the top list but uses the voting prefab with blue button colours, and calls
    /// no setTurno.
    /// </summary>
    public IEnumerator MostrarUltimasBatallasCorroutine()
    {
        #region limpiar batallas anteriores
        List<Transform> batallasChildList = this.lastBatallasGrid.GetChildList();
        foreach (Transform child in batallasChildList)
        {
            Destroy(child.gameObject);
        }
        #endregion

        // WWW para obtener las batallas
        WWW www = new WWW("http://freestyle-battles.example/FreestyleRap/getUltimasBatallas.php");
        yield return www;

        string[] result = www.text.Split('~');

        for (int i = 0; i < result.Length - 1; i++)
        {
            GameObject myNewBattle = Instantiate(widgetBatallasEnVoto);
            lastBatallasGrid.AddChild(myNewBattle.transform);
            myNewBattle.transform.localScale = Vector3.one;

            myNewBattle.GetComponent<UIButton>().hover = new Color(0, 0.1f, 1);
            myNewBattle.GetComponent<UIButton>().pressed = Color.blue;
            myNewBattle.transform.GetChild(0).GetComponent<UILabel>().text = result[i].Split(' ')[1] + "\n vs \n" + result[i].Split(' ')[2];
            myNewBattle.transform.name = result[i].Split(' ')[0];
            myNewBattle.GetComponent<UIButton>().enabled = true;
        }
    }
}
