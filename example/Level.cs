/*
 * Each factory creates objects through Make or Child, adds the components a script needs, and
 * fills the script's fields with what the scene would link to it, then returns the part the caller
 * uses next. Stones and the sequence platform both go through Line and Renderer, so each carries a
 * ConnectionLine with the puzzle's ID. Prefab and SequencePlatform put objects into Resources
 * under the paths the scripts load, which is why Program calls Prefabs before any frame runs.
 */
using MidiPlayerTK;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds in code what a level's scene holds, wired as the scene would wire it. The example and
/// the tests use it.
/// </summary>
public static class Level
{
    public static GameObject Make(string name, string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        return go;
    }

    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        // Parenting through the transform keeps panels, texts and prefab parts under the object
        // that owns them.
        go.transform.parent = parent.transform;
        return go;
    }

    public static void Canvas()
    {
        Make("Canvas", "Canvas");
        Make("EventSystem").AddComponent<EventSystem>();
    }

    public static MidiStreamPlayer NotePlayer()
    {
        GameObject go = Make("NotePlayer", "NotePlayer");
        go.AddComponent<AudioSource>();
        MidiStreamPlayer midi = go.AddComponent<MidiStreamPlayer>();
        // The NotePlayer script plays through the MidiStreamPlayer on its own object; that player
        // is returned so the host can read its played events.
        go.AddComponent<NotePlayer>().midiPlayer = midi;
        return midi;
    }

    public static Camera MainCamera(Transform player)
    {
        GameObject go = Make("Main Camera", "MainCamera");
        // The camera starts offset from the player by (-8, 10, -8), so a player at (4, 0, 0) puts
        // it at (-4, 10, -8).
        go.transform.position = player.position + new Vector3(-8f, 10f, -8f);
        go.AddComponent<PlayerCamera>().playerTransform = player;
        // Camera.main picks an enabled camera tagged "MainCamera", so the tag given in Make is
        // what makes this the main camera.
        return go.AddComponent<Camera>();
    }

    public static PlayerController Player()
    {
        GameObject go = Make("Player", "Player");
        go.AddComponent<CharacterController>();
        Animator animator = go.AddComponent<Animator>();
        PlayerController controller = go.AddComponent<PlayerController>();
        controller.characterAnimator = animator;
        return controller;
    }

    public static MusicInterface MusicInterface()
    {
        GameObject go = Make("MusicInterface");
        go.AddComponent<Animator>();
        MusicInterface musicInterface = go.AddComponent<MusicInterface>();
        // Panel i+1 lands at index i, so notePanels[0] is Panel1 and notePanels[7] is Panel8;
        // Program unlocks eight notes to match.
        musicInterface.notePanels = new Image[8];
        for (int i = 0; i < 8; i++)
        {
            musicInterface.notePanels[i] = Child(go, "Panel" + (i + 1)).AddComponent<Image>();
        }
        return musicInterface;
    }

    public static MeshRenderer Renderer(GameObject go)
    {
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        // The renderer setter copies both materials, so each object built here gets its own pair
        // and one object's colours leave the others alone.
        renderer.materials = new[] { new Material(), new Material() };
        return renderer;
    }

    public static ConnectionLine Line(GameObject go, int puzzleID, int stoneID)
    {
        ConnectionLine line = go.AddComponent<ConnectionLine>();
        // Line adds a MeshRenderer of its own, so a stone ends up with two: the line's
        // platformRenderer and the stone's own renderer.
        line.platformRenderer = Renderer(go);
        line.puzzleID = puzzleID;
        line.stoneID = stoneID;
        return line;
    }

    /// <summary>
    /// A trigger beside the object that tells it when the player is near.
    /// </summary>
    public static NearObjectTrigger NearTrigger(MonoBehaviour objectToTrigger)
    {
        // The trigger is a separate object, not a child, placed once at the target's position; a
        // target named "Stone1_1" gives "Stone1_1 trigger".
        GameObject go = Make(objectToTrigger.name + " trigger");
        go.transform.position = objectToTrigger.transform.position;
        NearObjectTrigger trigger = go.AddComponent<NearObjectTrigger>();
        trigger.objectToTrigger = objectToTrigger;
        return trigger;
    }

    public static T Stone<T>(int puzzleID, int stoneID, Vector3 position) where T : MusicStone
    {
        // Puzzle 1, stone 2 gives "Stone1_2".
        GameObject go = Make("Stone" + puzzleID + "_" + stoneID);
        go.transform.position = position;
        go.AddComponent<AudioSource>();
        Line(go, puzzleID, stoneID);
        T stone = go.AddComponent<T>();
        stone.puzzle_id = puzzleID;
        stone.stone_id = stoneID;
        stone.beat = NoteEvent.Beat.Quarter;
        stone.renderer = Renderer(go);
        // The text sits on a child object, where Program reads what the stone shows from its
        // TextMeshPro.
        stone.textObj = Child(go, "Text");
        stone.textObj.AddComponent<TextMeshPro>();
        return stone;
    }

    public static T MusicObject<T>(string name, Vector3 position) where T : MusicObject
    {
        GameObject go = Make(name);
        go.transform.position = position;
        go.AddComponent<AudioSource>();
        T musicObject = go.AddComponent<T>();
        musicObject.renderer = Renderer(go);
        return musicObject;
    }

    public static StartSequencePlatform SequencePlatform(Vector3 position, MusicStone[] stones, MusicObject[] musicObjects, NoteEvent.Note[] solution)
    {
        GameObject prompt = Make("StartSequencePrompt");
        // Put marks the prompt as an asset, so it leaves the scene and gets no messages; it is
        // also set as the platform's prefab directly.
        Resources.Put("Prefabs/UI/StartSequencePrompt", prompt);
        GameObject go = Make("StartSequencePlatform");
        go.transform.position = position;
        go.AddComponent<AudioSource>();
        // The platform's line takes the first stone's puzzle ID and stone ID 0; an empty stones
        // array throws here.
        Line(go, stones[0].puzzle_id, 0);
        StartSequencePlatform platform = go.AddComponent<StartSequencePlatform>();
        platform.startSequenceUIPrefab = prompt;
        platform.musicStoneList = stones;
        platform.musicObjectList = musicObjects;
        // An empty array rather than null, so code that walks the segments finds none.
        platform.connectionSegments = new ConnectionSegment[0];
        platform.solution = solution;
        platform.platformID = stones[0].puzzle_id.ToString();
        platform.solvedSound = AudioClip.Create("solved", 1, 1, 44100, false);
        platform.wrongSolution = AudioClip.Create("wrong", 1, 1, 44100, false);
        return platform;
    }

    /// <summary>
    /// Puts the prefabs that FloatingTextController loads into Resources.
    /// </summary>
    public static void Prefabs()
    {
        // This path starts in lowercase; the Resources here match paths ignoring case.
        GameObject floating = Prefab("prefabs/FloatingTextMessage");
        floating.AddComponent<FloatingText>().animator = TextAnimator(floating, "PopUp");

        GameObject message = Prefab("Prefabs/UI/TextMessage");
        message.AddComponent<IntervalTextMessage>().animator = TextAnimator(message, "FloatText");

        GameObject sheet = Prefab("Prefabs/UI/SheetDisplay");
        SheetDisplay sheetDisplay = sheet.AddComponent<SheetDisplay>();
        sheetDisplay.firstNote = SheetNote(sheet, "FirstNote");
        sheetDisplay.secondNote = SheetNote(sheet, "SecondNote");
        sheetDisplay.sheetBars = new[] { Child(sheet, "Bar").AddComponent<Image>() };

        GameObject ring = Prefab("Prefabs/UI/IntervalRingDisplay");
        GraphicInterval interval = ring.AddComponent<GraphicInterval>();
        interval.startPoint = Child(ring, "Start");
        interval.endPoint = Child(ring, "End");
        interval.arrowStick = Child(ring, "Stick");
        interval.arrowStick.AddComponent<Image>();
        interval.arrowHead = Child(ring, "Head");
        interval.arrowHead.AddComponent<Image>();
        interval.minus_direction_arrow = new Sprite();
        // Each position lies 40 units from the origin in the XY plane, 45 degrees clockwise from
        // the last: i = 0 gives (0, 40, 0), i = 2 gives (40, 0, 0), i = 4 gives (0, -40, 0). The
        // array is not allocated here, so GraphicInterval must already hold eight slots.
        for (int i = 0; i < 8; i++)
        {
            interval.interval_position[i] = Child(ring, "Position" + (i + 1));
            interval.interval_position[i].transform.position = Quaternion.Euler(0f, 0f, -45f * i) * new Vector3(0f, 40f, 0f);
        }
    }

    private static GameObject Prefab(string path)
    {
        // The object takes the last path segment as its name, so "Prefabs/UI/SheetDisplay" gives
        // "SheetDisplay"; a path with no slash is used whole, since LastIndexOf returns -1.
        GameObject go = Make(path.Substring(path.LastIndexOf('/') + 1));
        Resources.Put(path, go);
        return go;
    }

    private static Animator TextAnimator(GameObject go, string clipName)
    {
        go.AddComponent<Text>();
        Animator animator = go.AddComponent<Animator>();
        // One clip of one second named after the expected state; the animator here falls back to
        // its first clip, so once updated it reports this clip whatever its state.
        animator.clips = new[] { new AnimationClip { name = clipName, length = 1f } };
        return animator;
    }

    private static GameObject SheetNote(GameObject sheet, string name)
    {
        GameObject note = Child(sheet, name);
        note.AddComponent<RectTransform>();
        note.AddComponent<TextMeshProUGUI>();
        return note;
    }
}
