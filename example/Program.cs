// Does the engine's part: builds the two scenes and wires each script's fields as the inspector
// would, runs the frame loop, turns typed commands into button presses and prints the screen.
using System.Collections.Concurrent;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

public static class Example {
	const string help = "commands: c continue, p play, r restart, b flap the bird, f flap the fish";
	/// <summary>
	/// Last state Show has printed, keyed by object reference: a GameObject maps to its active
	/// flag, a Text to its text, an Animator to how many of its triggers were printed.
	/// </summary>
	static readonly Dictionary<object, object> seen = new Dictionary<object, object> ();

	public static void Main () {
		// Load indexes Engine.scenes, so the scenes must be registered first.
		Register ();
		Engine.Load (0);
		var commands = new ConcurrentQueue<string> ();
		bool ended = false;
		// Console.ReadLine blocks, so lines are read on a background thread and handed over
		// through the queue. The frame loop never waits for input, and end of input sets ended.
		new Thread (() => {
			string line;
			while ((line = Console.ReadLine ()) != null)
				commands.Enqueue (line.Trim ());
			ended = true;
		}) { IsBackground = true }.Start ();
		var clock = Stopwatch.StartNew ();
		double last = 0, nextReport = 0;
		Console.WriteLine (help);
		while (!ended || !commands.IsEmpty) {
			while (commands.TryDequeue (out var command))
				if (!Press (command))
					Console.Write ("\n" + help);
			// dt is real time since the previous frame. The first frame covers the time since the
			// clock started.
			double now = clock.Elapsed.TotalSeconds;
			Engine.Frame ((float)(now - last));
			last = now;
			Show ();
			// Once a second of real time, and only in Play, prints both heights and the x of each
			// child of the ChallengeController's transform.
			if (Engine.buildIndex == 1 && now >= nextReport) {
				nextReport = now + 1;
				var obstacles = Get<ChallengeController> ().transform.Cast<Transform> ().Select (t => t.position.x.ToString ("0.0"));
				Console.Write ($"\nbird y {Get<BirdControllerr> ().bird.transform.position.y:0.00}, fish y {Get<FishControllerr> ().fish.transform.position.y:0.00}, obstacles x [{string.Join (", ", obstacles)}]");
			}
			// Because dt is measured, a slower loop gives longer frames rather than slower play.
			Thread.Sleep (20);
		}
		Console.WriteLine ();
	}

	// Build order: 0 the opening story, 1 Play.
	public static void Register () {
		// Cleared first so that calling Register again, as each test does, keeps build indices 0
		// and 1 instead of appending duplicates.
		Engine.scenes.Clear ();
		Engine.scenes.Add (("Story", Story));
		Engine.scenes.Add (("Play", Play));
	}

	// A button press or flap; false for a line that is no command. A button works only while shown.
	public static bool Press (string command) {
		// Either may be null, since only the loaded scene's objects exist. A command for the other
		// scene then does nothing but still counts as a command.
		var story = Get<DialogueManager> ();
		var game = Get<GameController> ();
		switch (command) {
		case "c": if (story != null && story.continueButton.activeSelf) story.NextSentence (); break;
		case "p": if (story != null && story.playButton.activeSelf) story.LoadScene (); break;
		case "r": if (game != null && game.gameOverPan.activeSelf) game.Restart (); break;
		case "b": Get<BirdControllerr> ()?.Flap (); break;
		case "f": Get<FishControllerr> ()?.Flap (); break;
		default: return false;
		}
		return true;
	}

	/// <summary>
	/// Returns the first component of type T or a subclass on any object, shown or hidden, in
	/// creation order. Gives null when there is none.
	/// </summary>
	public static T Get<T> () where T : Component {
		return Engine.objects.SelectMany (o => o.components).OfType<T> ().FirstOrDefault ();
	}

	static GameObject Make (string name, bool shown = true, float x = 0, float y = 0) {
		var o = new GameObject (name);
		o.SetActive (shown);
		o.transform.position = new Vector3 (x, y);
		return o;
	}

	static void Show () {
		foreach (var o in Engine.objects.ToList ()) {
			bool had = seen.TryGetValue (o, out var was);
			seen [o] = o.activeSelf;
			// For an unseen object was is null, so it differs. The change prints only if the
			// object was seen before or is now shown: an object first met hidden stays silent.
			if (!Equals (was, o.activeSelf) && (had || o.activeSelf))
				Console.Write ($"\n{o.name} {(o.activeSelf ? "shown" : "hidden")}");
			foreach (var t in o.components.OfType<Text> ()) {
				var old = seen.GetValueOrDefault (t) as string ?? "";
				seen [t] = t.text;
				// Text that only grew from its previous value, as in typing, is rewritten over the
				// same console line with \r. Example: "He" then "Hel" overwrites, while "Hello"
				// then "I" starts a new line.
				if (old != t.text)
					Console.Write ((old != "" && t.text.StartsWith (old) ? "\r" : "\n") + $"{o.name}: {t.text}");
			}
			foreach (var a in o.components.OfType<Animator> ()) {
				// Prints only the triggers added since last time. With 1 already printed and 3
				// set, Skip(1) prints the second and third.
				var told = (int)(seen.GetValueOrDefault (a) ?? 0);
				seen [a] = a.triggers.Count;
				foreach (var trigger in a.triggers.Skip (told))
					Console.Write ($"\n{o.name} animator: {trigger}");
			}
		}
	}

