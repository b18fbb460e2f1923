/*
 * Integration tests drive one game scene end to end. Each test calls Load to wipe PlayerPrefs,
 * seed chosen int keys, build the scene through SceneBuilder and run 30 frames. It then acts only
 * through Engine's frames, clicks, taps, collisions, keys and broadcasts. Results are read from
 * the captured console log, from PlayerPrefs and from objects and canvas texts in the scene. The
 * helpers at the bottom turn a button number into the canvas object "ButtonN", so tests name the
 * UI by index.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each job in JOBS.md, then the rules that the jobs rest on. Each starts a fresh scene from the
/// example's builder, woken through Root, and drives it only by frames, clicks, taps, contacts and keys.
/// </summary>
public sealed class GameTests
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test starts with an empty log.
    /// </summary>
    private readonly StringWriter _log = new StringWriter();
    private Transform _root;

    /// <summary>
    /// The constructor sets a 1080x1920 default; the screen-fit theory changes it before Load so
    /// the new scene sees its own size.
    /// </summary>
    public GameTests()
    {
        Console.SetOut(_log);
        Screen.SetResolution(1080, 1920, true);
    }

    /// <summary>
    /// The log only grows during a test; tests that need only new lines take Log.Length first and
    /// search the Substring after it.
    /// </summary>
    private string Log => _log.ToString();
    private Transform Gm => GameObject.Find("GM").transform;
    /// <summary>
    /// Null when GM has no child named "Stage…", which is how the game-over tests tell that no
    /// stage is loaded.
    /// </summary>
    private Transform Stage => Children(Gm).FirstOrDefault(child => child.name.StartsWith("Stage"));
    /// <summary>
    /// Every GM child with a Bullet component counts, pooled ones included, so a reused bullet
    /// still appears exactly once.
    /// </summary>
    private Transform[] Bullets => Children(Gm).Where(child => null != child.GetComponent<Bullet>()).ToArray();

    // what a bullet or the floor touches of each pot still standing in its group
    private GameObject[] Pots => Children(Stage).Where(group => group.name.StartsWith("Group")).SelectMany(Children).Select(pot => (pot.Find("00") ?? pot).gameObject).ToArray();

    /// <summary>
    /// With no Guide key saved, Continue shows gray, and clicking it leaves the camera at the title
    /// height 26.8 rather than the play height 3.3 seen after NewGame.
    /// </summary>
    [Fact]
    public void StartUpStartsTheSdksAndShowsTheSavedTitle()
    {
        Load(("BestScore", 70), ("SkinType", 2), ("BulletType", 3), ("AudioSwitch", 0));
        Assert.Contains("Umeng start: key YOUR_UMENG_APP_KEY, channel Google Play", Log);
        Assert.Contains(" type ANONYMOUS", Log);
        Assert.Contains("AppsFlyer init: key YOUR_APPSFLYER_DEV_KEY", Log);
        Assert.Contains("Facebook init\nFacebook activate app", Log);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.All(new[] { "GM", "UIManager", "AudioManager" }, name => Assert.NotNull(GameObject.Find(name)));
        Assert.Equal("70", Text("Button1/BestScoreCount"));
        Assert.Equal("BG2", _root.Find("BG").GetComponent<SpriteRenderer>().sprite.name);
        // Of the ten list buttons, only 5 and 10 are white; they follow the saved SkinType 2 and
        // BulletType 3.
        Assert.Equal(new[] { 5, 10 }, new[] { 3, 4, 5, 7, 8, 9, 10, 11, 12, 13 }.Where(i => Color.white.Equals(Image("Button" + i).color)));
        // A white Sound icon means sound off, matching the saved AudioSwitch 0; the sound test
        // sees clear for on.
        Assert.Equal(Color.white, Image("Button2/Sound").color);
        AudioSource title = _root.GetComponent<AudioSource>();
        // The title track still plays at volume 1 with sound off, since muting goes through
        // AudioListener.volume.
        Assert.True(title.isPlaying && 1 == title.volume);
        Assert.Equal(Color.gray, Canvas("Button17/Text").GetComponent<Text>().color);
        Assert.True(Shows(18));
        Click(17, 120);
        Assert.Equal(26.8f, _root.Find("Main Camera").position.y);
    }

    /// <summary>
    /// Each row gives width, height, then the expected field of view, camera Y, title Y and
    /// catapult Y. The 2240 row is the baseline: 60 degrees and catapult at 0. The taller 2340
    /// screen widens the view to 72, while the squarer 1536x2048 screen narrows it to 48.
    /// </summary>
    [Theory]
    [InlineData(1080, 2340, 72, 23.8f, -1009, 2.73f)]
    [InlineData(1536, 2048, 48, 29.3f, -560, 2.94f)]
    [InlineData(1080, 2240, 60, 26.8f, -800, 0)]
    public void ScreenFitSuitsTallShortAnd2240PixelScreens(int width, int height, float fieldOfView, float cameraY, float titleY, float catapultY)
    {
        Screen.SetResolution(width, height, true);
        Load();
        Assert.Equal(fieldOfView, Camera.main.fieldOfView);
        Assert.Equal(cameraY, _root.Find("Main Camera").position.y);
        Assert.Equal(titleY, Canvas("Button0").localPosition.y);
        Assert.Equal(catapultY, _root.Find("Catapult0").localPosition.y);
        // Whatever the fit, a new game still starts with the HUD showing stage 1.
        NewGame();
        Assert.Equal("1", Text("Stage/StageCount"));
    }

    /// <summary>
    /// The first click runs 3 frames and NewGame then clicks Button1 again. The single "event 0"
    /// line shows the second click starts nothing new.
    /// </summary>
    [Fact]
    public void NewGameResetsTheProgressAndStartsStageOne()
    {
        Load(("BulletCount", 7), ("ScoreCount", 90), ("StageCount", 12));
        Click(1, 3);
        NewGame();
        Assert.Equal(new Vector3(1, 1, 1), Canvas("Button1").localScale);
        Assert.Single(Regex.Matches(Log, "Umeng event 0"));
        // The seeded progress 7/90/12 is overwritten with 20 bullets, score 0 and stage 0 saved.
        Assert.Equal(new[] { 20, 0, 0 }, Progress());
        Assert.Contains("Umeng event 0\nUmeng event 1 {bulletType: 5}", Log);
        Assert.Equal(0, _root.GetComponent<AudioSource>().volume);
        Assert.Equal(1280, Canvas("Button1").localPosition.y);
        Assert.Contains("Sound: Main Camera plays Start", Log);
        Assert.Equal(3.3f, _root.Find("Main Camera").position.y);
        // The HUD order is bullets, score, stage, pots: stage 1 opens with 2 pots.
        Assert.Equal(new[] { "20", "0", "1", "2" }, Hud());
        // Button20 is the guide panel, shown here because no Guide key is saved.
        Assert.True(Shows(20));
    }

    /// <summary>
    /// The saved StageCount is the last stage reached, so 7 saved resumes on stage 8, with 5 pots.
    /// </summary>
    [Fact]
    public void ContinueStartsFromTheSavedProgressOnceTheGuideIsDone()
    {
        Load(("Guide", 1), ("BulletCount", 12), ("ScoreCount", 40), ("StageCount", 7));
        Continue();
        Assert.Equal(new[] { "12", "40", "8", "5" }, Hud());
        Assert.Contains("Umeng event 1", Log);
        Assert.False(Shows(20));
    }

    /// <summary>
    /// Before any shot the pots are kinematic; the shot unlocks them. The default bullet type 5
    /// yields "Bullet5(Clone)", and its rotation changes within one frame.
    /// </summary>
    [Fact]
    public void ATapOnThePlayAreaFiresASpinningBullet()
    {
        Load();
        NewGame();
        Rigidbody pot = Pots[0].GetComponent<Rigidbody>();
        Assert.True(pot.isKinematic);
        Engine.Tap(540, 960);
        Assert.Contains("Sound: Player plays Shoot", Log);
        Assert.Equal("19", Text("Bullet/BulletCount"));
        Assert.False(pot.isKinematic);
        Transform bullet = Assert.Single(Bullets);
        Assert.Equal("Bullet5(Clone)", bullet.name);
        Assert.False(bullet.GetComponent<Rigidbody>().isKinematic);
        Quaternion turned = bullet.rotation;
        Engine.Frames(1);
        Assert.NotEqual(turned, bullet.rotation);
    }

    /// <summary>
    /// Hitting a pot freezes the bullet's rotation for the following frames. Touching "Lazer" makes
    /// it kinematic again and parks it at (0, -2, -25) for reuse.
    /// </summary>
    [Fact]
    public void ABulletStopsSpinningOnAPotAndTheLazerReturnsItToThePool()
    {
        Load();
        NewGame();
        Shoot();
        GameObject bullet = Bullets[0].gameObject;
        Engine.Collide(bullet, Pots[0]);
        Assert.Contains("Sound: Ceramics0 plays BulletCeramics", Log);
        Quaternion stopped = bullet.transform.rotation;
        Engine.Frames(5);
        Assert.Equal(stopped, bullet.transform.rotation);
        Engine.Collide(bullet, GameObject.Find("Lazer"));
        Assert.True(bullet.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(new Vector3(0, -2, -25), bullet.transform.position);
    }

    /// <summary>
    /// Saved stage 3 resumes on stage 4. The first pot swaps to its "01" sibling of loose pieces,
    /// while the second fades whole. Near frame 50 all are at about half alpha, and by frame 110
    /// all are gone.
    /// </summary>
    [Fact]
    public void APotOnTheFloorBreaksOrFadesScoresAndCounts()
    {
        Load(("Guide", 1), ("BulletCount", 20), ("StageCount", 3));
        Continue();
        GameObject[] pots = Pots;
        Transform split = pots[0].transform.parent.Find("01");
        Break(pots[0]);
        Break(pots[1]);
        Assert.Contains("Sound: Plastic0 plays PlanePlastic", Log);
        Assert.Contains("Sound: Wood1 plays PlaneWood", Log);
        Assert.Equal("3", Text("Bullet/PotCount"));
        Assert.True(split.gameObject.activeSelf && !pots[0].activeSelf);
        Assert.All(split.GetComponentsInChildren<Rigidbody>(), piece => Assert.False(piece.isKinematic));
        Engine.Frames(50);
        Assert.All(split.GetComponentsInChildren<MeshRenderer>().Append(pots[1].GetComponent<MeshRenderer>()), piece => Assert.InRange(piece.material.color.a, 0.4f, 0.6f));
        // Two floored pots at 10 each give "20".
        Assert.Equal("20", Text("ScoreCount"));
        Engine.Frames(60);
        Assert.False(pots[1].activeSelf || split.gameObject.activeSelf);
    }

    /// <summary>
    /// Extra score on top of 10 per pot: 5 pots give 50 + 100 = 150, 4 give 40 + 50 = 90, and 3
    /// give 30 + 30 = 60. With 2 pots the banner stays at zero scale with empty text.
    /// </summary>
    [Theory]
    [InlineData(5, "Perfect", 150)]
    [InlineData(4, "Excellent", 90)]
    [InlineData(3, "Well Done", 60)]
    [InlineData(2, null, 20)]
    public void ExtraScoreGradesTheShareOfPotsBrokenSinceTheShot(int broken, string grade, int score)
    {
        Load(("Guide", 1), ("BulletCount", 20), ("StageCount", 3));
        Continue();
        Shoot();
        Array.ForEach(Pots.Take(broken).ToArray(), Break);
        Engine.Frames(120);
        Assert.Equal(null != grade, 0 < Canvas("Extra").localScale.x);
        Assert.Equal(grade ?? "", Text("Extra"));
        Assert.Equal(score.ToString(), Text("ScoreCount"));
    }

    /// <summary>
    /// Twenty frames after the last pot the Clear banner shows while the HUD still reads stage 1. A
    /// further 101 frames open stage 2 with 3 pots, and the 20 points are saved as best.
    /// </summary>
    [Fact]
    public void ClearingAStageShowsClearSavesTheBestAndOpensTheNext()
    {
        Load();
        NewGame();
        ClearStage(20);
        Assert.True(0 < Canvas("Clear").localScale.x);
        Assert.Contains("Sound: Clear plays Clear", Log);
        Assert.Equal("1", Text("Stage/StageCount"));
        Engine.Frames(101);
        Assert.Equal("2", Text("Stage/StageCount"));
        Assert.Equal("3", Text("Bullet/PotCount"));
        Assert.Equal(20, PlayerPrefs.GetInt("BestScore"));
    }

    /// <summary>
    /// Group0's x is sampled for 400 frames, and the frame with the largest |x| is taken as the
    /// turning point. At stage 5 the group rests at -4, where it turned; at stage 47 it reaches 7,
    /// then rests at 0. Between +30 and +59 the value is flat, and by +90 it moves again, so the
    /// turn must come before frame 310.
    /// </summary>
    [Theory]
    [InlineData(4, -4, -4)]
    [InlineData(46, 7, 0)]
    public void MovingPotsRunAtTheStagesPaceThenRest(int stage, float reach, float resting)
    {
        Load(("Guide", 1), ("BulletCount", 20), ("StageCount", stage));
        Continue();
        Transform group = Stage.Find("Group0");
        float[] xs = Enumerable.Range(0, 400).Select(_ => { Engine.Frame(); return group.localPosition.x; }).ToArray();
        int far = Array.IndexOf(xs, xs.OrderBy(x => -Math.Abs(x)).First());
        Assert.Equal(reach, xs[far], 1);
        Assert.Equal(resting, xs[far + 30], 1);
        Assert.Equal(xs[far + 30], xs[far + 59]);
        Assert.NotEqual(xs[far + 30], xs[far + 90]);
    }

    /// <summary>
    /// The last bullet is fired with one pot already floored. The stage still stands at 170 frames
    /// and is gone by 190. Game over logs stage index 3, and best becomes 30 + 10 = 40.
    /// </summary>
    [Fact]
    public void TheLastBulletOrGivingUpEndsTheGame()
    {
        Load(("Guide", 1), ("BulletCount", 1), ("ScoreCount", 30), ("StageCount", 2));
        Continue();
        Break(Pots[0]);
        Shoot();
        Engine.Frames(170);
        Assert.NotNull(Stage);
        Engine.Frames(20);
        Assert.Contains("Umeng event 3 {StageIndex: 3}", Log);
        Assert.Null(Stage);
        Assert.Equal(40, PlayerPrefs.GetInt("BestScore"));
        Assert.True(Bullets.Single().GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(700, Canvas("Button15").localPosition.x);
        Assert.True(Shows(0));
        NewGame();
        // Button15 ends a running game the same way, back to the title's Button0.
        Click(15, 0);
        Assert.Null(Stage);
        Assert.True(Shows(0));
    }

    /// <summary>
    /// Button6 raises the skin list (Button3 to y 140), and Button4 picks skin 1. Button4 dresses
    /// sprites, light, reflections and tables, and a second Button6 lowers the list. A new stage's
    /// Cube takes the same table color.
    /// </summary>
    [Fact]
    public void PickingASkinDressesTheSceneAndIsSaved()
    {
        Load();
        Click(6, 10);
        Assert.Equal(140, Canvas("Button3").localPosition.y);
        Click(4, 0);
        Assert.Equal(1, PlayerPrefs.GetInt("SkinType"));
        Assert.Equal(new[] { "BG1", "Plane1", "Weapon0-1", "Weapon2-1" }, new[] { "BG", "PlaneMain", "Catapult0", "Catapult0/Magazine" }.Select(path => _root.Find(path).GetComponent<SpriteRenderer>().sprite.name));
        Assert.Equal(new Color(0.906f, 0.859f, 0.859f), _root.Find("Light0").GetComponent<Light>().color);
        Assert.Equal(new[] { false, true, false }, new[] { 0, 1, 2 }.Select(i => _root.Find("Reflection" + i).gameObject.activeSelf));
        Color table = new Color(0.133f, 0.101f, 0.105f);
        Assert.Equal(table, _root.Find("Table2").GetComponent<MeshRenderer>().material.color);
        Assert.Equal("Material1", _root.Find("Table1").GetComponent<MeshRenderer>().material.name);
        Click(6, 10);
        Assert.Equal(0, Canvas("Button3").localPosition.y);
        NewGame();
        Assert.Equal(table, Stage.Find("Cube").GetComponent<MeshRenderer>().material.color);
    }

    /// <summary>
    /// Button14 opens the bullet list. Two of the three picks only log "Not ready yet", so the
    /// saved type stays 2 and the next shot spawns Bullet2.
    /// </summary>
    [Fact]
    public void PickingABulletTypeIsSavedAndUsedForTheNextShots()
    {
        Load();
        Click(14, 10);
        Click(9, 0);
        Click(13, 0);
        Click(16, 0);
        Assert.Equal(2, PlayerPrefs.GetInt("BulletType"));
        Assert.Equal(2, Regex.Matches(Log, "Warning: Not ready yet").Count);
        NewGame();
        Shoot();
        Assert.Equal("Bullet2(Clone)", Assert.Single(Bullets).name);
    }

    /// <summary>
    /// Button2 toggles sound. While off, a full shot-and-break produces no "Sound:" line after the
    /// taken log length; a second click restores pref, listener volume and icon.
    /// </summary>
    [Fact]
    public void SoundOffIsSavedMutesAllAndPlaysNothing()
    {
        Load();
        Click(2);
        Assert.Equal(0, PlayerPrefs.GetInt("AudioSwitch", 1));
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(Color.white, Image("Button2/Sound").color);
        int heard = Log.Length;
        NewGame();
        Shoot();
        Break(Pots[0]);
        Assert.DoesNotContain("Sound:", Log.Substring(heard));
        Click(2);
        Assert.Equal(1, PlayerPrefs.GetInt("AudioSwitch"));
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal(Color.clear, Image("Button2/Sound").color);
    }

    /// <summary>
    /// Button18 opens panel 19, and Button19 closes it. Dismissing guide 20 in play saves Guide 1,
    /// after which the title hides Button18 and Continue reaches the play camera.
    /// </summary>
    [Fact]
    public void TheGuideShowsUntilDoneThenContinueWorks()
    {
        Load();
        Click(18, 0);
        Assert.True(Shows(19) && !Shows(18));
        Click(19, 0);
        Assert.False(Shows(19));
        NewGame();
        Click(20, 0);
        Assert.Equal(1, PlayerPrefs.GetInt("Guide"));
        Assert.False(Shows(20));
        Click(15, 0);
        Assert.False(Shows(18));
        Continue();
        Assert.Equal(3.3f, _root.Find("Main Camera").position.y);
    }

    /// <summary>
    /// Button0 acts as the background; clicking it drops the open bullet list from y 140 back to 0.
    /// </summary>
    [Fact]
    public void ABackgroundTapClosesAnOpenList()
    {
        Load();
        Click(14, 10);
        Assert.Equal(140, Canvas("Button7").localPosition.y);
        Click(0, 10);
        Assert.Equal(0, Canvas("Button7").localPosition.y);
    }

    /// <summary>
    /// One frame of Escape shows the FPS text. Holding it 120 frames does nothing more, but 121
    /// frames requests quit and wipes the save. BulletType reads back 5 rather than the -1 default,
    /// so the wipe writes it again.
    /// </summary>
    [Fact]
    public void EscapeShowsTheFpsAndHeldLongWipesTheSaveAndQuits()
    {
        Load(("BestScore", 50), ("Guide", 1), ("BulletType", 2));
        Engine.Key(KeyCode.Escape, 1);
        Assert.Equal(Color.white, Canvas("FPSCount").GetComponent<Text>().color);
        Assert.False(Engine.QuitRequested);
        Engine.Key(KeyCode.Escape, 120);
        Assert.False(Engine.QuitRequested);
        Engine.Key(KeyCode.Escape, 121);
        Assert.True(Engine.QuitRequested);
        Assert.Equal(new[] { 0, 0, 5 }, new[] { "BestScore", "Guide", "BulletType" }.Select(key => PlayerPrefs.GetInt(key, -1)));
    }

    /// <summary>
    /// The three Unity lifecycle messages each produce their report line, in order.
    /// </summary>
    [Fact]
    public void PauseResumeAndQuitAreReported()
    {
        Load();
        Engine.Broadcast("OnApplicationPause", true);
        Engine.Broadcast("OnApplicationPause", false);
        Engine.Broadcast("OnApplicationQuit");
        Assert.Contains("Umeng pause\nUmeng resume\nUmeng kill process", Log);
    }

    /// <summary>
    /// Clearing stage 5 adds 8 bullets (20 to 28) and saves 28/20/5. After stages 6 to 10, stage 10
    /// adds 10 (28 to 38), two more than stage 5 gave.
    /// </summary>
    [Fact]
    public void EveryFifthStageBringsTwoMoreBonusBulletsAndASave()
    {
        Load(("Guide", 1), ("BulletCount", 20), ("StageCount", 4));
        Continue();
        ClearStage(121);
        Assert.Equal(new[] { 28, 20, 5 }, Progress());
        Engine.Frames(45);
        Assert.Equal("28", Text("Bullet/BulletCount"));
        for (int stage = 6; stage <= 10; stage++)
        {
            ClearStage(121);
        }
        Assert.Equal(new[] { 38, 190, 10 }, Progress());
    }

    /// <summary>
    /// The only bullet is fired, leaving 0. Clearing stage 5 still brings the count to 8 and moves
    /// to stage 6, and no "event 3" game over appears.
    /// </summary>
    [Fact]
    public void AClearThatBringsBonusBulletsCancelsTheGameOver()
    {
        Load(("Guide", 1), ("BulletCount", 1), ("StageCount", 4));
        Continue();
        Shoot();
        ClearStage(240);
        Assert.Equal(new[] { "8", "6" }, new[] { "Bullet/BulletCount", "Stage/StageCount" }.Select(Text));
        Assert.DoesNotContain("Umeng event 3", Log);
    }

    /// <summary>
    /// Pots stay loose 293 frames after the tap and are locked again by 313.
    /// </summary>
    [Fact]
    public void PotsLockAgain300FramesAfterTheLastShot()
    {
        Load();
        NewGame();
        Rigidbody pot = Pots[0].GetComponent<Rigidbody>();
        Shoot();
        Engine.Frames(290);
        Assert.False(pot.isKinematic);
        Engine.Frames(20);
        Assert.True(pot.isKinematic);
    }

    /// <summary>
    /// After the Lazer returns the bullet, the next shot reuses that same Transform and makes it
    /// dynamic again.
    /// </summary>
    [Fact]
    public void ASpentBulletIsReusedFromThePool()
    {
        Load();
        NewGame();
        Shoot();
        Transform bullet = Bullets[0];
        Engine.Collide(bullet.gameObject, GameObject.Find("Lazer"));
        Shoot();
        Assert.Same(bullet, Assert.Single(Bullets));
        Assert.False(bullet.GetComponent<Rigidbody>().isKinematic);
    }

    /// <summary>
    /// One bullet is collided with every pot, yet only two sound lines follow.
    /// </summary>
    [Fact]
    public void ABulletSoundsOnAtMostTwoPots()
    {
        Load(("Guide", 1), ("BulletCount", 20), ("StageCount", 3));
        Continue();
        Shoot();
        int heard = Log.Length;
        Array.ForEach(Pots, pot => Engine.Collide(Bullets[0].gameObject, pot));
        Assert.Equal(2, Regex.Matches(Log.Substring(heard), "Sound: ").Count);
    }

    /// <summary>
    /// With 0 bullets a tap fires nothing. Taps at y 300 and 1900 fall outside the play area. The
    /// tap at 1500 fires, and the immediate tap at 960 is refused while reloading.
    /// </summary>
    [Fact]
    public void NoShotWithoutBulletsWhileReloadingOrOnAMiss()
    {
        Load(("Guide", 1), ("BulletCount", 0), ("StageCount", 0));
        Continue();
        Engine.Tap(540, 960);
        Assert.Empty(Bullets);
        Click(15, 0);
        NewGame();
        Engine.Tap(540, 300);
        Engine.Tap(540, 1900);
        Assert.Equal("20", Text("Bullet/BulletCount"));
        Engine.Tap(540, 1500);
        Assert.Equal("19", Text("Bullet/BulletCount"));
        Engine.Tap(540, 960);
        Assert.Equal("19", Text("Bullet/BulletCount"));
    }

    /// <summary>
    /// Saved stage 49 resumes on stage 50. Clearing it resets progress to 20/0/0, saves best 500 +
    /// 30, removes the stage and returns to the title.
    /// </summary>
    [Fact]
    public void ClearingTheLastStageResetsTheSaveAndEndsTheGame()
    {
        Load(("Guide", 1), ("BulletCount", 9), ("ScoreCount", 500), ("StageCount", 49));
        Continue();
        ClearStage(121);
        Assert.Equal(new[] { 20, 0, 0 }, Progress());
        Assert.Equal(530, PlayerPrefs.GetInt("BestScore"));
        Assert.Null(Stage);
        Assert.True(Shows(0));
    }

    /// <summary>
    /// DeleteAll runs first, so only the listed keys exist. Thirty frames then let the new scene
    /// wake and settle before the test acts.
    /// </summary>
    private void Load(params (string Key, int Value)[] prefs)
    {
        PlayerPrefs.DeleteAll();
        Array.ForEach(prefs, pref => PlayerPrefs.SetInt(pref.Key, pref.Value));
        _root = SceneBuilder.Load().transform;
        Engine.Frames(30);
    }

    /// <summary>
    /// Ten frames by default give a button's animation time to finish.
    /// </summary>
    private void Click(int button, int frames = 10)
    {
        Engine.Click(Canvas("Button" + button).gameObject);
        Engine.Frames(frames);
    }

    /// <summary>
    /// 110 frames cover the move from title to play; tests read the HUD straight after.
    /// </summary>
    private void NewGame() => Click(1, 110);
    private void Continue() => Click(17, 110);

    /// <summary>
    /// A centre tap plus 3 frames leaves the bullet spawned and moving.
    /// </summary>
    private void Shoot()
    {
        Engine.Tap(540, 960);
        Engine.Frames(3);
    }

    /// <summary>
    /// Touching "Floor" is what counts a pot as broken, scored and faded.
    /// </summary>
    private void Break(GameObject pot) => Engine.Collide(pot, GameObject.Find("Floor"));

    /// <summary>
    /// Floors every pot still standing, then waits the given frames; 121 covers the clear and the
    /// opening of the next stage.
    /// </summary>
    private void ClearStage(int frames)
    {
        Array.ForEach(Pots, Break);
        Engine.Frames(frames);
    }

    private Transform Canvas(string path) => _root.Find("Canvas/" + path);
    private string Text(string path) => Canvas(path).GetComponent<Text>().text;
    private Image Image(string path) => Canvas(path).GetComponent<Image>();
    /// <summary>
    /// Reads activeSelf, so a button counts as shown even if a parent is hidden.
    /// </summary>
    private bool Shows(int button) => Canvas("Button" + button).gameObject.activeSelf;
    private string[] Hud() => new[] { "Bullet/BulletCount", "ScoreCount", "Stage/StageCount", "Bullet/PotCount" }.Select(Text).ToArray();
    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so an unsaved progress reads as zeros.
    /// </summary>
    private int[] Progress() => new[] { "BulletCount", "ScoreCount", "StageCount" }.Select(key => PlayerPrefs.GetInt(key)).ToArray();
    private static Transform[] Children(Transform transform) => Enumerable.Range(0, transform.childCount).Select(transform.GetChild).ToArray();
}
