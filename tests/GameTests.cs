/*
 * Checks the game through the command host: each test feeds Program.Run a command string, then
 * reads active objects, PlayerPrefs and the captured console lines. All of this is static state
 * shared by every test, so parallel runs are turned off and the constructor resets prefs, the ad
 * flag and the output writer before each test. Each script starts with a load, which clears the
 * scene, coroutines and pending destroys.
 */
using System;
using System.IO;
using System.Linq;
using AppAdvisory.Ads;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	/// <summary>
	/// Collects every Console line of one test so Printed can count them.
	/// </summary>
	readonly StringWriter output = new StringWriter();

	public GameTests () {
		PlayerPrefs.DeleteAll();
		AdsManager.ready = true;
		Console.SetOut(output);
	}

	/// <summary>
	/// Each ';' becomes a line break, so "a; b" runs two commands; the leading space is dropped by
	/// Run's Trim.
	/// </summary>
	static void Run (string commands) => Program.Run(new StringReader(commands.Replace(';', '\n')));
	/// <summary>
	/// First throws when no active object has the name; templates under the inactive Prefabs holder
	/// are never found.
	/// </summary>
	static Transform Of (string name) => Engine.Objects().First(g => g.name == name).transform;
	static string Text (string name) => Of(name).GetComponent<Text>().text;
	static bool Shown (string name) => Engine.Objects().Any(g => g.name == name);
	/// <summary>
	/// Counts whole lines equal to the text after trimming, so each play of a sound counts once.
	/// </summary>
	int Printed (string line) => output.ToString().Split('\n').Count(l => l.Trim() == line);

	/// <summary>The value read off the named object after each run of frames, to one decimal.</summary>
	static float[] After (string name, Func<Transform, float> read, params int[] frames) =>
		frames.Select(n => { Run("frames " + n); return (float)Math.Round(read(Of(name)), 1); }).ToArray();

	/// <summary>
	/// Frames are cumulative: 36, 30 and 60 sample at 36, 66 and 126 frames, that is 0.6 s, 1.1 s
	/// and 2.1 s.
	/// </summary>
	[Fact]
	public void MoveSampleGoesTwoOnXAndBackAfterADelay () {
		Run("load Samples");
		Assert.Equal(new[] { 1f, 2, 0 }, After("MoveSample", t => t.position.x, 36, 30, 60));
	}

	/// <summary>
	/// Samples at 54, 84 and 144 frames, that is 0.9 s, 1.4 s and 2.4 s.
	/// </summary>
	[Fact]
	public void RotateSampleTurnsAQuarterOnZAndBackAfterADelay () {
		Run("load Samples");
		Assert.Equal(new[] { 45f, 90, 0 }, After("RotateSample", t => t.eulerAngles.z, 54, 30, 60));
	}

	/// <summary>
	/// The first frame draws the button so click finds it; the last frame redraws with clicked
	/// cleared, so the site is opened once and three items are drawn.
	/// </summary>
	[Fact]
	public void SampleInfoDrawsLabelsAndAButtonThatOpensTheSiteOnce () {
		Run("load Samples; frames 1; click http://itween.pixelplacement.com; frames 1");
		Assert.Equal(3, GUILayout.drawn.Count);
		Assert.Equal(1, Printed("open http://itween.pixelplacement.com"));
	}

	/// <summary>
	/// An empty id stores nothing, so GetInt's default applies; 14 lies past Character13, and both
	/// cases expect Character0.
	/// </summary>
	[Theory, InlineData("3", 3), InlineData("13", 13), InlineData("14", 0), InlineData("", 0)]
	public void GameStartShowsTheStoredCharacterAndShrinksThePanel (string id, int shown) {
		Run((id == "" ? "" : "set SGLIB_CURRENT_CHARACTER " + id) + "; load Game");
		Assert.Equal(new[] { 1f, 0.2f }, After("Panel", t => t.localScale.y, 30, 60));
		Assert.Equal(new[] { "Character" + shown }, Engine.Objects().Select(g => g.name).Where(n => n.StartsWith("Character")));
	}

	/// <summary>
	/// Prefs are set before load so the scene's Awake and Start read them; a stored Score of 4 is
	/// expected to raise BestScore from 3 to 4.
	/// </summary>
	[Fact]
	public void HudFollowsThePrefsAndTheScoreOnlyDuringPlay () {
		Run("set Lifes 2; set Coin 5; set BestScore 3; set Score 4; load Game; frames 1");
		Assert.Equal(new[] { "", "Lifes +2", "Best: 4", "Coins: 5 " }, new[] { "Score", "Lifes", "BestScore", "Coins" }.Select(Text));
		Assert.Equal(4, PlayerPrefs.GetInt("BestScore"));
		Run("press PlayGame; frames 1; hit Ring; frames 1");
		Assert.Equal("2", Text("Score"));
	}

	[Fact]
	public void PlayGameStartsTheFlightAndClosesThePanel () {
		Run("load Game; frames 30; press PlayGame");
		Assert.Equal(new[] { 0f }, After("Panel", t => t.localScale.y, 60));
		Assert.True(Of("Player").GetComponent<Rigidbody>().useGravity && Of("Player").GetComponent<Wave>().enabled);
	}

	[Fact]
	public void CharactersLoadsTheSelectionScene () {
		Run("load Game; press Characters");
		Assert.Equal("CharacterSelection", SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// The fourth press, at three lifes, shows no interstitial; with ads off the message is still
	/// there after 17 frames and gone after 18, that is 0.3 s.
	/// </summary>
	[Fact]
	public void LifesAddsOneWithAnAdUpToThreeElseSaysNoInternet () {
		Run("load Game; press Lifes; press Lifes; press Lifes; press Lifes");
		Assert.Equal((3, 3), (PlayerPrefs.GetInt("Lifes"), Printed("interstitial shown")));
		Run("set Lifes 0; ads none; press Lifes; frames 17");
		Assert.Equal("No Internet Connection!!", Text("Internet"));
		Run("frames 1");
		Assert.Equal(("", 0), (Text("Internet"), PlayerPrefs.GetInt("Lifes")));
	}

	[Fact]
	public void HighScoresOpensAndClosesItsPanel () {
		Run("load Game; frames 1; press HighScores");
		Assert.Equal(new[] { 20f }, After("HighScorePanel", t => t.localScale.y, 60));
		Run("press HighScores");
		Assert.Equal(new[] { 0f }, After("HighScorePanel", t => t.localScale.y, 60));
	}

	[Fact]
	public void WaveStartResetsTheScoreAndCountsCoinsOnFromTheStore () {
		Run("set Score 7; set Coin 4; load Game; press PlayGame; frames 1; hit Sphere");
		Assert.Equal((0, 5), (PlayerPrefs.GetInt("Score"), PlayerPrefs.GetInt("Coin")));
	}

	[Theory, InlineData("hold 30", 1), InlineData("frames 30", -1)]
	public void SpaceLiftsAndTiltsTheNoseUpElseTheyFall (string command, int up) {
		Run("load Game; press PlayGame; " + command);
		Transform player = Of("Player");
		Assert.Equal((up, -up), (Math.Sign(player.position.y), Math.Sign(player.eulerAngles.x)));
		Assert.True(player.position.x > 0);
	}

	/// <summary>
	/// One second at 30 frames per second still runs about 50 physics steps of 0.02 s, as at 60, so
	/// the velocity is expected to match; precision 0 rounds to whole units.
	/// </summary>
	[Fact]
	public void ForwardPushIsTheSameAtAnotherFrameRate () {
		Run("load Game; press PlayGame");
		for (int i = 0; i < 30; i++) Engine.Frame(1 / 30f);
		Assert.Equal(10, Of("Player").GetComponent<Rigidbody>().velocity.x, 0);
	}

	/// <summary>
	/// The renderer is expected off after 45 frames (0.75 s) and back on after 48 (0.8 s).
	/// </summary>
	[Theory, InlineData(1), InlineData(2), InlineData(3)]
	public void BlockCostsALifeAndBlinksTheLivingPlayer (int lifes) {
		Run($"set Lifes {lifes}; load Game; press PlayGame; frames 1; hit Block; frames 45");
		Assert.Equal((lifes - 1, 1), (PlayerPrefs.GetInt("Lifes"), Printed("sound LifeSound")));
		Assert.False(Of("Player").GetComponent<Renderer>().enabled);
		Run("frames 3");
		Assert.True(Of("Player").GetComponent<Renderer>().enabled);
	}

	/// <summary>
	/// After 51 frames the reload has built a new Player, and the stored best score and coins are
	/// unchanged.
	/// </summary>
	[Fact]
	public void BlockWithoutLifesEndsTheRunAndReloadsTheScene () {
		Run("set BestScore 5; set Coin 2; load Game; press PlayGame; frames 1; hit Block; frames 50");
		Transform player = Of("Player");
		Assert.Equal(1, Printed("sound BlockSound"));
		Assert.False(player.GetComponent<Rigidbody>().useGravity || player.GetComponent<Wave>().enabled);
		Run("frames 1");
		Assert.NotSame(player, Of("Player"));
		Assert.Equal((5, 2), (PlayerPrefs.GetInt("BestScore"), PlayerPrefs.GetInt("Coin")));
	}

	/// <summary>
	/// The floating text clone takes Instantiate's (Clone) suffix and is gone one second after the
	/// check.
	/// </summary>
	[Fact]
	public void RingScoresTwoAndFloatsATextForTwoSeconds () {
		Run("load Game; press PlayGame; frames 1; hit Ring");
		Assert.Equal(new[] { 1.1f }, After("Ring", t => t.localScale.x, 60));
		Assert.Equal((2, 1, "+2"), (PlayerPrefs.GetInt("Score"), Printed("sound RingSound"), Text("FloatingText(Clone)")));
		Run("frames 60");
		Assert.False(Shown("FloatingText(Clone)"));
	}

	[Fact]
	public void SphereAddsAStoredCoinAndGoes () {
		Run("set Coin 1; load Game; press PlayGame; frames 1; hit Sphere; frames 1");
		Assert.Equal((2, 1), (PlayerPrefs.GetInt("Coin"), Printed("sound CoinSound")));
		Assert.False(Shown("Sphere"));
	}

	/// <summary>
	/// Tile clones are expected at 0 (the one Game makes), then 12 and 24 from the generator
	/// starting at its x of 12; each clone brings one Ring.
	/// </summary>
	[Fact]
	public void QuadSpawnsEachTileATileLengthAhead () {
		Run("load Game; frames 1; hit Quad; hit Quad");
		Assert.Equal(new[] { 0f, 12, 24 }, Engine.Objects().Where(g => g.name == "Tile(Clone)").Select(g => g.transform.position.x));
		Assert.Equal(3, Engine.Objects().Count(g => g.name == "Ring"));
	}
}
