/*
 * Runs the duel game through xUnit, one fact at a time, as players would meet it: each test gets a
 * new scene from SceneBuilder, sends console output to its own StringWriter, seeds Random with 0
 * and runs one frame before its body starts. Tests press keys and advance frames or seconds
 * through Host, then check component fields and the printed lines that Shown collects, where
 * sounds, animator triggers and logs appear. Many checks bracket a moment in time, such as 1.8 and
 * 2.1 seconds around the two-second start of the song. The helpers StartMatch, MoveTo, FramesWhile
 * and Play steer the marker and run frames, and each loop stops after 1800 frames.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs of the duel, then the rules they rest on, each through the scene that the example
/// builds, keys pressed and frames run by the host's driver.
/// </summary>
public class GameTests
{
    readonly SceneBuilder scene;
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        scene = new SceneBuilder();
        // Each test replaces the console writer, so Shown sees only what this test printed.
        Console.SetOut(output);
        // A fixed seed makes lanes and coin flips repeat from run to run, and the monster test
        // below rests on the first flips of seeds 0 and 1.
        UnityEngine.Random.InitState(0);
        Host.Frame();
    }

    // ---- The jobs ----

    [Fact]
    public void SpaceOpensTheCurtainsAndStartsTheSongTwoSecondsLater()
    {
        Host.PressKey(KeyCode.Space);
        Assert.All(scene.Curtains, curtain => Assert.True(curtain.enabled));
        Assert.False(scene.Title.gameObject.activeSelf);

        // At 1.8 seconds nothing has started, and at 2.1 everything has, which brackets the
        // two-second delay.
        Host.Wait(1.8f);
        Assert.False(scene.LifeBars[0].gameObject.activeSelf);
        Assert.DoesNotContain("sound", Shown());

        Host.Wait(0.3f);
        Assert.All(scene.LifeBars, bar => Assert.True(bar.gameObject.activeSelf));
        Assert.True(Timer() > 0);
        Assert.Contains("sound (Music): song", Shown());
        Assert.Contains("sound (Background): waves", Shown());
    }

    [Fact]
    public void EachBeatBringsANoteTimeDelayEarlyAtARandomLane()
    {
        Host.PressKey(KeyCode.Space);
        int beats = 0;
        var lanes = new bool[3];
        // The loop ends after twelve spawns, or after 1800 frames if fewer come, and then the
        // count check fails.
        for (int frame = 0; frame < 1800 && beats < 12; frame++)
        {
            Host.Frame();
            // A note still at SpawnDistance has not moved yet, so it counts as spawned this frame,
            // and no frame may spawn two.
            Transform[] spawned = scene.Notes().Where(n => n.position.z == SceneBuilder.SpawnDistance).ToArray();
            Assert.InRange(spawned.Length, 0, 1);
            foreach (Transform note in spawned)
            {
                // timeDelay is the two seconds of flight.
                Assert.InRange(Timer(), SceneBuilder.Beat(beats) - 2, SceneBuilder.Beat(beats) - 2 + 0.04f);
                lanes[Lane(note)] = true;
                beats++;
            }
        }
        Assert.Equal(12, beats);
        // Over twelve beats with seed 0, every one of the three lanes has to come up.
        Assert.All(lanes, Assert.True);
    }

    [Fact]
    public void UpAndDownMoveTheMarkerOneLaneAndStopAtTheEdges()
    {
        var keys = new[] { KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow };
        int[] lanes = keys.Select(key => { Host.PressKey(key); return Lane(scene.Indicator.transform); }).ToArray();
        // Up lowers the lane index and Down raises it, and presses past lane 0 or lane 2 leave the
        // marker where it is.
        Assert.Equal(new[] { 0, 0, 1, 2, 2 }, lanes);
    }

    // The note spends several frames in front of the marker and counts once.
    [Fact]
    public void ACaughtNoteGoesBackToThePoolAndFillsATenth()
    {
        StartMatch();
        // At 2.05 seconds only the first note is out.
        Transform note = scene.Notes().Single();
        MoveTo(Lane(note));
        FramesWhile(() => note.gameObject.activeSelf);
        // A caught note leaves the lanes before it has passed the marker, while a missed one
        // travels beyond z of -1.5, as the next test shows.
        Assert.True(note.position.z > -0.5f);
        Assert.Equal(0.1f, scene.PowerBar.fillAmount);
        Assert.Equal(0, scene.MonsterBar.fillAmount);
    }

    [Fact]
    public void AMissedNoteGoesBackToThePoolAndFillsTheMonsterBar()
    {
        StartMatch();
        Transform note = scene.Notes().Single();
        // This picks a lane that is not the note's: lane 2, or lane 1 when the note is in lane 2.
        MoveTo(Lane(note) == 2 ? 1 : 2);
        FramesWhile(() => note.gameObject.activeSelf);
        Assert.True(note.position.z < -1.5f);
        Assert.Equal(0.1f, scene.MonsterBar.fillAmount);
        Assert.Equal(0, scene.PowerBar.fillAmount);
    }

    [Fact]
    public void AnAttackHidesTheNotesRaisesTheWavesAndHurtsTheMonster()
    {
        StartMatch();
        // Three caught notes give 0.3 power, the least that an attack accepts.
        Play(true, () => scene.Indicator.PowerValue() == 3);
        Host.PressKey(KeyCode.A);
        Assert.Contains("sound (Effects): mermaid attack", Shown());
        Assert.Equal(0, scene.PowerBar.fillAmount);
        Assert.NotEmpty(scene.Notes());
        Assert.All(scene.Notes(), note => Assert.False(Sprite(note).enabled));
        // The waves rest at a height of -4, so a higher wave shows that they have begun to rise.
        Assert.True(scene.WaveRow[0].position.y > -4);

        // Notes that come while the waves rise are hidden too.
        Host.Wait(3.1f);
        Assert.All(scene.Notes(), note => Assert.False(Sprite(note).enabled));
        // A power of 0.3 chooses strength 0, as the theory below fixes.
        Assert.Equal(100 - SceneBuilder.Damages[0], scene.Monster.Life);
        Assert.Contains("Monster animator: startDamage", Shown());
        Assert.Contains("sound (Effects): wave hit", Shown());

        Host.Wait(3);
        Assert.All(scene.WaveRow, wave => Assert.Equal(-4, wave.position.y, 3));
        Assert.All(scene.Notes(), note => Assert.True(Sprite(note).enabled));
        Assert.True(scene.AttackState.IsValidating);
    }

    [Fact]
    public void TheMonsterAttackFlipsTheWavesAndHurtsTheMermaid()
    {
        StartMatch();
        // The marker dodges every note, so the monster bar fills until the monster attacks.
        Play(false, () => scene.AttackState.EnemyIsAttacking);
        Assert.Contains("sound (Effects): monster attack", Shown());
        Assert.All(scene.WaveRow, wave => Assert.True(wave.GetComponent<SpriteRenderer>().flipX));

        FramesWhile(() => scene.AttackState.EnemyIsAttacking);
        Assert.True(scene.Mermaid.Life < 100);
        Assert.Contains("Mermaid animator: damage", Shown());
        Assert.All(scene.WaveRow, wave => Assert.False(wave.GetComponent<SpriteRenderer>().flipX));
        Assert.All(scene.WaveRow, wave => Assert.Equal(-4, wave.position.y, 3));
    }

    [Fact]
    public void TheLifeBarsShowEachLifeOutOfAHundred()
    {
        StartMatch();
        scene.Mermaid.ShowDamage(30);
        scene.Monster.ShowDamage(55);
        Host.Frame();
        // Each bar shows life out of a hundred: 100 - 30 gives 0.7 and 100 - 55 gives 0.45,
        // checked to three digits.
        Assert.Equal(0.7f, scene.LifeBars[0].fillAmount, 3);
        Assert.Equal(0.45f, scene.LifeBars[1].fillAmount, 3);
    }

    [Fact]
    public void TheMermaidsDeathClosesTheCurtainsAndPausesTwoSecondsLater()
    {
        StartMatch();
        scene.Mermaid.ShowDamage(100);
        Host.Frame();
        Assert.True(scene.Title.gameObject.activeSelf);
        Assert.Equal("Continuará...", scene.Title.text);
        Assert.Contains("Curtain animator: close", Shown());
        Assert.All(scene.LifeBars.Append(scene.PowerBar).Append(scene.MonsterBar), bar => Assert.False(bar.gameObject.activeSelf));

        Host.Wait(1.9f);
        Assert.Equal(1, Time.timeScale);
        // The pause comes between 1.9 and 2.1 seconds after the death, and the curtains close just
        // once even though the death stays true frame after frame.
        Host.Wait(0.2f);
        Assert.Equal(0, Time.timeScale);
        Assert.Single(Regex.Matches(Shown(), "close"));
    }

    [Fact]
    public void TheSkyboxTurnsWithTimeWhileRotationIsOn()
    {
        scene.SkyboxRotator.ToggleSkyboxRotation();
        Host.Wait(1);
        float angle = RenderSettings.skybox.GetFloat("_Rotation");
        // The angle matches the clock, and once rotation is off it stays where it stopped.
        Assert.Equal(Time.time, angle);

        scene.SkyboxRotator.ToggleSkyboxRotation();
        Host.Wait(1);
        Assert.Equal(angle, RenderSettings.skybox.GetFloat("_Rotation"));
    }

    [Fact]
    public void StartGameRunsTheSongTimerAndPrintTimeLogsIt()
    {
        scene.NotesSpawning.StartGame();
        Host.Wait(1);
        scene.NotesSpawning.PrintTime();
        Assert.Equal(1, Timer(), 1);
        // PrintTime writes the timer's value after a "log: " prefix.
        Assert.Contains("log: " + Timer(), Shown());
    }

    // ---- The rules they rest on ----

    [Theory]
    [InlineData(0.3f, 0)]
    [InlineData(0.4f, 1)]
    [InlineData(0.8f, 2)]
    public void ThePowerChoosesTheStrengthOfTheAttack(float power, int strength)
    {
        // The bar is set directly, with no match running, and 0.3 and 0.4 are the edges between
        // one strength and the next.
        scene.PowerBar.fillAmount = power;
        Host.PressKey(KeyCode.A);
        Host.Wait(3.1f);
        Assert.Equal(100 - SceneBuilder.Damages[strength], scene.Monster.Life);
    }

    [Fact]
    public void AnAttackNeedsMoreThanTheMinimumAndNoMonsterAttack()
    {
        // 0.2 is too little, 0.3 is enough, and a monster attack that is running blocks the attack
        // even at 0.3.
        scene.PowerBar.fillAmount = 0.2f;
        Host.PressKey(KeyCode.A);
        Assert.False(scene.AttackState.IsAttacking);

        scene.PowerBar.fillAmount = 0.3f;
        scene.AttackState.EnemyIsAttacking = true;
        Host.PressKey(KeyCode.A);
        Assert.False(scene.AttackState.IsAttacking);

        scene.AttackState.EnemyIsAttacking = false;
        Host.PressKey(KeyCode.A);
        Assert.True(scene.AttackState.IsAttacking);
    }

    [Fact]
    public void TheMonsterAttacksAboveFourTenthsHardWithAFullBarAndNeverDuringAnAttack()
    {
        // Seed 0 flips 1 first: at four tenths a coin flip would attack.
        scene.MonsterBar.fillAmount = 0.3f;
        // Each miss adds a tenth: 0.3 becomes 0.4, which reads as 4.
        scene.Indicator.MissedNotes();
        Assert.Equal(4, scene.Indicator.EnemyPowerValue());
        Assert.False(scene.AttackState.EnemyIsAttacking);

        // Seed 1 flips 0 first: a full bar attacks all the same.
        UnityEngine.Random.InitState(1);
        // 0.9 plus a miss fills the bar, and a full bar attacks whatever the flip.
        scene.MonsterBar.fillAmount = 0.9f;
        scene.Indicator.MissedNotes();
        Assert.True(scene.AttackState.EnemyIsAttacking);
        FramesWhile(() => scene.AttackState.EnemyIsAttacking);
        // A full bar hits with the greatest of the three damages.
        Assert.Equal(100 - SceneBuilder.Damages[2], scene.Mermaid.Life);

        scene.PowerBar.fillAmount = 0.3f;
        Host.PressKey(KeyCode.A);
        // While the mermaid attacks, a missed note leaves the monster bar empty.
        scene.Indicator.MissedNotes();
        Assert.Equal(0, scene.MonsterBar.fillAmount);
    }

    [Fact]
    public void WhenBothLivesEndTogetherTheMonstersEndWins()
    {
        scene.Mermaid.ShowDamage(100);
        scene.Monster.ShowDamage(100);
        Host.Frame();
        // When both lives end in the same frame, the game shows the monster's ending and the
        // mermaid has not won.
        Assert.Equal("Fin del juego", scene.Title.text);
        Assert.False(scene.AttackState.CharacterWon);
    }

    [Fact]
    public void ABeatThatFindsThePoolEmptyIsSkippedAndTheNextBeatStillComes()
    {
        StartMatch();
        // Every note left in the pool is taken out, far from the lanes.
        Transform[] parked = scene.NotesSpawning.GetComponentsInChildren<Rigidbody>()
            .Select(body => body.transform).Where(note => !note.gameObject.activeSelf).ToArray();
        foreach (Transform note in parked)
        {
            // Parked at z 1000, these notes count as active, yet the lane check below ignores
            // them.
            note.position = new Vector3(0, 0, 1000);
            note.gameObject.SetActive(true);
        }
        FramesWhile(() => Timer() < SceneBuilder.Beat(1) - 2 + 0.1f);
        // Only the first note is near the lanes, so beat 1 found no note in the pool and was
        // skipped.
        Assert.Equal(1, scene.Notes().Count(note => note.position.z < 100));

        foreach (Transform note in parked)
        {
            note.gameObject.SetActive(false);
        }
        Host.Frame();
        // Putting the notes back does not bring the lost beat late; the next note waits for beat
        // 2.
        Assert.DoesNotContain(scene.Notes(), note => note.position.z == SceneBuilder.SpawnDistance);
        FramesWhile(() => Timer() < SceneBuilder.Beat(2) - 2);
        Assert.Contains(scene.Notes(), note => note.position.z == SceneBuilder.SpawnDistance);
    }

    [Fact]
    public void EveryAttackIsHeardAndWaitsForItsWaves()
    {
        for (int attack = 0; attack < 2; attack++)
        {
            scene.PowerBar.fillAmount = 0.3f;
            Host.PressKey(KeyCode.A);
            // Each attack lasts more than 2.9 seconds and less than 7.1, and a second attack right
            // after the first works the same way and plays its own sound.
            Host.Wait(2.9f);
            Assert.True(scene.AttackState.IsAttacking);
            Host.Wait(4.2f);
            Assert.False(scene.AttackState.IsAttacking);
        }
        Assert.Equal(2, Regex.Matches(Shown(), "mermaid attack").Count);
    }

    // ---- Helpers ----

    string Shown()
    {
        // Flushing first makes lines still held by Host appear in the captured text.
        Host.Flush();
        return output.ToString();
    }

    float Timer()
    {
        // timer is a private field, read through SceneBuilder.Get.
        return SceneBuilder.Get<float>(scene.NotesSpawning, "timer");
    }

    static int Lane(Transform transform)
    {
        return SceneBuilder.Lane(transform.position.y);
    }

    static SpriteRenderer Sprite(Transform note)
    {
        return note.GetComponentInChildren<SpriteRenderer>();
    }

    // Space, then the two seconds until the song: the first note is on its way.
    void StartMatch()
    {
        Host.PressKey(KeyCode.Space);
        Host.Wait(2.05f);
    }

    void MoveTo(int lane)
    {
        // With three lanes, two presses reach any lane, and none is made once the marker is on the
        // target.
        for (int press = 0; press < 2 && Lane(scene.Indicator.transform) != lane; press++)
        {
            Host.PressKey(lane < Lane(scene.Indicator.transform) ? KeyCode.UpArrow : KeyCode.DownArrow);
        }
    }

    // Runs frames while the condition holds, a minute at most.
    static void FramesWhile(Func<bool> condition)
    {
        for (int frame = 0; frame < 1800 && condition(); frame++)
        {
            Host.Frame();
        }
        // This fails when the 1800 frames run out while the condition still holds.
        Assert.False(condition());
    }

    // Moves the marker onto the lane of the next note, or off it, until done.
    void Play(bool catchNotes, Func<bool> done)
    {
        for (int frame = 0; frame < 1800 && !done(); frame++)
        {
            // The next note is the first one, in the order Notes gives, that has not yet passed z
            // 0.
            Transform next = scene.Notes().FirstOrDefault(note => note.position.z > 0);
            int lane = Lane(scene.Indicator.transform);
            // The marker moves only when its lane differs from what the mode wants: the note's
            // lane when catching, any other lane when dodging.
            if (next != null && (Lane(next) == lane) != catchNotes)
            {
                MoveTo(catchNotes ? Lane(next) : lane == 2 ? 1 : 2);
            }
            Host.Frame();
        }
        Assert.True(done());
    }
}
