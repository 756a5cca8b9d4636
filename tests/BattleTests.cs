using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Battles between two players taking turns on one server stand-in.
public class BattleTests : SceneTest
{
    public BattleTests()
    {
        StartServer();
    }

    // jugador1 starts battle 1, jugador2 takes it and sends the first answer.
    void StartBattle()
    {
        Enter("jugador1", register: true);
        Do("click Batallar", "wait 0.1");
        Enter("jugador2", register: true);
        // The seven seconds cover jugador2 recording and sending the first answer, as the first
        // fact checks.
        Do("click Batallar", "wait 7");
    }

    // The player continues battle 1 from my battles and sends this turn's answer.
    void PlayTurn(string user)
    {
        Enter(user);
        // "click 1" opens the first listed battle, and 55 seconds exceeds the 51.5 seconds that
        // the second fact waits before seeing the answer sent.
        Do("click MisBatallas", "wait 0.1", "click 1", "wait 55");
    }

    GameObject MyBattle()
    {
        // Each test creates only battle 1, so the grid's first child is its entry.
        return Find<ManagerBatalla>().misBatallasGrid.GetChildList()[0].gameObject;
    }

    // The distinct answers that the presenter's AudioSource plays over the next five seconds.
    int Heard()
    {
        AudioSource presentador = Find<Manager>().GetComponent<AudioSource>();
        HashSet<AudioClip> heard = new HashSet<AudioClip>();
        // Twenty polls of 0.25 seconds span five seconds; a clip counts only if it is playing at a
        // poll, and the set ignores repeats.
        for (int i = 0; i < 20; i++)
        {
            Do("wait 0.25");
            if (presentador.isPlaying) heard.Add(presentador.clip);
        }
        return heard.Count;
    }

    [Fact]
    public void Batallar_creates_a_waiting_battle_that_another_player_takes_and_answers_first()
    {
        Enter("jugador1", register: true);
        Do("click Batallar", "wait 0.1");
        Enter("jugador1");
        UIButton boton = Find<ManagerBatalla>().btnBatallar.GetComponent<UIButton>();
        // While the battle waits for an opponent, jugador1 cannot start another, and the button
        // turns yellow.
        Assert.False(boton.enabled);
        Assert.Equal(Color.yellow, boton.defaultColor);
        Do("click MisBatallas", "wait 0.1");
        Assert.Contains("Titulo: Esperando oponente\n", Show());

        Enter("jugador2", register: true);
        Do("click Batallar", "wait 0.1");
        Manager manager = Find<Manager>();
        // The player who takes the battle is listed first.
        Assert.Contains("Batallador1: jugador2\nBatallador2: jugador1\n", Show());
        Assert.True(manager.beatPlaying.isPlaying);
        Assert.Equal("Batalla", manager.StyleName.text);
        Do("wait 7");
        Assert.Contains("TiempoBatalla: Respuesta enviada\n", Show());
        Assert.False(manager.beatPlaying.isPlaying);
        // The recording lasts about one second because the microphone input is a one-second tone
        // followed by silence.
        Assert.InRange(new WWW("http://server.example/records/1-1.wav").audioClip.length, 0.99, 1);
    }

    [Fact]
    public void My_battles_show_whose_turn_it_is_and_the_players_turn_continues_the_battle_until_voting()
    {
        StartBattle();
        Enter("jugador2");
        Do("click MisBatallas", "wait 0.1");
        Assert.Contains("Titulo: Su turno:jugador1 vs jugador2\nFecha: Fecha limite para responder: ", Show());
        // After jugador2's answer it is jugador1's turn, so jugador2's entry is disabled and
        // yellow, while jugador1 sees it green.
        Assert.False(MyBattle().GetComponent<UIButton>().enabled);
        Assert.Equal(Color.yellow, MyBattle().GetComponent<UISprite>().color);

        Enter("jugador1");
        Do("click MisBatallas", "wait 0.1");
        Assert.Contains("Titulo: Tu turno:jugador1 vs jugador2\n", Show());
        Assert.Equal(Color.green, MyBattle().GetComponent<UISprite>().color);
        Manager manager = Find<Manager>();
        AudioSource presentador = manager.GetComponent<AudioSource>();
        Do("click 1", "wait 0.5");
        Assert.True(presentador.isPlaying);
        Assert.InRange(presentador.clip.length, 0.99, 1);
        Do("wait 1");
        Assert.True(Find<ManagerBatalla>().batallaPanel.gameObject.activeSelf);
        // The beat does not start from zero here; it is near 45 seconds about 1.5 seconds after
        // the click.
        Assert.InRange(manager.beatPlaying.time, 45, 46);
        Assert.Same(manager.VocesPresentador[1], presentador.clip);
        Do("wait 50");
        Assert.Contains("TiempoBatalla: Respuesta enviada\n", Show());

        PlayTurn("jugador2");
        PlayTurn("jugador1");
        Do("escape", "click MisBatallas", "wait 0.1");
        Assert.Contains("Titulo: En votacion:jugador1 vs jugador2\n", Show());
        Assert.Equal(Color.blue, MyBattle().GetComponent<UISprite>().color);
    }

    [Fact]
    public void Voting_and_finished_battles_are_listed_and_clicking_one_plays_its_four_answers()
    {
        StartBattle();
        PlayTurn("jugador1");
        PlayTurn("jugador2");
        PlayTurn("jugador1");
        Do("escape", "click UltimasBatallas", "wait 0.1");
        // A battle in voting appears under the latest battles but not yet under the top ones.
        Assert.Contains("Titulo: jugador1  vs  jugador2\n", Show());
        Do("escape", "click TopBatallas", "wait 0.1");
        Assert.DoesNotContain("Titulo", Show());

        Do("escape", "click MisBatallas", "wait 0.1", "click 1");
        Assert.Contains("Batallador1: jugador2\nBatallador2: jugador1\n", Show());
        Assert.Equal(4, Heard());

        ManagerBatalla batalla = Find<ManagerBatalla>();
        // The battle is ended by calling the coroutine directly rather than through the UI; once
        // finished, it leaves the latest list, shows under the top list, and is marked red.
        batalla.StartCoroutine(batalla.TerminarBatalla(1));
        Do("escape", "click MisBatallas", "wait 0.1");
        Assert.Contains("Titulo: Finalizada:jugador1 vs jugador2\n", Show());
        Assert.Equal(Color.red, MyBattle().GetComponent<UISprite>().color);
        Do("escape", "click UltimasBatallas", "wait 0.1");
        Assert.DoesNotContain("Titulo", Show());
        Do("escape", "click TopBatallas", "wait 0.1", "click 1");
        Assert.Contains("Titulo: jugador1  vs  jugador2\n", Show());
        Assert.Equal(4, Heard());
    }
}
