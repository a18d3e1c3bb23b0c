/*
 * Builds the whole duel in code on a cleared scene: it creates the objects first, then fills each
 * script's private fields by name through reflection, the way a loaded scene would. The constants
 * tie the parts together: spawn points 20 units ahead with notes moving at 10 units a second give
 * a 2-second flight, which is passed on as the spawner's delay. Program reads the public fields
 * and the helpers Get, Lane, Notes and Beat to report the state.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the scene that Unity would load, every object and script of the duel
/// with their [SerializeField] fields filled, on a scene cleared first. The tests build it too.
/// </summary>
public class SceneBuilder
{
    public const float LaneHeight = 2;
    public const float SpawnDistance = 20;
    public const float NoteSpeed = 10;
    /// <summary>
    /// Used twice: as the note sprite's layer and as the only bit of the marker's layer mask (1
    /// &lt;&lt; 8 = 256). Both must change together.
    /// </summary>
    public const int NotesLayer = 8;
    public const int PoolSize = 10;

    // Small, medium and hard, for both sides.
    public static readonly float[] Damages = { 10, 25, 40 };
    /// <summary>
    /// Matched by index with Damages: height 0.5 goes with damage 10, 1 with 25, 1.5 with 40.
    /// </summary>
    static readonly float[] Heights = { 0.5f, 1, 1.5f };

    public readonly Controller Controller;
    public readonly Indicator Indicator;
    public readonly NotesSpawning NotesSpawning;
    public readonly Enemy Monster;
    public readonly MainCharacter Mermaid;
    public readonly AttackStateSingleton AttackState;
    public readonly SkyboxRotator SkyboxRotator;
    public readonly Image PowerBar;
    public readonly Image MonsterBar;
    public readonly Image[] LifeBars;
    public readonly Text Title;
    public readonly Animator[] Curtains;
    /// <summary>
    /// Fifteen sprites, placed below at x -7 to 7.
    /// </summary>
    public readonly Transform[] WaveRow = new Transform[15];

    public SceneBuilder()
    {
        // Clear must come first: it destroys the previous objects and resets time. It also removes
        // the axis bindings and the skybox, so both are set only after it.
        Host.Clear();
        Host.BindAxis("Up", KeyCode.UpArrow);
        Host.BindAxis("Down", KeyCode.DownArrow);
        Host.BindAxis("Attack", KeyCode.A);
        // Status reads this material's "_Rotation", which is 0 until a script sets it.
        RenderSettings.skybox = new Material { name = "Sky" };
        SkyboxRotator = Make<SkyboxRotator>("Skybox");

        MusicManager musicManager = Make<MusicManager>("Music manager");
        Set(musicManager, "audioSource", Make<AudioSource>("Music"), "audioSourceBackground", Make<AudioSource>("Background"),
            "audioSourceFx", Make<AudioSource>("Effects"), "music", Clip("song"), "wavesBg", Clip("waves"),
            "waveHit", Clip("wave hit"), "mermaidAttack", Clip("mermaid attack"), "monsterAttack", Clip("monster attack"));

        PowerBar = Make<Image>("Power bar");
        MonsterBar = Make<Image>("Monster power bar");
        // Both bars start empty, so the status shows power 0/10 before any catch.
        PowerBar.fillAmount = 0;
        MonsterBar.fillAmount = 0;
        LifeBars = new[] { Make<Image>("Mermaid life"), Make<Image>("Monster life") };
        Title = Make<Text>("Title");
        Title.text = "Press space";
        // Both halves answer to one name, so that their lines fold together.
        Curtains = new[] { Make<Animator>("Curtain"), Make<Animator>("Curtain") };
        foreach (Animator curtain in Curtains)
        {
            // The curtains stay disabled now, so that enabling them later is what shows them
            // playing.
            curtain.enabled = false;
        }
        var finalPanel = new GameObject("Final panel");
        finalPanel.SetActive(false);

        // Lanes, index 0 the upper one; notes fly from their spawn points toward the destroyer.
        var lanes = new Transform[3];
        var spawnPoints = new GameObject[3];
        for (int lane = 0; lane < 3; lane++)
        {
            lanes[lane] = new GameObject("Lane " + lane).transform;
            // With LaneHeight 2, the lanes sit at y 2, 0 and -2; Lane() turns these heights back
            // into 0, 1 and 2.
            lanes[lane].position = new Vector3(0, LaneHeight * (1 - lane), 0);
            spawnPoints[lane] = new GameObject("Spawn point " + lane);
            spawnPoints[lane].transform.position = new Vector3(0, LaneHeight * (1 - lane), SpawnDistance);
        }
        BoxCollider destroyer = Make<BoxCollider>("Notes destroyer");
        destroyer.gameObject.tag = "NotesDestroyer";
        // The destroyer sits behind the marker at z -3. Its height of 6 covers y -3 to 3, which
        // spans all three lanes.
        destroyer.transform.position = new Vector3(0, 0, -3);
        destroyer.size = new Vector3(2, LaneHeight * 3, 1);

        Controller = Make<Controller>("Controller");
        Indicator = Make<Indicator>("Marker");
        // SetParent keeps the marker's world position under the controller.
        Indicator.transform.SetParent(Controller.transform);

        var note = new GameObject("Music note");
        // The template stays inactive. Its velocity of -10 in z carries a note from z 20 to the
        // marker at z 0 in 2 seconds.
        note.SetActive(false);
        note.AddComponent<Rigidbody>().velocity = new Vector3(0, 0, -NoteSpeed);
        // The tag, layer and collider are on the child sprite, not on the moving parent.
        var noteSprite = new GameObject("Note sprite") { tag = "MusicNote", layer = NotesLayer };
        noteSprite.transform.SetParent(note.transform);
        noteSprite.AddComponent<BoxCollider>();
        noteSprite.AddComponent<SpriteRenderer>();
        Set(noteSprite.AddComponent<MusicNote>(), "indicator", Indicator);

        NotesSpawning = Make<NotesSpawning>("Notes");
        Set(NotesSpawning.gameObject.AddComponent<MusicNotesPool>(), "musicNote", note, "numberOfNotesToInstantiate", PoolSize);

        Mermaid = Make<MainCharacter>("Mermaid");
        Monster = Make<Enemy>("Monster");
        Animator mermaidAnimator = Mermaid.gameObject.AddComponent<Animator>();
        Animator monsterAnimator = Monster.gameObject.AddComponent<Animator>();
        for (int x = 0; x < WaveRow.Length; x++)
        {
            WaveRow[x] = Make<SpriteRenderer>("Wave " + x).transform;
            WaveRow[x].position = new Vector3(x - 7, -4, 5);
        }
        Waves waves = Make<Waves>("Waves");
        DarkWaves darkWaves = Make<DarkWaves>("Dark waves");
        Set(waves, "enemy", Monster, "enemyAnimator", monsterAnimator);
        Set(darkWaves, "mainCharacter", Mermaid, "mainCharacterAnim", mermaidAnimator);
        // Both rows share the same wave sprites, timing, heights and damages.
        foreach (MonoBehaviour row in new MonoBehaviour[] { waves, darkWaves })
        {
            Set(row, "waves", WaveRow, "timeForWaves", 0.2f, "smallAttackHeight", Heights[0], "smallDamage", Damages[0],
                "mediumAttackHeight", Heights[1], "mediumDamage", Damages[1], "hardAttackHeight", Heights[2], "hardDamage", Damages[2]);
        }

        AttackState = Make<AttackStateSingleton>("Attack state");
        Set(AttackState, "finalPanel", finalPanel, "enemy", Monster, "mainCharacter", Mermaid, "courtainsAnim", Curtains,
            "initialTxt", Title, "lifeBars", LifeBars.Select(b => b.gameObject).ToArray(),
            "powerBars", new[] { PowerBar.gameObject, MonsterBar.gameObject });
        foreach (Image lifeBar in LifeBars)
        {
            lifeBar.gameObject.SetActive(false);
        }

        // Set's values must match the field types exactly: 100f for a float field, since an int
        // here would make SetValue throw.
        Set(Mermaid, "life", 100f);
        Set(Monster, "life", 100f, "darkWaves", darkWaves, "indicator", Indicator);
        // Minimum 2: three catches give a small attack.
        Set(Indicator, "distanceToCheck", 1.5f, "layerMask", (LayerMask)(1 << NotesLayer), "powerBar", PowerBar,
            "powerBarEnemy", MonsterBar, "minimumPowerToAttack", 2f, "enemy", Monster);
        // Section 1 is the middle lane, at y 0, matching the marker's start.
        Set(Controller, "indicatorTransform", Indicator.transform, "validatorSections", lanes, "currentSection", 1,
            "notesSpawning", NotesSpawning, "timeForValidateAgain", 1f);
        // timeDelay is the notes' flight time to the marker, so that they arrive on the beat.
        Set(NotesSpawning, "musicNote", note, "secondsToSpawn", Enumerable.Range(0, 60).Select(Beat).ToArray(),
            "spawningObjects", spawnPoints, "timeDelay", SpawnDistance / NoteSpeed, "musicManager", musicManager,
            "initialText", Title.gameObject, "courtains", Curtains.Select(c => c.gameObject).ToArray(),
            "lifeBars", LifeBars, "enemy", Monster, "mainCharacter", Mermaid);
    }

    // The chart: a beat every three quarters of a second from the second second on.
    public static float Beat(int index)
    {
        // For example, index 4 gives 2 + 3 = 5 seconds.
        return 2 + 0.75f * index;
    }

    // The lane at that height.
    public static int Lane(float y)
    {
        // y 2 gives lane 0 and y -2 gives lane 2. Math.Round rounds halves to even, so y 1 (1 -
        // 0.5 = 0.5) gives lane 0 and y -1 (1.5) gives lane 2.
        return (int)System.Math.Round(1 - y / LaneHeight);
    }

    // The pooled notes that are out on the lanes.
    public Transform[] Notes()
    {
        // Only the note's own active flag is checked. The list is sorted by z, so the note nearest
        // the destroyer comes first.
        return NotesSpawning.GetComponentsInChildren<Rigidbody>().Where(n => n.gameObject.activeSelf).Select(n => n.transform).OrderBy(n => n.position.z).ToArray();
    }

    // A private field of a script, as an inspector reads it.
    public static T Get<T>(object script, string field)
    {
        // An unknown name makes Field return null, and the call then throws a
        // NullReferenceException.
        return (T)Field(script, field).GetValue(script);
    }

    static FieldInfo Field(object script, string field)
    {
        // These flags do not find private fields declared on a base class, so the field must be
        // declared on the script's own type.
        return script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }

    // Fills fields as the loaded scene would: name, value, name, value...
    static void Set(object script, params object[] namesAndValues)
    {
        // Arguments come in pairs; an odd count throws when reading the value for the last name.
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            Field(script, (string)namesAndValues[i]).SetValue(script, namesAndValues[i + 1]);
        }
    }

    static T Make<T>(string name) where T : Component, new()
    {
        // The new object joins the scene list at once and is active.
        return new GameObject(name).AddComponent<T>();
    }

    static AudioClip Clip(string name)
    {
        // The clip carries only a name, which the sound lines print.
        return new AudioClip { name = name };
    }
}
