/*
 * These xUnit tests drive a Scene through text commands such as "start", "wait 2", "drag", "tap"
 * and "confirm", then check the cube, projectiles, diamonds, pages, sounds, ads, shop and saved
 * PlayerPrefs. Each test gets a fresh Scene from the constructor, and several tests build another
 * after seeding PlayerPrefs, to test what is restored at launch. Helper properties read live state
 * out of the scene hierarchy. Play and Touch place an object at a chosen face of the cube to force
 * a match or a mismatch. Capture redirects Console output so tests can count ad and store
 * messages.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Replaced in tests that seed PlayerPrefs and then need a launch that reads them.
    /// </summary>
    private Scene scene;

    /// <summary>
    /// xUnit builds a new instance for every test, so every test starts with PlayerPrefs.Load(null)
    /// and its own Scene.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.Load(null);
        scene = new Scene();
    }

    private Transform Cube => scene.player.transform;
    private Projectile[] Flying => scene.projectiles.GetComponentsInChildren<Projectile>();
    private Diamonds[] Diamonds => scene.diamonds.GetComponentsInChildren<Diamonds>();
    /// <summary>
    /// Returns the first face collider whose tag is the colour name, such as "Red".
    /// </summary>
    private ColliderName Face(string colour) => Cube.GetComponentsInChildren<ColliderName>().First(f => f.tag == colour);
    /// <summary>
    /// The first Text on the game-over page holds the best-score line, for example "BEST: 1".
    /// </summary>
    private string Best => scene.game.gameOverPage.GetComponentsInChildren<Text>()[0].text;

    // Starts a round from the start page once the cube has settled, waits for a projectile and sends it at the
    // face of its own colour (match) or of another, then waits until it has arrived.
    private void Play(bool match)
    {
        if (scene.game.startPage.activeSelf)
        {
            scene.Run("wait 3");
            scene.Run("start");
        }
        // Polls in 0.1-second steps for at most 30 steps, which is three seconds of game time,
        // until a projectile exists.
        for (int i = 0; i < 30 && Flying.Length == 0; i++) scene.Run("wait 0.1");
        var projectile = Flying[0];
        var colour = projectile.GetComponent<Renderer>().sharedMaterial.name;
        // Unity names a material copy "<name> (Instance)", so the tag plus that suffix is compared
        // with the projectile's material name. The comparison is then equated with match, so match
        // true picks the same-colour face and false picks the first face of another colour.
        var face = Cube.GetComponentsInChildren<ColliderName>().First(f => (f.tag + " (Instance)" == colour) == match);
        // Moves the projectile out along the centre-to-face direction, six times the face's
        // offset, so that its flight toward the cube ends on that face.
        projectile.transform.position = Cube.position + (face.transform.position - Cube.position) * 6;
        scene.Run("wait 2");
    }

    // Something of a plain material touches the given face alone.
    private void Touch(string material, ColliderName face)
    {
        var thing = new GameObject("Thing");
        thing.AddComponent<Collider>();
        thing.AddComponent<Renderer>().sharedMaterial = new Material(material);
        // At 2.2 times the face offset the object is just outside that face and touches no other.
        thing.transform.position = Cube.position + (face.transform.position - Cube.position) * 2.2f;
        scene.Run("wait 0.1");
    }

    private static StringWriter Capture()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        return output;
    }

    /// <summary>
    /// Splitting on the message yields one more piece than there are occurrences, so subtracting
    /// one gives the count.
    /// </summary>
    private static int Interstitials(StringWriter output) => output.ToString().Split("Interstitial ad shown").Length - 1;

    [Fact]
    public void LaunchShowsTheStartPageAndTheSpinningCubeEasesFromItsSpawnToItsStart()
    {
        Assert.True(scene.game.startPage.activeSelf);
        Assert.True(Cube.position.y < -6.5f);
        var turn = Cube.eulerAngles.y;
        scene.Run("wait 3");
        // A 300-degree turn over three seconds means the cube spins at 100 degrees per second. The
        // check uses one decimal place.
        Assert.Equal(turn + 300, Cube.eulerAngles.y, 1);
        Assert.True((Cube.position - new Vector3(0, 0, -3.5f)).magnitude < 0.01f);
    }

    [Fact]
    public void LaunchRestoresTheSavedMuteDiamondsAndBoughtItems()
    {
        PlayerPrefs.SetFloat("Diamonds", 60);
        // Launching after seeding 60 diamonds and then buying item 1 leaves 10, so item 1 costs
        // 50.
        scene = new Scene();
        scene.Run("mute");
        scene.Run("buy 1");
        scene = new Scene();
        Assert.True(scene.game.muteLine.activeSelf);
        Assert.Equal(0, scene.game.gameMusic.volume);
        Assert.Equal("10", scene.shop.diamondText.text);
        // In these assertions an IsBought of 0 marks the item as bought.
        Assert.Equal(0, scene.items[0].IsBought);
        Assert.False(scene.items[0].priceText.activeSelf);
    }

    [Fact]
    public void StartHidesTheStartPageAndHelpShowsTheScoreAndStartsTheProjectiles()
    {
        scene.Run("help");
        scene.Run("start");
        Assert.False(scene.game.startPage.activeSelf);
        Assert.False(scene.game.help.activeSelf);
        Assert.True(scene.game.scoreTextObject.activeSelf);
        scene.Run("wait 1.1");
        Assert.Single(Flying);
    }

    [Fact]
    public void ADragTurnsTheCubeOnlyInARoundAtTheSpeedOfTheScreensAspect()
    {
        var before = Cube.rotation;
        scene.Run("drag 100 0");
        // Before start, a drag must not turn the cube. The 0.05 tolerance only allows for the idle
        // spin during one step.
        Assert.True((before * Vector3.right - Cube.rotation * Vector3.right).magnitude < 0.05f);
        scene.Run("start");
        before = Cube.rotation;
        scene.Run("drag 100 0");
        // A 100-pixel drag gives 100 * 35 * Deg2Rad, about 61.1, used as degrees about world up,
        // negative for a rightward drag.
        var expected = Quaternion.AngleAxis(-100 * 35 * Mathf.Deg2Rad, Vector3.up) * before;
        Assert.True((expected * Vector3.right - Cube.rotation * Vector3.right).magnitude < 0.001f);
    }

    [Fact]
    public void ProjectilesComeFromTheSidesInAFacesColourTowardsTheCube()
    {
        scene.Run("start");
        scene.Run("wait 1.1");
        var projectile = Assert.Single(Flying);
        Assert.Contains(projectile.GetComponent<Renderer>().sharedMaterial.name, Scene.Colours.Select(c => c + " (Instance)"));
        var from = projectile.transform.position;
        // A spawn more than 3.8 units from the cube's rest point at (0, 0, -3.5) puts it out at
        // the sides.
        Assert.True((from - new Vector3(0, 0, -3.5f)).magnitude > 3.8f);
        scene.Run("wait 1");
        // At score 0 a projectile covers 1.5 units in one second.
        Assert.Equal(1.5f, (from - projectile.transform.position).magnitude, 3);
    }

    [Theory]
    [InlineData(24, 1.5f)]
    [InlineData(25, 1.65f)]
    [InlineData(50, 1.85f)]
    [InlineData(75, 2f)]
    [InlineData(100, 2.2f)]
    public void AProjectileTakesTheSpeedOfTheScoreWhenItIsEnabled(int score, float speed)
    {
        scene.Run("start");
        // The score is set before the wait, so the projectile enabled during that wait reads it.
        // The data shows the speed rising in steps at 25, 50, 75 and 100.
        scene.game.score = score;
        scene.Run("wait 1.1");
        var from = Flying[0].transform.position;
        scene.Run("wait 1");
        Assert.Equal(speed, (from - Flying[0].transform.position).magnitude, 3);
    }

    [Fact]
    public void AProjectileMeetingTheFaceOfItsColourScoresAPoint()
    {
        Play(true);
        Assert.Equal("1", scene.game.scoreText.text);
        Assert.Equal(1, scene.game.points.plays);
        Assert.False(scene.game.gameOverPage.activeSelf);
    }

    [Fact]
    public void AFaceAlsoMatchesAMaterialNamedWithoutInstance()
    {
        Touch("Red", Face("Red"));
        Assert.Equal("1", scene.game.scoreText.text);
    }

    [Fact]
    public void AMismatchBlowsTheCubeApartAndShowsTheBestScore()
    {
        Play(true);
        Play(false);
        Assert.Equal(1, scene.game.cubePop.plays);
        // On a mismatch the cube is moved to y = -7, below the start page's spawn line.
        Assert.Equal(-7, Cube.position.y);
        Assert.Empty(Flying);
        Assert.All(scene.explosion.GetComponentsInChildren<Rigidbody>(),
            piece => Assert.True((piece.transform.position - scene.explosion.transform.position).magnitude > 1));
        Assert.True(scene.game.gameOverPage.activeSelf);
        Assert.Equal("BEST: 1", Best);
        Assert.Equal(1, PlayerPrefs.GetInt("HighScore"));
    }

    [Fact]
    public void ATiedBestScoreIsNotSaved()
    {
        // The score of 0 only ties the starting best, so the HighScore key must stay absent.
        Play(false);
        Assert.False(PlayerPrefs.HasKey("HighScore"));
    }

    [Fact]
    public void ConfirmingGameOverShowsTheStartPageAndResetsTheCubeAndExplosion()
    {
        Play(true);
        Play(false);
        scene.Run("confirm");
        Assert.True(scene.game.startPage.activeSelf);
        Assert.False(scene.game.gameOverPage.activeSelf);
        Assert.False(scene.game.scoreTextObject.activeSelf);
        Assert.Equal("0", scene.game.scoreText.text);
        Assert.Equal(scene.player.startRot, Cube.rotation);
        Assert.False(scene.explosion.activeSelf);
        // Unity's GetComponentsInChildren skips inactive objects by default, so the explosion is
        // switched on just to inspect its pieces.
        scene.explosion.SetActive(true);
        Assert.All(scene.explosion.GetComponentsInChildren<Rigidbody>(),
            piece => Assert.True(piece.isKinematic && (piece.transform.position - scene.explosion.transform.position).magnitude < 0.5f
                && piece.transform.rotation.Equals(Quaternion.identity)));
        scene.Run("wait 3");
        Assert.True((Cube.position - new Vector3(0, 0, -3.5f)).magnitude < 0.01f);
    }

    [Fact]
    public void ADiamondComesAtAListedPlaceGoesWhenTappedAndDeathClearsThem()
    {
        // With projectiles off, nothing ends the round during the long waits for diamonds.
        scene.projectiles.gameObject.SetActive(false);
        scene.Run("start");
        scene.Run("wait 11.1");
        var at = Assert.Single(Diamonds).transform.position;
        Assert.Contains(at.x, new float[] { -2, -1, 0, 1 });
        Assert.Contains(at.y, new float[] { 3, 2.5f, 1.5f, -1.5f, -2.5f, -3.5f, -4 });
        Assert.Equal(-4, at.z);
        // Converts world units to screen pixels at 192 pixels per unit, centred on (540, 960).
        scene.Run($"tap {540 + at.x * 192} {960 + at.y * 192}");
        Assert.Empty(Diamonds);
        scene.Run("wait 10");
        Assert.Single(Diamonds);
        // A red object on the green face is a mismatch, which ends the round.
        Touch("Red", Face("Green"));
        Assert.True(scene.game.gameOverPage.activeSelf);
        Assert.Empty(Diamonds);
    }

    [Fact]
    public void DiamondsComeElevenSecondsAfterTheStartThenEveryTenAndLastFive()
    {
        scene.projectiles.gameObject.SetActive(false);
        scene.Run("start");
        // The waits add up to cumulative times 10.9, 11.1, 15.8, 16.1, 20.9 and 21.1. So a diamond
        // appears at 11 seconds, is gone by 16 and the next one comes at 21.
        foreach (var (wait, shown) in new[] { ("10.9", 0), ("0.2", 1), ("4.7", 1), ("0.3", 0), ("4.8", 0), ("0.2", 1) })
        {
            scene.Run("wait " + wait);
            Assert.Equal(shown, Diamonds.Length);
        }
    }

    [Fact]
    public void MuteSilencesTheSoundsAndIsSaved()
    {
        scene.Run("mute");
        Assert.True(scene.game.muteLine.activeSelf);
        Assert.Equal(0, scene.game.points.volume);
        Assert.Equal(1, PlayerPrefs.GetInt("Mute"));
        scene.Run("mute");
        Assert.False(scene.game.muteLine.activeSelf);
        Assert.Equal(0.75f, scene.game.gameMusic.volume);
        Assert.Equal(0, PlayerPrefs.GetInt("Mute"));
    }

    [Fact]
    public void HelpShowsAndHidesTheHelp()
    {
        scene.Run("help");
        Assert.True(scene.game.help.activeSelf);
        scene.Run("help");
        Assert.False(scene.game.help.activeSelf);
    }

    [Fact]
    public void RateOpensTheStoreAddressOfTheCompanyAndProduct()
    {
        var output = Capture();
        scene.Run("rate");
        // The rate command writes the store address to the console, so the test checks the
        // captured output.
        Assert.Contains("https://play.google.com/store/apps/details?id=com.cubestudio.colourcube", output.ToString());
    }

    [Fact]
    public void DeathShowsTheBannerAndTheRewardOfferAndTheRewardedVideoGivesTwentyDiamonds()
    {
        var output = Capture();
        Assert.False(scene.Banner.IsShown);
        Play(false);
        Assert.True(scene.Banner.IsShown);
        Assert.True(scene.reward.activeSelf);
        scene.Run("reward");
        Assert.Equal("20", scene.shop.diamondText.text);
        Assert.Equal(20, PlayerPrefs.GetFloat("Diamonds"));
        Assert.False(scene.reward.activeSelf);
        scene.Run("confirm");
        Assert.False(scene.Banner.IsShown);
        Assert.Equal(0, Interstitials(output));
        // Twenty seconds after the reward an interstitial may come; the offer waits 90 seconds.
        scene.Run("wait 20");
        // The second death comes inside the 90-second window, so no reward offer is shown.
        // Confirming then shows one interstitial.
        Play(false);
        Assert.False(scene.reward.activeSelf);
        scene.Run("confirm");
        Assert.Equal(1, Interstitials(output));
    }

    [Fact]
    public void InterstitialsComeOnConfirmFrom133SecondsOfPlayThenEvery135()
    {
        var output = Capture();
        // Each Play from the start page uses about six seconds: three to settle, about one before
        // a projectile appears and two for it to arrive.
        Play(false);
        scene.Run("confirm");
        Assert.Equal(0, Interstitials(output));
        scene.Run("wait 121.5");
        Play(false);
        // About 6 + 121.5 + 6 seconds have passed, which is the window in which the first
        // interstitial is due.
        Assert.InRange(Time.time, 133, 135);
        scene.Run("confirm");
        Assert.Equal(1, Interstitials(output));
        Play(false);
        scene.Run("confirm");
        // A confirm straight after an interstitial shows none, as fewer than 135 seconds have
        // passed.
        Assert.Equal(1, Interstitials(output));
        scene.Run("wait 130");
        Play(false);
        scene.Run("confirm");
        Assert.Equal(2, Interstitials(output));
    }

    [Fact]
    public void BuyingTakesThePriceAndMarksTheItemBoughtButNotWithTooFewDiamonds()
    {
        PlayerPrefs.SetFloat("Diamonds", 60);
        scene = new Scene();
        // With 60 diamonds item 2 stays unbought (IsBought 1) and nothing is spent, so it costs
        // more than 60.
        scene.Run("buy 2");
        Assert.Equal(1, scene.items[1].IsBought);
        Assert.Equal("60", scene.shop.diamondText.text);
        scene.Run("buy 1");
        Assert.Equal(0, scene.items[0].IsBought);
        Assert.False(scene.items[0].priceText.activeSelf);
        Assert.Equal("10", scene.shop.diamondText.text);
        Assert.Equal(10, PlayerPrefs.GetFloat("Diamonds"));
    }

    [Fact]
    public void TheBackgroundIsScaledToTheCamerasView()
    {
        // 1080 / 192 = 5.625 and 1920 / 192 = 10, the same 192-pixels-per-unit view that the tap
        // mapping uses.
        Assert.Equal(new Vector3(5.625f, 10, 1), scene.background.localScale);
    }

    [Fact]
    public void AProjectilesChildRenderersWearItsMaterial()
    {
        scene.Run("start");
        scene.Run("wait 1.2");
        var renderers = Flying[0].GetComponentsInChildren<Renderer>();
        // The two renderers must share one material object, not just materials with the same name.
        Assert.Equal(2, renderers.Length);
        Assert.All(renderers, r => Assert.Same(renderers[0].sharedMaterial, r.sharedMaterial));
    }
}
