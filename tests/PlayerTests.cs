/*
 * Checks the character side of play: stick movement and the flute animation flag on the player and
 * its follower, the player sprite swap, the following camera with its fixed spots and sequences,
 * and the camera switcher. Each test builds the objects it needs, advances a frame so they start,
 * and then drives them with input axes, note events or trigger messages.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : World
{
    [Fact]
    public void AxesWalkTheCharacterTurnedWithGravityAndNotesSetPlayFlute()
    {
        PlayerController player = Level.Player();
        GameObject go = Make("Bralania");
        go.AddComponent<CharacterController>();
        BralaniaController bralania = go.AddComponent<BralaniaController>();
        bralania.characterAnimator = go.AddComponent<Animator>();
        Frames(1);

        Input.SetAxis("Horizontal", 1f);
        Frames(1);
        // One step of speed x 0.02 s, turned -45 degrees; gravity pulls in every frame.
        Vector3 position = player.transform.position;
        // Speed times 0.02 s gives a step of 0.1. Turning (0.1, 0, 0) by -45 degrees about y
        // splits it into 0.1 / √2 ≈ 0.0707 on both x and z.
        Assert.Equal(0.0707f, position.x, 3);
        Assert.Equal(0.0707f, position.z, 3);
        Assert.Equal(-0.8f, position.y, 3);
        // The animator receives the raw axes, 1 on X and 0 on Y.
        Assert.Equal(1f, player.characterAnimator.GetFloat("Velocity_X"));
        Assert.Equal(0f, player.characterAnimator.GetFloat("Velocity_Y"));
        // The follower moves a smaller step, 0.0283 on x, and turns to face 45 degrees.
        Assert.Equal(0.0283f, bralania.transform.position.x, 3);
        Assert.Equal(45f, bralania.transform.rotation.eulerAngles.y, 3);

        // A note sets PlayFlute on both characters, and both flags clear again within 1.02 s.
        Events.TriggerNoteEvent(NoteEvent.Note.C);
        Assert.True(player.characterAnimator.GetBool("PlayFlute") && bralania.characterAnimator.GetBool("PlayFlute"));
        Run(1.02f);
        Assert.False(player.characterAnimator.GetBool("PlayFlute") || bralania.characterAnimator.GetBool("PlayFlute"));

        Object.Destroy(go);
        Frames(1);
        Events.TriggerNoteEvent(NoteEvent.Note.D);
        Assert.False(bralania.characterAnimator.GetBool("PlayFlute"));
    }

    [Fact]
    public void EachNoteShowsThePlayingSpriteFor07Seconds()
    {
        PlayerDisplay display = Make<PlayerDisplay>();
        display.character = Make<SpriteRenderer>();
        display.standing = new Sprite();
        display.playing = new Sprite();
        Frames(1);
        Events.TriggerNoteEvent(NoteEvent.Note.D);
        Assert.Same(display.playing, display.character.sprite);
        // The playing sprite stays through 0.68 s and gives way to standing by 0.72 s, so the hold
        // is about 0.7 s.
        Run(0.68f);
        Assert.Same(display.playing, display.character.sprite);
        Run(0.04f);
        Assert.Same(display.standing, display.character.sprite);
    }

    [Fact]
    public void CameraFollowsAtItsOffsetHoldsAtSpotsAndReturns()
    {
        Transform player = Make("Player").transform;
        Camera camera = Level.MainCamera(player);
        PlayerCamera playerCamera = camera.GetComponent<PlayerCamera>();
        FixedCameraSpot spot = Make<FixedCameraSpot>("Spot");
        spot.cameraPosition = Make("SpotPosition").transform;
        spot.cameraPosition.position = new Vector3(20f, 0f, 0f);
        CameraSequencePosition sequencePosition = Make<CameraSequencePosition>("SequencePosition");
        sequencePosition.transform.position = new Vector3(0f, 0f, 20f);
        Frames(1);

        player.position = new Vector3(2f, 0f, 0f);
        Input.SetAxis("Vertical Right", 1f);
        Run(2f);
        // The fixed positions below show that the camera's offset from its target is (-8, 10, -8).
        // Holding Vertical Right for 2 s raises it by one, to y 11, with the player at x 2.
        AssertNear(new Vector3(-6f, 11f, -8f), camera.transform.position, 0.01f);
        Input.SetAxis("Vertical Right", 0f);

        // Entering the spot moves the camera to the spot position (20, 0, 0) plus the same offset,
        // and leaving brings it back to the player.
        Send(spot);
        Run(6f);
        AssertNear(new Vector3(12f, 10f, -8f), camera.transform.position, 0.1f);
        Send(spot, "OnTriggerExit");
        Run(2f);
        AssertNear(new Vector3(-6f, 10f, -8f), camera.transform.position, 0.01f);

        // A sequence position is held the same way, at (0, 0, 20) plus the offset. After
        // EndSequenceMode the fixedCamera flag stays set until a point between 1.48 and 1.52 s.
        sequencePosition.TriggerCameraSequencePosition();
        Run(6f);
        AssertNear(new Vector3(-8f, 10f, 12f), camera.transform.position, 0.1f);
        playerCamera.EndSequenceMode();
        Run(1.48f);
        Assert.True(Field<bool>(playerCamera, "fixedCamera"));
        Run(0.04f);
        Assert.False(Field<bool>(playerCamera, "fixedCamera"));
    }

    [Fact]
    public void CameraChangerSwitchesToItsCamera()
    {
        Camera first = Make<Camera>("First", "MainCamera");
        Camera second = Make<Camera>("Second", "MainCamera");
        second.gameObject.SetActive(false);
        CameraChanger changer = Make<CameraChanger>();
        changer.camera = second;
        Frames(1);
        Send(changer);
        Assert.True(second.gameObject.activeSelf);
        Assert.False(first.gameObject.activeSelf);
        Assert.Same(second, Camera.main);

        CameraChanger back = Make<CameraChanger>();
        back.camera = first;
        for (int i = 0; i < 2; i++)
        {
            // The second time its camera is already on, which changes nothing.
            Send(back);
            Assert.True(first.gameObject.activeSelf);
            Assert.False(second.gameObject.activeSelf);
        }
    }

    private static void AssertNear(Vector3 expected, Vector3 actual, float tolerance)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, was {actual}");
    }
}
