/*
 * Records a take from the microphone while the beat plays, then lets the player replay, cancel or
 * save it. StartStopRecord toggles between two modes. While recording, Update accumulates elapsed
 * time; in review, Update shows the playback position against that time. CancelRecord and
 * SaveRecord end the review. Recording is refused while ManagerBatalla's battle panel is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordManager : MonoBehaviour
{

    public GameObject PlayPauseButton;
    public Text recordTime;
    public GameObject RecButton;
    public AudioSource aud;
    public GameObject PanelRecord;
    public GameObject[] ObjetosAOcultar;

    /// <summary>
    /// Take length measured from frame times while recording, not from the clip.
    /// </summary>
    private float lengthActualRecord;
    private bool recording;

    public UISlider RecordPercentajeSlider;

    void Start()
    {

    }

    void Update()
    {
        if (recording)
        {
            lengthActualRecord += Time.deltaTime;
        }
        else if (aud.clip != null)
        {
            ShowBeatTime();
            // Slider fraction of playback. Example: 30 s into a 120 s clip gives 0.25.
            RecordPercentajeSlider.value = aud.time / aud.clip.length;
        }
    }

    public void StartStopRecord()
    {
        if (!GetComponent<ManagerBatalla>().batallaPanel.gameObject.activeSelf)
        {
            if (!recording)
            {
                lengthActualRecord = 0;
                recording = true;
                // Default device, looping, 600-second buffer at 8000 Hz. RecButton's child 0 and
                // child 1 swap to show the recording state.
                aud.clip = Microphone.Start(null, true, 600, 8000);
                RecButton.transform.GetChild(0).gameObject.SetActive(false);
                RecButton.transform.GetChild(1).gameObject.SetActive(true);
            }
            else
            {
                recording = false;
                GetComponent<Manager>().PlayPause(PlayPauseButton);
                recordTime.enabled = true;
                PanelRecord.GetComponent<TweenAlpha>().PlayForward();

                for (int i = 0; i < ObjetosAOcultar.Length; i++)
                {
                    ObjetosAOcultar[i].SetActive(false);
                }

                RecButton.transform.GetChild(0).gameObject.SetActive(true);
                RecButton.transform.GetChild(1).gameObject.SetActive(false);
                Microphone.End(null);
                // Silence is trimmed from the raw microphone buffer before playback starts for
                // review.
                AudioClip cortado = SavWav.TrimSilence(aud.clip, 0);
                aud.clip = cortado;
                aud.Play();
            }
        }
    }

    /// <summary>
    /// Restores the save button and the hidden objects, and clears the clip so Update stops showing
    /// playback time.
    /// </summary>
    public void CancelRecord(UIButton botonGuardar)
    {
        botonGuardar.defaultColor = Color.white;
        botonGuardar.enabled = true;

        GetComponent<Manager>().PlayPause(PlayPauseButton);
        recordTime.enabled = false;
        PanelRecord.GetComponent<TweenAlpha>().PlayReverse();

        for (int i = 0; i < ObjetosAOcultar.Length; i++)
        {
            ObjetosAOcultar[i].SetActive(true);
        }
        aud.Stop();
        aud.clip = null;
    }

    public void SaveRecord(UIButton botonGuardar)
    {
        if (aud.clip != null)
        {
            // The save button is locked after one save. CancelRecord unlocks it.
            botonGuardar.defaultColor = Color.gray;
            botonGuardar.enabled = false;
            // The file name joins the player name and the long date and time; ':' becomes '-'
            // because Windows file names cannot contain colons.
            SavWav.Save(Player.nombre + "-" + System.DateTime.Now.ToLongDateString() + System.DateTime.Now.ToLongTimeString().Replace(':', '-'), aud.clip);
        }
    }

    public void ShowBeatTime()
    {
        if (aud.clip != null)
        {
            // Example: playback at 75.4 s and a 130 s take show "01:15 / 02:10".
            string mins = Mathf.Floor(aud.time / 60).ToString("00");
            string sec = Mathf.Floor(aud.time % 60).ToString("00");
            string minsTotal = Mathf.Floor(lengthActualRecord / 60).ToString("00");
            string secTotal = Mathf.Floor(lengthActualRecord % 60).ToString("00");


            recordTime.text = mins + ":" + sec + " / " + minsTotal + ":" + secTotal;
        }
    }

    public void PlayRecrod()
    {
        if (aud.isPlaying)
        {
            aud.Pause();
        }
        else
        {
            // A clip at position zero needs Play; a paused one resumes with UnPause.
            if (aud.time == 0)
            {
                aud.Play();
            }
            aud.UnPause();
        }
    }
}
