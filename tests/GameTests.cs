/*
 * Drives the example's two scenes through the stub engine and checks what a player would see:
 * dialogue typing and the night sequence, loading Play, flapping, obstacle spawning and scrolling,
 * scoring, the end of a run with its stored best, and restart. Each test builds its scene with
 * Engine.Load on the shared static engine and steps it with Run or RunUntil. Example.Press feeds
 * commands as the console would. The constructor resets what an earlier test may leave behind: the
 * PlayerPrefs file, Time.timeScale and the scene list.
 */
using UnityEngine;
using Xunit;

// The stand-in is one global engine: tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class GameTests {
	public GameTests () {
		// A fresh temp file each time, so a best stored by one test or run never reaches another.
		PlayerPrefs.path = Path.Combine (Path.GetTempPath (), Guid.NewGuid () + ".txt");
		// A test that ends a run leaves timeScale at 0, which would stop every fixed step in the
		// next test.
		Time.timeScale = 1;
		Example.Register ();
	}

	static void Run (int frames) {
		for (int i = 0; i < frames; i++)
			Engine.Frame (Engine.fixedStep);
	}

	static void RunUntil (Func<bool> done) {
		// Gives up after 10000 frames and then fails on the assert rather than hanging.
		for (int i = 0; i < 10000 && !done (); i++)
			Engine.Frame (Engine.fixedStep);
		Assert.True (done ());
	}

	static GameObject Find (string name) => Engine.objects.First (o => o.name == name);

	// Presses continue whenever it shows until the play button shows; returns each text and shown object seen.
	static HashSet<string> PlayStory () {
		Engine.Load (0);
		var d = Example.Get<DialogueManager> ();
		var seen = new HashSet<string> ();
		RunUntil (() => {
			// Pressing every frame is harmless, because Press ignores continue while its button is
			// hidden.
			Example.Press ("c");
			Engine.Frame (Engine.fixedStep);
			seen.UnionWith (new [] { d.fishDialogue.text, d.birdDialogue.text });
			seen.UnionWith (Engine.objects.Where (o => o.activeSelf).Select (o => o.name));
			return d.playButton.activeSelf;
		});
		return seen;
	}

	[Fact]
	public void OpeningDialogueTypesEachLineThenWaitsForContinue () {
		Engine.Load (0);
		var d = Example.Get<DialogueManager> ();
		// 99 frames are 1.98 s with no letter yet. Five more, reaching 2.08 s, show two letters.
		Run (99);
		Assert.Equal ("", d.fishDialogue.text);
		Run (5);
		Assert.Equal ("He", d.fishDialogue.text);
		Assert.False (d.continueButton.activeSelf);
		RunUntil (() => d.continueButton.activeSelf);
		Assert.Equal (d.sentences [0], d.fishDialogue.text);
		Example.Press ("c");
		// The next sentence's first letter is expected right after the press, before any frame
		// runs.
		Assert.Equal ("I", d.fishDialogue.text);
		RunUntil (() => d.continueButton.activeSelf);
		Example.Press ("c");
		Assert.True (d.birdDialogueBox.activeSelf && !d.fishDialogueBox.activeSelf);
		RunUntil (() => d.continueButton.activeSelf);
		Assert.Equal (d.sentencesBird [0], d.birdDialogue.text);
		Example.Press ("c");
		Assert.Equal ("D", d.birdDialogue.text);
	}

	[Fact]
	public void NightSceneSwapsTheBodiesAndEndsWithThePlayButton () {
		var seen = PlayStory ();
		var d = Example.Get<DialogueManager> ();
		Assert.Superset (new HashSet<string> { "nightPanel", "shootingStar", "lightning", "Wow! Shooting Star.",
			"I wish to fly like a bird.", "I wish to be a fish.", "lets see how it feels like to be a fish." }, seen);
		Assert.False (d.nightPanel.activeSelf || d.lightning.activeSelf || d.story1.activeSelf);
		Assert.True (d.story2.activeSelf && d.fish.activeSelf);
		Assert.All (new [] { d.animatorBird, d.animatorFish, d.animatorPanel }, a => Assert.Equal (new [] { "change" }, a.triggers));
	}

	[Fact]
	public void PlayLoadsThePlayScene () {
		PlayStory ();
		Example.Press ("p");
		// The load waits for EndOfFrame at the start of the next Frame, so one frame is needed.
		Run (1);
		Assert.Equal (1, Engine.buildIndex);
		Assert.Null (Example.Get<DialogueManager> ());
		Assert.NotNull (Example.Get<GameController> ());
	}

	[Fact]
	public void FlapClearsVelocitySoEachFlapLiftsTheSame () {
		Engine.Load (1);
		var bird = Example.Get<BirdControllerr> ();
		var fish = Example.Get<FishControllerr> ();
		Example.Press ("b");
		Example.Press ("f");
		Run (1);
		float lift = bird.bird.velocity.y;
		Assert.True (lift > 0 && fish.fish.velocity.y == lift);
		Run (40);
		Assert.True (bird.bird.velocity.y < 0 && bird.bird.transform.position.y > 1.5f);
		Example.Press ("b");
		Run (1);
		// A flap while falling must give the first flap's upward velocity to four decimals, which
		// shows the velocity is reset rather than added to.
		Assert.Equal (lift, bird.bird.velocity.y, 4);
		Assert.Equal (new [] { "gameStart", "gameStart" }, bird.birdAnimator.triggers);
	}

	[Fact]
	public void ObstaclesComeFromEachPoolInTurnScrollAndGo () {
		Engine.Load (1);
		// Both bodies are hidden, so nothing ends the run and only the spawning is watched.
		Find ("bird").SetActive (false);
		Find ("fish").SetActive (false);
		var c = Example.Get<ChallengeController> ();
		var spawned = new List<(Transform obstacle, int frame, Vector3 at)> ();
		for (int frame = 1; frame <= 600; frame++) {
			Engine.Frame (Engine.fixedStep);
			foreach (Transform t in c.transform) {
				if (!spawned.Any (s => s.obstacle == t))
					spawned.Add ((t, frame, t.position));
				Assert.True (t.position.x >= -15);
			}
			if (frame == 301)
				Assert.Equal (12 - c.scrollSpeed * 4, spawned [1].obstacle.position.x, 1);
		}
		Assert.Equal (new [] { "bush(Clone)", "tree(Clone)", "rock(Clone)", "weed(Clone)", "bush(Clone)" }, spawned.Select (s => s.obstacle.name));
		// Spawns come 100 frames (2 s) apart, one lane in turn. The fifth comes at least 200
		// frames after the fourth.
		Assert.Equal (new [] { 1, 101, 201, 301 }, spawned.Take (4).Select (s => s.frame));
		Assert.True (spawned [4].frame >= 501);
		Assert.Equal (new [] { 0.5f, 1, -4.5f, -4 }, spawned.Take (4).Select (s => s.at.y));
		Assert.All (spawned, s => Assert.Equal (12, s.at.x, 0.2));
		Assert.DoesNotContain (spawned [0].obstacle.gameObject, Engine.objects);
		// At ten frames a second, five fixed steps run before each wait ends: still no second cycle starts.
		Engine.Load (1);
		Find ("bird").SetActive (false);
		for (int frame = 0; frame < 25; frame++)
			Engine.Frame (0.1f);
		Assert.Equal (new [] { "bush(Clone)", "tree(Clone)" }, Example.Get<ChallengeController> ().transform.Cast<Transform> ().Select (t => t.name));
	}

	[Fact]
	public void ScoreCountsEachSecondAndStopsWhenTheRunEnds () {
		Engine.Load (1);
		var g = Example.Get<GameController> ();
		// 52 frames are 1.04 s, just past the first second.
		Run (52);
		Assert.Equal ("1", g.scoreText.text);
		RunUntil (() => Time.timeScale == 0);
		// With timeScale 0 game time stops, so 200 more frames must leave the score unchanged.
		Run (200);
		Assert.Equal ("2", g.scoreText.text);
	}

	[Fact]
	public void ShovedBodyEndsTheRunAndStoresTheBest () {
		Engine.Load (1);
		var g = Example.Get<GameController> ();
		var bird = Example.Get<BirdControllerr> ();
		RunUntil (() => Time.timeScale == 0);
		// With no flaps an obstacle reaches the bird, and the collision pushes it back past x 0.
		Assert.True (bird.bird.transform.position.x < 0);
		Assert.Equal ("gameOver", bird.birdAnimator.triggers.Last ());
		Assert.True (g.gameOverPan.activeSelf && g.newRecord.activeSelf);
		Assert.Equal ("HIGH SCORE : " + g.scoreText.text, g.hiScore.text);
		Assert.Equal ("CURRENT SCORE : " + g.scoreText.text, g.currentScore.text);
		// PlayerPrefs writes key=value lines, so the stored best appears as Best=<score>.
		Assert.Contains ("Best=" + g.scoreText.text, File.ReadAllLines (PlayerPrefs.path));
	}

	[Fact]
	public void AfterTheRunEndsAnUnbeatenBestStaysAndFlapsDoNothing () {
		// Set before Load so the best of 50 is already stored when the scene starts.
		PlayerPrefs.SetInt ("Best", 50);
		Engine.Load (1);
		var g = Example.Get<GameController> ();
		var bird = Example.Get<BirdControllerr> ();
		RunUntil (() => Time.timeScale == 0);
		Assert.False (g.newRecord.activeSelf);
		Assert.Equal ("HIGH SCORE : 50", g.hiScore.text);
		var at = bird.bird.transform.position;
		int told = bird.birdAnimator.triggers.Count;
		Example.Press ("b");
		// With timeScale 0 no fixed step runs, so a flap can neither move the bird nor, as
		// checked, set a trigger.
		Run (50);
		Assert.Equal (told, bird.birdAnimator.triggers.Count);
		Assert.Equal (at.y, bird.bird.transform.position.y);
	}

	[Fact]
	public void RestartRunsAFreshPlayScene () {
		Engine.Load (1);
		RunUntil (() => Time.timeScale == 0);
		Example.Press ("r");
		// Run(1) applies the pending load and plays one frame of the new scene. With the 51 after
		// it, that makes the 52 frames needed for a score of 1.
		Run (1);
		var g = Example.Get<GameController> ();
		Assert.Equal (1, Time.timeScale);
		Assert.Equal ("0", g.scoreText.text);
		Run (51);
		Assert.Equal ("1", g.scoreText.text);
		Assert.NotEmpty (g.chcl.transform.Cast<Transform> ());
		Example.Press ("b");
		Run (1);
		Assert.True (Example.Get<BirdControllerr> ().bird.velocity.y > 0);
	}
}
