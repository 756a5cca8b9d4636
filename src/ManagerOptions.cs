/*
 * Handles the menu layer: the Escape key, the options panel, login and logout, and switching
 * between the sub-panels in Paneles and the buttons in Botones. Opening a sub-panel hides every
 * button and activates one panel by index. Escape or a login closes every active panel and shows
 * all buttons again. Login data is copied into the static Player fields and decides which buttons
 * are enabled, and a server query decides whether ManagerBatalla's battle button is usable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ManagerOptions : MonoBehaviour
{

    public GameObject PanelOptions;
    /// <summary>
    /// Objects hidden while the options panel is open and shown again when it closes.
    /// </summary>
    public List<GameObject> OcultarAlAbrirPanel;
    /// <summary>
    /// Indexed by the Show methods below: 0 login, 1 register, 2 the player's battles, 3 best, 4
    /// latest, 5 battle.
    /// </summary>
    public GameObject[] Paneles;

    public GameObject[] Botones;
    public UILabel LabelBtnLogin;
    public UILabel usuario;

    void Start()
    {

    }

    /// <summary>
    /// On Escape, the checks below run in sequence within the same frame.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape from the plain menu, with the options panel closed, asks the application to
            // quit.
            if (!PanelOptions.activeSelf)
            {
                Application.Quit();
            }
            // The options panel is closed only while Botones[0] is visible, that is when no
            // sub-panel is open.
            if (PanelOptions.activeSelf && Botones[0].activeSelf)
            {
                PanelOptions.SetActive(false);
                foreach (GameObject go in OcultarAlAbrirPanel)
                {
                    go.SetActive(true);
                }
            }
            // Every active sub-panel is closed and all buttons are shown again. This loop runs
            // whatever the checks above did.
            for (int i = 0; i < Paneles.Length; i++)
            {
                bool mostrarBotones = false;
                if (Paneles[i].activeSelf)
                {
                    // Leaving the panel named "Batalla" also stops Manager's current beat.
                    if(Paneles[i].name=="Batalla")
                    {
                        GetComponent<Manager>().beatPlaying.Stop();
                    }
                    Paneles[i].SetActive(false);
                    mostrarBotones = true;
                }
                if (mostrarBotones == true)
                {
                    for (int j = 0; j < Botones.Length; j++)
                    {
                        Botones[j].SetActive(true);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Asks the server whether this player already has a battle waiting. The exact reply "true"
    /// locks the battle button in yellow; any other reply unlocks it.
    /// </summary>
    public IEnumerator ActualizarBotonBatallar()
    {
        WWW www = new WWW("http://freestyle-battles.example/FreestyleRap/EnEspera.php?nombre=" + WWW.EscapeURL(Player.nombre));
        yield return www;
        if (www.text == "true")
        {
            GetComponent<ManagerBatalla>().btnBatallar.GetComponent<UIButton>().enabled = false;
            GetComponent<ManagerBatalla>().btnBatallar.GetComponent<UIButton>().defaultColor = Color.yellow;
        }
        else
        {
            GetComponent<ManagerBatalla>().btnBatallar.GetComponent<UIButton>().enabled = true;
            GetComponent<ManagerBatalla>().btnBatallar.GetComponent<UIButton>().defaultColor = Color.white;
        }

    }

    public void Loguear(string nombre, int money, int wins, int loses, int likes)
    {
        Player.nombre = nombre;
        // The coroutine runs up to its first yield immediately, so Player.nombre must be set
        // before this call because the request URL uses it.
        StartCoroutine(ActualizarBotonBatallar());
        Player.money = money;
        Player.wins = wins;
        Player.loses = loses;
        Player.likes = likes;

        LabelBtnLogin.color = Color.red;
        LabelBtnLogin.text = "Logout";
        // Once logged in, button 1 is locked and buttons 2-4 are enabled.
        Botones[1].GetComponent<UIButton>().enabled = false;
        Botones[1].GetComponent<UIButton>().defaultColor = Botones[1].GetComponent<UIButton>().disabledColor;
        Botones[2].GetComponent<UIButton>().enabled = true;
        Botones[2].GetComponent<UIButton>().defaultColor = Color.white;
        Botones[3].GetComponent<UIButton>().enabled = true;
        Botones[3].GetComponent<UIButton>().defaultColor = Color.white;
        Botones[4].GetComponent<UIButton>().enabled = true;
        Botones[4].GetComponent<UIButton>().defaultColor = Color.white;

        // Closes any open panel, such as login, and shows the menu buttons again.
        for (int i = 0; i < Paneles.Length; i++)
        {
            bool mostrarBotones = false;
            if (Paneles[i].activeSelf)
            {
                Paneles[i].SetActive(false);
                mostrarBotones = true;
            }
            if (mostrarBotones == true)
            {
                for (int j = 0; j < Botones.Length; j++)
                {
                    Botones[j].SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Clears the Player fields and reverses the button states of Loguear, also locking button 5.
    /// Open panels are left as they are.
    /// </summary>
    public void Desloguear()
    {
        Player.nombre = string.Empty;
        Player.money = 0;
        Player.wins = 0;
        Player.loses = 0;
        Player.likes = 0;

        LabelBtnLogin.color = Color.black;
        LabelBtnLogin.text = "Login";
        Botones[1].GetComponent<UIButton>().enabled = true;
        Botones[1].GetComponent<UIButton>().defaultColor = Color.white;
        Botones[2].GetComponent<UIButton>().enabled = false;
        Botones[2].GetComponent<UIButton>().defaultColor = Botones[2].GetComponent<UIButton>().disabledColor;
        Botones[3].GetComponent<UIButton>().enabled = false;
        Botones[3].GetComponent<UIButton>().defaultColor = Botones[3].GetComponent<UIButton>().disabledColor;
        Botones[4].GetComponent<UIButton>().enabled = false;
        Botones[4].GetComponent<UIButton>().defaultColor = Botones[4].GetComponent<UIButton>().disabledColor;
        Botones[5].GetComponent<UIButton>().enabled = false;
        Botones[5].GetComponent<UIButton>().defaultColor = Botones[5].GetComponent<UIButton>().disabledColor;
    }

    public void ShowOptions()
    {
        // Does nothing while the battle panel is shown. Otherwise it toggles the options panel,
        // with OcultarAlAbrirPanel in the opposite state.
        if (!GetComponent<ManagerBatalla>().batallaPanel.gameObject.activeSelf)
        {
            if (PanelOptions.activeSelf)
            {
                PanelOptions.SetActive(false);
                foreach (GameObject go in OcultarAlAbrirPanel)
                {
                    go.SetActive(true);
                }
            }
            else
            {
                foreach (GameObject go in OcultarAlAbrirPanel)
                {
                    go.SetActive(false);
                }
                PanelOptions.SetActive(true);
            }
        }
    }

    public void ShowLogin(Color estadoBoton)
    {
        // Red means logged in, since Loguear paints the login label red, so the click logs out
        // through Login.Desconectar.
        if (estadoBoton == Color.red)
        {
            GetComponent<Login>().Desconectar();
        }
        else
        {
            for (int i = 0; i < Botones.Length; i++)
            {
                Botones[i].SetActive(false);
            }

            Paneles[0].SetActive(true);
        }
    }

    /// <summary>
    /// Like the other Show methods, hides every menu button and opens one panel; Escape reverses
    /// it.
    /// </summary>
    public void ShowRegister()
    {
        for (int i = 0; i < Botones.Length; i++)
        {
            Botones[i].SetActive(false);
        }
        Paneles[1].SetActive(true);
    }

    public void ShowMisFrees()
    {
        for (int i = 0; i < Botones.Length; i++)
        {
            Botones[i].SetActive(false);
        }
        Paneles[2].SetActive(true);
    }

    public void ShowMejoresFrees()
    {
        for (int i = 0; i < Botones.Length; i++)
        {
            Botones[i].SetActive(false);
        }
        Paneles[3].SetActive(true);
    }

    public void ShowUltimosFrees()
    {
        for (int i = 0; i < Botones.Length; i++)
        {
            Botones[i].SetActive(false);
        }
        Paneles[4].SetActive(true);
    }

    public void ShowPanelBatalla()
    {
        for (int i = 0; i < Botones.Length; i++)
        {
            Botones[i].SetActive(false);
        }
        Paneles[5].SetActive(true);
    }
}