	static T Add<T> (string name, bool shown = true) where T : Component, new() {
		return Make (name, shown).AddComponent<T> ();
	}

	static BoxCollider2D Box (GameObject o, float width, float height) {
		var box = o.AddComponent<BoxCollider2D> ();
		box.size = new Vector2 (width, height);
		return box;
	}

	static void Story () {
		// Fields are wired before the first Frame, which is where Start is called.
		var d = Add<DialogueManager> ("DialogueManager");
		d.fishDialogue = Add<Text> ("fishDialogue");
		d.birdDialogue = Add<Text> ("birdDialogue");
		d.sentences = new [] { "Hello up there, bird!", "Is the sky as deep as the sea?" };
		d.sentencesBird = new [] { "Hello, little fish.", "Deeper, and there is no water in it." };
		d.typingSpeed = 0.05f;
		d.fishDialogueBox = Make ("fishDialogueBox");
		d.birdDialogueBox = Make ("birdDialogueBox", false);
		d.continueButton = Make ("continueButton", false);
		d.nightPanel = Make ("nightPanel", false);
		d.shootingStar = Make ("shootingStar", false);
		d.lightning = Make ("lightning", false);
		d.story1 = Make ("story1");
		d.story2 = Make ("story2", false);
		d.fish = Make ("fish", false);
		d.playButton = Make ("playButton", false);
		d.animatorBird = Add<Animator> ("bird");
		d.animatorFish = d.fish.AddComponent<Animator> ();
		d.animatorPanel = d.nightPanel.AddComponent<Animator> ();
	}

	// The bird lives above y 0 and the fish above y -5; each obstacle stands on a floor, in the way.
	static void Play () {
		var g = Add<GameController> ("GameController");
		g.gameOverPan = Make ("gameOverPan", false);
		g.scoreText = Add<Text> ("scoreText");
		g.scoreText.text = "0";
		g.hiScore = Add<Text> ("hiScore");
		g.currentScore = Add<Text> ("currentScore");
		g.newRecord = Make ("newRecord", false);
		var c = g.chcl = Add<ChallengeController> ("ChallengeController");
		c.challenges1 = new [] { Prefab ("bush", 1) };
		c.challenges2 = new [] { Prefab ("tree", 2) };
		c.challenges3 = new [] { Prefab ("rock", 1) };
		c.challenges4 = new [] { Prefab ("weed", 2) };
		// Spawn heights put each clone on its floor. The sky floor's top is y 0 (centre -0.5,
		// height 1), so the 1-high bush sits at 0.5 and the 2-high tree at 1. The sea floor's top
		// is -5, hence -4.5 and -4.
		c.challengesSpawnPoint1 = Make ("spawnPoint1", true, 12, 0.5f).transform;
		c.challengesSpawnPoint2 = Make ("spawnPoint2", true, 12, 1).transform;
		c.challengesSpawnPoint3 = Make ("spawnPoint3", true, 12, -4.5f).transform;
		c.challengesSpawnPoint4 = Make ("spawnPoint4", true, 12, -4).transform;
		Box (Make ("sky floor", true, 0, -0.5f), 40, 1);
		Box (Make ("sea floor", true, 0, -5.5f), 40, 1);
		var bird = Make ("bird", true, 0, 0.5f);
		Box (bird, 1, 1);
		var b = bird.AddComponent<BirdControllerr> ();
		b.bird = bird.AddComponent<Rigidbody2D> ();
		b.birdAnimator = bird.AddComponent<Animator> ();
		b.upForce = 300;
		b.gm = g;
		var fish = Make ("fish", true, 0, -4.5f);
		Box (fish, 1, 1);
		var f = fish.AddComponent<FishControllerr> ();
		f.fish = fish.AddComponent<Rigidbody2D> ();
		f.fishAnimator = fish.AddComponent<Animator> ();
		f.upForce = 300;
		f.gm = g;
	}

	// A template: not part of the scene, only its clones are.
	static GameObject Prefab (string name, float height) {
		var o = new GameObject (name);
		// Taken out of Engine.objects so the template is never stepped, shown or found by Get. The
		// clones register themselves.
		Engine.objects.Remove (o);
		Box (o, 1, height);
		return o;
	}
}
