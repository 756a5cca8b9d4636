/*
 * Loads one battle into a list entry and acts on a click on it. setTurno fetches the battle whose
 * id is this GameObject's name and keeps the fields of the first `~`-ended row. OnClick then
 * resumes the battle with the microphone or plays it back, depending on estado.
 */
using System.Collections;
using UnityEngine;

public class batallaStats : MonoBehaviour
{

    public int beat;
    public int estado;
    public int turno;
    public string record1;
    public string record2;
    public string record3;
    public string record4;
    public string nombreCliente;
    public string nombreServer;
    public string ultimoEnResponder;

    public void setTurno()
    {
        StartCoroutine(setTurnoCorroutine());
    }

    public IEnumerator setTurnoCorroutine()
    {
        WWW www = new WWW("http://freestyle-battles.example/FreestyleRap/getBatalla.php?idBatalla=" + WWW.EscapeURL(name));
        yield return www;

        // creador oponente id estado fecha hora beat record1 record2 record3 record4 ultimo~
        string[] batalla = www.text.Split('~')[0].Split(' ');
        nombreServer = batalla[0];
        nombreCliente = batalla[1];
        estado = int.Parse(batalla[3]);
        beat = int.Parse(batalla[6]);
        record1 = batalla[7];
        record2 = batalla[8];
        record3 = batalla[9];
        record4 = batalla[10];
        ultimoEnResponder = batalla[11];

        // turno counts the filled records at 7 to 10. With record1 and record2 set and the rest
        // empty, it is 2.
        turno = 0;
        for (int i = 7; i <= 10; i++)
        {
            if (batalla[i] != string.Empty)
            {
                turno++;
            }
        }
    }

    void OnClick()
    {
        Manager manager = FindObjectOfType<Manager>();
        ManagerBatalla managerBatalla = manager.GetComponent<ManagerBatalla>();

        // The name is parsed as the battle id, and the default microphone records into a looping
        // 120-second clip at 8000 Hz. Before setTurno has finished, estado is 0 and a click does
        // nothing.
        if (estado == 1 && ultimoEnResponder != Player.nombre)
        {
            manager.idBatallando = int.Parse(name);
            managerBatalla.MicrophoneAudio.clip = Microphone.Start(null, true, 120, 8000);
            managerBatalla.ContinuarBatalla(beat, turno, record1, record2, record3, record4, nombreCliente, nombreServer);
        }
        else if (estado == 2 || estado == 3)
        {
            managerBatalla.EscucharBatalla(record1, record2, record3, record4, nombreCliente, nombreServer);
        }
    }
}
