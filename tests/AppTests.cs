/*
 * Checks the scene's server-free jobs by driving it with Do commands and reading Show's text, the
 * console log and the scripts' public fields. Waits are seconds of game time, as the beat timer
 * checks bear out, so minutes of playback pass within one test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The jobs that need no server.
public class AppTests : SceneTest
{
    Manager manager { get { return Find<Manager>(); } }

    [Fact]
    public void Starting_loads_the_words_finds_the_mixer_groups_initialises_ads_and_hides_the_battle_panel()
    {
        Assert.Equal(12, manager.ListaDeSustantivos.Count);
        Assert.Equal(12, manager.ListaDeEmociones.Count);
        Assert.Contains("El paso del tiempo", manager.ListaDeConceptos);
        Assert.Equal("Style", Manager.StyleMixer.name);
        Assert.Equal("Beat", Manager.BeatMixer.name);
        Assert.True(Advertisement.isReady());
        Assert.False(Find<ManagerBatalla>().batallaPanel.gameObject.activeSelf);
    }

    [Fact]
    public void A_chosen_beat_plays_with_its_time_and_progress_and_play_pause_pauses_it()
    {
        Do("click Beat2", "wait 2.5");
        Assert.Contains("BeatName: Beat2\n", Show());
        // Beat2 lasts 03:00, or 180 seconds. After 2.5 seconds the timer shows whole seconds,
        // 00:02, and progress is 2.5 / 180 = 0.0139, shown as 0.01.
        Assert.Contains("BeatTime: 00:02 / 03:00\nBeatProgress: 0.01\n", Show());
        Do("click PlayPause", "wait 5");
        Assert.Contains("BeatTime: 00:02 / 03:00", Show());
        Do("click PlayPause", "wait 2");
        // The timer held during the five paused seconds; two more playing seconds make 4.5, shown
        // as 00:04.
        Assert.Contains("BeatTime: 00:04 / 03:00", Show());
    }

    [Fact]
    public void Random_beat_mode_moves_to_another_beat_near_the_end()
    {
        Do("click RandomBeat", "click Beat1", "wait 179.7");
        Assert.True(manager.beatPlaying.isPlaying);
        // Had Beat1 kept playing, its time would be about 179.7; a time under 1 with a beat
        // playing shows another one started near the end.
        Assert.InRange(manager.beatPlaying.time, 0, 1);
    }

    [Fact]
    public void Word_styles_speak_and_show_a_word_when_the_info_closes_and_every_x_seconds()
    {
        Do("click Beat1", "click Sustantivos");
        Assert.Contains("StyleInfoLabel: Palabras al azar", Show());
        Do("click AceptarInfo");
        string first = manager.StyleWord.text;
        Assert.Contains(first, manager.ListaDeSustantivos);
        Assert.Contains("StyleWord: " + first, Show());
        Do("wait 3.5");
        Assert.DoesNotContain("StyleWord", Show());
        Do("wait 8");
        Assert.NotEqual(first, manager.StyleWord.text);
        // The word leaves the screen within 3.5 seconds, and by 11.5 seconds a different one has
        // been shown; exactly these two were spoken, in order.
        Assert.Equal(new[] { first, manager.StyleWord.text }, spoken());

        Do("click Emociones", "click AceptarInfo");
        Assert.Contains(manager.StyleWord.text, manager.ListaDeEmociones);
        Do("wait 1.5", "click Conceptos", "click AceptarInfo");
        Assert.Contains(manager.StyleWord.text, manager.ListaDeConceptos);
        // Each style switch speaks a word as its info closes: two nouns, one emotion and one
        // concept make four.
        Assert.Equal(4, spoken().Length);
    }

    string[] spoken()
    {
        // Takes the text after the colon on each text-to-speech line for the es_es voice, in log
        // order.
        return Regex.Matches(log.ToString(), @"PhaaxTTS \(es_es\): (.*)\n").Select(m => m.Groups[1].Value).ToArray();
    }

    [Fact]
    public void Round_styles_need_a_beat_then_restart_it_and_shout_at_each_rounds_mark()
    {
        AudioSource presentador = manager.GetComponent<AudioSource>();
        Do("click Una ronda y una replica");
        Assert.Contains("StyleInfoLabel: Para usar este estilo primero debe elegir un beat", Show());
        Do("click AceptarInfo", "click Beat1", "wait 10", "click Una ronda y una replica", "click AceptarInfo");
        Assert.Same(manager.VocesPresentador[0], presentador.clip);
        // Choosing the style after ten seconds of Beat1 restarts the beat at zero and plays the
        // presenter's first clip.
        Assert.InRange(manager.beatPlaying.time, 0, 0.1);
        // Marks at 46, 46 + 45 = 91 and 91 + 88 = 179 seconds after the restart expect clip 1 or
        // 2, then clip 3, then clip 4 still playing.
        Do("wait 46");
        Assert.Contains(presentador.clip, manager.VocesPresentador.Skip(1).Take(2));
        Do("wait 45");
        Assert.Same(manager.VocesPresentador[3], presentador.clip);
        Do("wait 88");
        Assert.Same(manager.VocesPresentador[4], presentador.clip);
        Assert.True(presentador.isPlaying);
    }

    [Fact]
    public void The_x_seconds_setting_takes_above_ten_turns_off_at_zero_else_ten_and_cancel_only_closes()
    {
        Do("click XSegundos", "type XSecondInput 15", "click AceptarXSegundos");
        Assert.Contains("XSegundosLabel: 15\n", Show());
        Do("click XSegundos", "type XSecondInput 5", "click AceptarXSegundos");
        // Fifteen is kept as typed, but five is not above ten and becomes ten.
        Assert.Contains("XSegundosLabel: 10\n", Show());
        Do("click XSegundos", "type XSecondInput 30", "click CancelarXSegundos");
        Assert.Contains("XSegundosLabel: 10\n", Show());
        // Cancel did not apply 30 and closed the dialog, so Do finds no accept button to click.
        Assert.StartsWith("Nothing to click", Do("click AceptarXSegundos"));

        Do("click Beat1", "click Sustantivos", "click AceptarInfo", "click XSegundos", "type XSecondInput 0", "click AceptarXSegundos", "wait 25");
        Assert.Contains("XSegundosLabel: 0\n", Show());
        // With the setting at 0, no word follows the one shown as the info closed, over 25
        // seconds.
        Assert.Single(spoken());
        Do("click XSegundos", "type XSecondInput 12", "click AceptarXSegundos", "click None");
        // After None the label reads 0, not the 12 typed before it; below, text that is not a
        // number gives ten.
        Assert.Contains("XSegundosLabel: 0\n", Show());
        Do("click XSegundos", "type XSecondInput diez", "click AceptarXSegundos");
        Assert.Contains("XSegundosLabel: 10\n", Show());
        Assert.StartsWith("Nothing to click", Do("click AceptarXSegundos"));
    }

    [Fact]
    public void The_volume_sliders_set_the_mixers_beat_and_style_volume()
    {
        Do("slide BeatVolume 0.5", "slide StyleVolume 1");
        manager.MasterMixer.GetFloat("BeatVolume", out float beat);
        manager.MasterMixer.GetFloat("StyleVolume", out float style);
        // The expected decibel levels pin the sliders' mapping: beat at 0.5 gives -20, and style
        // at 1 gives -50.
        Assert.Equal(-20, beat);
        Assert.Equal(-50, style);
    }

    [Fact]
    public void The_backgrounds_cross_fade_to_a_new_texture_every_few_seconds()
    {
        Do("wait 10");
        // Ten seconds in, the second background is fully shown with a loaded texture; ten seconds
        // later the fade has returned to the first.
        Assert.Equal((0f, 1f), (manager.Background1.alpha, manager.Background2.alpha));
        Assert.Contains(manager.Background2.mainTexture, manager.backgroundsTextures);
        Do("wait 10");
        Assert.Equal((1f, 0f), (manager.Background1.alpha, manager.Background2.alpha));
        Assert.Contains(manager.Background1.mainTexture, manager.backgroundsTextures);
    }

    [Fact]
    public void The_free_version_shows_an_ad_after_three_beats_past_20_seconds_pausing_the_beat()
    {
        Do("click Beat1", "wait 21", "click Beat2", "wait 21", "click Beat3", "wait 5", "click Beat1", "wait 21");
        // Beat1, Beat2 and Beat1 again each ran 21 seconds, past the 20-second mark, while Beat3
        // ran only 5; after these three the ad still waits for the next beat chosen.
        Assert.False(Advertisement.isShowing);
        Do("click Beat4");
        Assert.True(Advertisement.isShowing);
        Assert.False(manager.beatPlaying.isPlaying);
        Do("wait 3.5");
        Assert.False(Advertisement.isShowing);
        Assert.True(manager.beatPlaying.isPlaying);

        Do("click Comprar");
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=", log.ToString());
    }

    [Fact]
    public void Recording_trims_plays_back_pauses_saves_once_and_cancels()
    {
        string carpeta = Path.Combine(Path.GetTempPath(), "grabaciones-" + Guid.NewGuid());
        // The app's files go to this new folder, so the saved recording is the only file in it.
        Environment.SetEnvironmentVariable("RAP_DATA_PATH", carpeta);
        RecordManager record = Find<RecordManager>();
        Do("click Beat1", "click Rec", "wait 2", "click Rec", "wait 0.5");
        Assert.InRange(record.aud.clip.length, 0.99, 1);
        Assert.True(record.aud.isPlaying);
        Assert.False(manager.beatPlaying.isPlaying);
        Assert.Equal(1, record.PanelRecord.GetComponent<UIWidget>().alpha);
        // Half a second into a clip about one second long, progress reads 0.5, with the beat
        // paused and the panel shown.
        Assert.Contains("RecordTime: 00:00 / 00:02\nRecordProgress: 0.5", Show());
        Do("click PlayRecord", "wait 1");
        Assert.Contains("RecordProgress: 0.5", Show());
        Do("click PlayRecord", "wait 1");
        Assert.False(record.aud.isPlaying);
        // Resumed at 0.5 for one more second, playback passes the clip's end, stops and rewinds to
        // 0.
        Assert.Equal(0, record.aud.time);

        Do("click SaveRecord", "click SaveRecord");
        // Two clicks save one file: a 44-byte header plus two bytes per sample, so 1000 samples
        // would make 2044 bytes.
        Assert.Equal(44 + 2 * record.aud.clip.samples, new FileInfo(Directory.GetFiles(carpeta).Single()).Length);
        Do("click CancelRecord");
        Assert.Null(record.aud.clip);
        Assert.Equal(0, record.PanelRecord.GetComponent<UIWidget>().alpha);
        Assert.True(manager.beatPlaying.isPlaying);
        Assert.DoesNotContain("RecordTime", Show());
    }

    [Fact]
    public void The_options_menu_opens_its_panels_and_escape_steps_back_out_then_quits()
    {
        ManagerOptions options = Find<ManagerOptions>();
        Do("click Options");
        Assert.DoesNotContain("BeatName", Show());
        Do("click Login");
        Assert.True(options.Paneles[0].activeSelf);
        Assert.False(options.Botones[0].activeSelf);
        // Escape from the login panel returns to the buttons, so Registro can be clicked.
        Do("escape", "click Registro");
        Assert.True(options.Paneles[1].activeSelf);
        Do("escape");
        Assert.True(options.Botones.All(b => b.activeSelf) && options.Paneles.All(p => !p.activeSelf));
        Do("click Options");
        Assert.Contains("BeatName", Show());
        Do("click Options", "escape");
        Assert.False(options.PanelOptions.activeSelf);
        Assert.False(PlayerLoop.quit);
        Do("escape");
        // Escape closes the open options first; only an escape with nothing open sets
        // PlayerLoop.quit.
        Assert.True(PlayerLoop.quit);
    }

    [Fact]
    public void The_viewport_camera_fits_the_region_between_its_two_corners()
    {
        Camera camera = Find<UIViewport>().GetComponent<Camera>();
        // Against the stub's 1280 by 720 screen these fractions make a 360-pixel square from pixel
        // (280, 180): 0.21875 * 1280 = 280, 0.28125 * 1280 = 360, 0.25 * 720 = 180, 0.5 * 720 =
        // 360.
        Assert.Equal(0.21875, camera.rect.x, 4);
        Assert.Equal(0.25, camera.rect.y, 4);
        Assert.Equal(0.28125, camera.rect.width, 4);
        Assert.Equal(0.5, camera.rect.height, 4);
        Assert.Equal(0.5, camera.orthographicSize, 4);
    }
}
