/*
 * Tests the menu, intro, dialogue and level scripts by building each scene from plain objects,
 * driving frames, time and buttons, and then checking the active scene name, the selected UI
 * object, and whether music, panels and objects are still alive. Loading a scene destroys every
 * object that DontDestroyOnLoad did not keep. That is why a test rebuilds its scene after each
 * load and checks that a destroyed object compares equal to null. The scene name stays empty until
 * the first load, so an empty name shows that no load has happened yet.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : World
{
    /// <summary>
    /// Named so that tests can find the music object again by name.
    /// </summary>
    private static AudioSource MenuMusic()
    {
        AudioSource music = Make<AudioSource>("MainMenuMusic");
        music.Play();
        return music;
    }

    private static string Scene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    /// <summary>
    /// Rebuilt after each load, because the load destroys the previous menu objects.
    /// </summary>
    private static MainMenu MainMenuScene()
    {
        Level.Canvas();
        MenuMusic().gameObject.AddComponent<MainMenuMusic>();
        MainMenu menu = Make<MainMenu>("MainMenu");
        menu.startButton = Make<Button>("Start");
        return menu;
    }

    /// <summary>
    /// The object's name picks the target: "Level3" loads "Blocking_Level3", and "Back" loads
    /// "MainMenu".
    /// </summary>
    private static LevelSelect LevelSelectScene(string objectName)
    {
        Level.Canvas();
        LevelSelect select = Make<LevelSelect>(objectName);
        select.returnToMainMenuButton = Make<Button>("Return");
        return select;
    }

    [Fact]
    public void MainMenuStartsAGameWhileItsMusicFadesAndSelectsStart()
    {
        MainMenu menu = MainMenuScene();
        AudioSource music = GameObject.Find("MainMenuMusic").GetComponent<AudioSource>();
        Frames(1);
        Assert.Equal(menu.startButton.gameObject, EventSystem.current.currentSelectedGameObject);

        // To the level select and back: the music kept from the first visit stays the only one.
        menu.LoadLevelSelect();
        Assert.Equal("LevelSelect", Scene);
        LevelSelectScene("Back").SelectLevel();
        menu = MainMenuScene();
        Frames(1);
        // The music object built with the second menu is gone, and the one kept from the first
        // visit remains.
        Assert.Same(music.gameObject, Object.FindObjectsOfType<MainMenuMusic>().Single().gameObject);
        menu.LoadLevelSelect();
        LevelSelectScene("Level2").SelectLevel();
        // Picking a level fades the music for about a second before loading, and the music does
        // not survive into the level.
        Run(1.1f);
        Assert.Equal("Blocking_Level2", Scene);
        Assert.Empty(Object.FindObjectsOfType<MainMenuMusic>());

        menu = MainMenuScene();
        music = GameObject.Find("MainMenuMusic").GetComponent<AudioSource>();
        menu.StartNewGame();
        Run(0.5f);
        Assert.Equal("Blocking_Level0", Scene);
        // The menu is destroyed by the load, but the music outlives it and is still fading; about
        // 0.5 s later it is destroyed too.
        Assert.True(menu == null);
        Assert.True(music != null && music.isPlaying && music.volume < 1f);
        Run(0.6f);
        Assert.True(music == null);
        // The C# reference is still callable after the object is destroyed, and quitting only sets
        // Application.quit.
        menu.Quit();
        Assert.True(Application.quit);
    }

    [Theory]
    [InlineData("Level3", "Blocking_Level3")]
    [InlineData("Back", "MainMenu")]
    public void LevelSelectLoadsTheLevelNamedByItsObjectAfterTheFade(string objectName, string scene)
    {
        AudioSource music = MenuMusic();
        LevelSelect select = LevelSelectScene(objectName);
        Frames(1);
        Assert.Equal(select.returnToMainMenuButton.gameObject, EventSystem.current.currentSelectedGameObject);

        select.SelectLevel();
        if (objectName == "Level3")
        {
            Run(0.9f);
            // At 0.9 s the load has not happened yet and the volume is almost gone; by 1.1 s the
            // music is destroyed and the level is loaded.
            Assert.Equal("", Scene);
            Assert.True(music.volume < 0.2f);
            Run(0.2f);
            Assert.True(music == null);
        }
        // "Back" skips that branch because it loads the main menu at once, with no fade.
        Assert.Equal(scene, Scene);
    }

    [Fact]
    public void BackToMainMenuPanelShowsOnCancelAndLeavesOnSubmit()
    {
        BackToMainMenuPanel back = Make<BackToMainMenuPanel>();
        back.Panel = Make("Panel");
        back.Panel.SetActive(false);
        // Submit while the panel is hidden does nothing; Cancel toggles the panel, and Submit only
        // leaves while the panel is shown.
        PressButton("Submit");
        Assert.Equal("", Scene);
        PressButton("Cancel");
        Assert.True(back.Panel.activeSelf);
        PressButton("Cancel");
        Assert.False(back.Panel.activeSelf);
        PressButton("Cancel");
        PressButton("Submit");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void IntroTypesEachLineThenAppendsAndClearsAndFadesAway()
    {
        GameObject go = Make("Intro");
        AudioSource typing = go.AddComponent<AudioSource>();
        Animator animator = go.AddComponent<Animator>();
        IntroScreen intro = go.AddComponent<IntroScreen>();
        TextMeshProUGUI text = intro.dialogueText = Make<TextMeshProUGUI>();
        // Two pairs of lines: "Hello" and "World" share one page, and "Again" starts a new one.
        intro.introTextAsset = new TextAsset("{\"textPairs\":[{\"dialogues\":[\"Hello\",\"World\"]},{\"dialogues\":[\"Again\"]}]}");
        intro.introMusic = Make<AudioSource>("music");
        Frames(5);
        // Five frames in, only part of the first line is typed, and the music has begun fading in
        // from near zero.
        Assert.Equal("He", text.text);
        Assert.True(typing.isPlaying);
        Assert.True(intro.introMusic.isPlaying && intro.introMusic.volume > 0f && intro.introMusic.volume < 0.1f);

        // Submit during typing completes the line; the next Submit types the following line onto
        // the same page, after a newline.
        PressButton("Submit");
        Assert.Equal("Hello", text.text);
        PressButton("Submit");
        PressButton("Submit");
        Assert.Equal("Hello\nWorld", text.text);
        PressButton("Submit");
        // The arguments are reversed, so this asserts that the text so far is a prefix of "Again":
        // the page was cleared and typing restarted.
        Assert.StartsWith(text.text, "Again");
        Assert.DoesNotContain("Hello", text.text);
        // One Submit completes the last line and the next one ends the intro with a fade; the
        // object is destroyed about 3 s later.
        PressButton("Submit");
        PressButton("Submit");
        Assert.Contains("FadeOut", animator.triggers);
        Run(2.9f);
        Assert.True(go != null);
        Run(0.2f);
        Assert.True(go == null);
    }

    [Fact]
    public void DataManagerShowsTheIntroOutlivesLoadsAndAllowsNoSecond()
    {
        GameObject intro = Make("Intro");
        intro.SetActive(false);
        GameObject first = Make("DataManager", "DataManager");
        first.AddComponent<DataManager>().introScreen = intro;
        Frames(1);
        Assert.True(intro.activeSelf);

        // The first manager is kept across the load, and a second one made afterwards destroys
        // itself.
        SceneManager.LoadScene("Blocking_Level1");
        GameObject second = Make("DataManager", "DataManager");
        second.AddComponent<DataManager>();
        Frames(1);
        Assert.True(first != null);
        Assert.True(second == null);
    }

    [Fact]
    public void CollectablesAreCountedAndTheLevelEndLoadsTheNextOnSubmit()
    {
        GameObject canvas = Make("FadingScreen", "CollectableManager");
        Animator animator = canvas.AddComponent<Animator>();
        FadingScreen fading = canvas.AddComponent<FadingScreen>();
        fading.transitionButton = Make("Next");
        fading.numberOfCollectablesText = Make<TextMeshProUGUI>();
        GameObject item = Make("Item");
        AudioSource sound = item.AddComponent<AudioSource>();
        PickUpItem pickUp = item.AddComponent<PickUpItem>();
        pickUp.meshRenderer = Level.Child(item, "Mesh").AddComponent<MeshRenderer>();
        LevelChanger changer = Make<LevelChanger>("End");
        changer.nextLevelName = "Blocking_Level2";
        changer.fadingScreen = fading;
        Frames(1);
        // The button for the next level stays hidden until the level end is reached.
        Assert.False(fading.transitionButton.activeSelf);

        Send(pickUp);
        Frames(1);
        // A second pickup right after the first one must not count again; the item hides its mesh
        // and plays its sound, and it is destroyed after 3 s.
        Send(pickUp);
        Assert.True(pickUp.meshRenderer == null && sound.isPlaying && item != null);
        Run(3f);
        Assert.True(item == null);

        Send(changer);
        Frames(1);
        Assert.Contains("FadeOut", animator.triggers);
        Assert.True(fading.transitionButton.activeSelf);
        // The count shown is 1, and the scene does not change until Submit is pressed.
        Assert.Equal("1", fading.numberOfCollectablesText.text);
        Assert.Equal("", SceneManager.GetActiveScene().name);
        PressButton("Submit");
        Assert.Equal("Blocking_Level2", Scene);
    }

    [Fact]
    public void DialogueShowsEachSpeakerTypedAndResumesTheTimeline()
    {
        GameObject panelObject = Make("DialoguePanel", "DialoguePanel");
        Image image = panelObject.AddComponent<Image>();
        AudioSource voice = panelObject.AddComponent<AudioSource>();
        DialogPanel panel = panelObject.AddComponent<DialogPanel>();
        panel.dialogueText = Make<TextMeshProUGUI>();
        panel.characterName = Make<TextMeshProUGUI>();
        panel.texts = Make("Texts");
        PlayableDirector director = panel.directorComponent = Make<PlayableDirector>();
        panel.bralaniaSFX = new AudioClip();
        panel.otherSFX = new AudioClip();
        panel.bralaniaTextColor = Color.blue;
        panel.otherTextColor = Color.white;
        DialogueTrigger trigger = Make<DialogueTrigger>();
        trigger.dialogueSequenz = new TextAsset("{\"dialogues\":[{\"characterName\":\"Bralania\",\"text\":\"Hello\"},{\"characterName\":\"Lumbo\",\"text\":\"Hi\"}]}");
        director.Play();
        Frames(1);
        Assert.False(image.enabled);
        // Submit with no dialogue started does nothing, and throws nothing.
        var errors = new System.IO.StringWriter();
        System.IO.TextWriter stderr = System.Console.Error;
        System.Console.SetError(errors);
        PressButton("Submit");
        System.Console.SetError(stderr);
        Assert.Equal("", errors.ToString());

        Send(trigger);
        // The trigger pauses the timeline and shows the first speaker, with the name colour and
        // voice chosen by the character name.
        Frames(4);
        Assert.Equal(PlayState.Paused, director.state);
        Assert.True(image.enabled && panel.texts.activeSelf && voice.isPlaying);
        Assert.Equal("Bralania", panel.characterName.text);
        Assert.Equal(Color.blue, panel.characterName.color);
        Assert.Same(panel.bralaniaSFX, voice.clip);
        Assert.Equal("He", panel.dialogueText.text);

        PressButton("Submit");
        Assert.Equal("Hello", panel.dialogueText.text);
        // Switching to another speaker also changes the text colour and the voice clip.
        PressButton("Submit");
        Assert.Equal("Lumbo", panel.characterName.text);
        Assert.Equal(Color.white, panel.dialogueText.color);
        Assert.Same(panel.otherSFX, voice.clip);
        // Completing the last line and pressing Submit again hides the panel and resumes the
        // timeline.
        PressButton("Submit");
        PressButton("Submit");
        Assert.False(image.enabled || panel.texts.activeSelf);
        Assert.Equal(PlayState.Playing, director.state);
    }

    [Fact]
    public void SequenceTriggerPlaysItsTimelineOnceAndLumboStepsThroughItsIdles()
    {
        SequenceTrigger trigger = Make<SequenceTrigger>();
        trigger.director = Make<PlayableDirector>();
        trigger.timeline = new PlayableAsset();
        Lumbo lumbo = Make<Lumbo>("Lumbo");
        lumbo.raconAnimator = Make<Animator>();
        lumbo.idleStateNames = new[] { "Idle1", "Idle2" };
        Frames(1);
        Assert.Equal("Idle1", lumbo.raconAnimator.state);

        Send(trigger);
        Frames(1);
        Assert.Same(trigger.timeline, trigger.director.playableAsset);
        Assert.Equal(PlayState.Playing, trigger.director.state);
        // The trigger plays its timeline and destroys itself, so it can fire only once.
        Assert.True(trigger == null);

        lumbo.OnNewIdleStateSignal();
        Assert.Equal("Idle2", lumbo.raconAnimator.state);
        // The idle states do not wrap: after the last one, further signals leave it in place.
        lumbo.OnNewIdleStateSignal();
        Assert.Equal("Idle2", lumbo.raconAnimator.state);
    }

    [Fact]
    public void ControllerPanelTogglesAndPlaysUnlockAnimationsInTurn()
    {
        ControllerPanelUI ui = Make<ControllerPanelUI>();
        ui.controllerPanel = Make("Panel");
        Animator animator = ui.controllerPanel.AddComponent<Animator>();
        ui.controllerPanel.SetActive(false);
        ui.unlockAnimationNames = new[] { "UnlockC", "UnlockD" };
        // The same button shows the panel and hides it again.
        PressButton("showControllerMenu");
        Assert.True(ui.controllerPanel.activeSelf);
        PressButton("showControllerMenu");
        Assert.False(ui.controllerPanel.activeSelf);

        // Each unlock plays the next name in the list.
        ui.UnlockNote();
        Assert.Equal("UnlockC", animator.state);
        ui.UnlockNote();
        Assert.Equal("UnlockD", animator.state);
    }

    [Fact]
    public void HoldingSubmitHidesTheObject()
    {
        DestroyWithX hider = Make<DestroyWithX>();
        hider.openAndCloseObject = Make("Hint");
        Frames(2);
        Assert.True(hider.openAndCloseObject.activeSelf);
        // Holding the button, not a single press, hides the object within one frame.
        Input.SetButton("Submit", true);
        Frames(1);
        Assert.False(hider.openAndCloseObject.activeSelf);
    }
}
