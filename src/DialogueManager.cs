/*
 * Plays an intro cutscene by typing lines letter by letter into a fish text box and a bird text
 * box. Two seconds after Start, the first fish line is typed. Each press of the continue button
 * calls NextSentence, which steps through the fish lines and then the bird lines. After the last
 * bird line it starts WaitForShootingStar, a fixed timed script that swaps story objects, fires
 * animator triggers and ends by showing the play button, which loads the Play scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DialogueManager : MonoBehaviour {

	public Text fishDialogue;
	public Text birdDialogue;
	public string [] sentences;
	public string [] sentencesBird;
	/// <summary>
	/// index and indexBird mark the line now being typed in sentences and sentencesBird.
	/// </summary>
	private int index=0;
	private int indexBird=0;
	public float typingSpeed;
	public GameObject birdDialogueBox;
	public GameObject fishDialogueBox;
	public GameObject continueButton;
	public GameObject nightPanel;
	public GameObject shootingStar;
	public GameObject lightning;
	public GameObject story1;
	public GameObject story2;
	public GameObject fish;
    public GameObject playButton;
	public Animator animatorBird;
	public Animator animatorFish;
	public Animator animatorPanel;
	int count=0;

	void Start () {
	StartCoroutine(WaitTime ());
	}
	
	IEnumerator WaitTime ()
	{
		
		yield return new WaitForSeconds(2f);
		
		StartCoroutine(Type ());
		
	}
	IEnumerator WaitTimeBird ()
	{
		
		yield return new WaitForSeconds(2f);
		
		StartCoroutine(TypeBird ());
		
	}

	void Update () {
	
		// The match holds only once every letter has been appended, so continue appears when
		// typing ends; both arrays need at least one line, as they are indexed every frame.
		if (fishDialogue.text == sentences [index]) {

		
			continueButton.SetActive (true);
		}

		if (birdDialogue.text == sentencesBird [indexBird]) {
			
			
			continueButton.SetActive (true);
		}
	}

	IEnumerator Type(){

		// Appends rather than replaces, so NextSentence clears the box first; a 10-letter line
		// with typingSpeed 0.05 takes 0.5 seconds.
		foreach (char letter in sentences [index].ToCharArray()) {

			
		
			fishDialogue.text += letter;




			yield return new WaitForSeconds (typingSpeed);

		}

	}
	IEnumerator TypeBird(){
		
		foreach (char letter in sentencesBird [indexBird].ToCharArray()) {
			
			
			
			birdDialogue.text += letter;
			
			
			
			
			yield return new WaitForSeconds (typingSpeed);
			
		}
		
	}


	public void NextSentence(){
		
		// Hiding the button at once blocks a second press while the next line types, since Update
		// reshows it only when the full line is displayed.
		continueButton.SetActive (false);
		
		if (index < sentences.Length - 1) {
			index++;


			fishDialogue.text = string.Empty;
		
			
			StartCoroutine(Type());
			
		
		}
		else {
			fishDialogue.text = string.Empty;
			 continueButton.SetActive (false);
			fishDialogueBox.SetActive (false);
			birdDialogueBox.SetActive (true);
			if(count==0)
			{
			StartCoroutine(WaitTimeBird());
			count++;
			}
			else if(indexBird < sentencesBird.Length - 1){
				indexBird++;



				birdDialogue.text=string.Empty;
				
				StartCoroutine(TypeBird());}
				else{
					birdDialogue.text=string.Empty;
			continueButton.SetActive (false);
				birdDialogueBox.SetActive (false);
				nightPanel.SetActive (true);
				StartCoroutine(WaitForShootingStar());
			}
		}
	}



	/// <summary>
	/// Every step waits a fixed number of seconds and every line types at typingSpeed per letter,
	/// so the scene's length follows only from these values.
	/// </summary>
	IEnumerator WaitForShootingStar(){

		yield return new WaitForSeconds (8f);
		shootingStar.SetActive (true);
		yield return new WaitForSeconds (2f);
		birdDialogueBox.SetActive (true);
		yield return new WaitForSeconds (2f);
		string sentence="Wow! Shooting Star.";

		foreach (char letter in sentence.ToCharArray()) {
			
			birdDialogue.text += letter;
			yield return new WaitForSeconds (typingSpeed);
			
		}
		yield return new WaitForSeconds (1f);
		birdDialogue.text = string.Empty;
		birdDialogueBox.SetActive (false);
		fishDialogueBox.SetActive (true);
		yield return new WaitForSeconds (2f);
		string sentenceFish="I should make a wish...";
		
		foreach (char letter in sentenceFish.ToCharArray()) {
			
			fishDialogue.text += letter;
			
			yield return new WaitForSeconds (typingSpeed);
			
		}
		yield return new WaitForSeconds (2f);
		fishDialogue.text = string.Empty;
		string sentenceFish2="I wish to fly like a bird.";
		
		foreach (char letter in sentenceFish2.ToCharArray()) {
			
			fishDialogue.text += letter;
			
			yield return new WaitForSeconds (typingSpeed);
			
		}
		// The bird box opens while the fish line is still shown, so both speakers are on screen
		// together for at least 2 seconds.
		birdDialogueBox.SetActive (true);
		yield return new WaitForSeconds (2f);
		string sentenceBird="I wish to be a fish.";
	
		foreach (char letter in sentenceBird.ToCharArray()) {

			birdDialogue.text += letter;
			yield return new WaitForSeconds (typingSpeed);
			
		}
		yield return new WaitForSeconds (1f);
		birdDialogueBox.SetActive (false);
		fishDialogueBox.SetActive (false);
		fishDialogue.text = string.Empty;
		birdDialogue.text = string.Empty;
		yield return new WaitForSeconds (3f);
		lightning.SetActive (true);
		story1.SetActive (false);
		story2.SetActive (true);
		fish.SetActive (true);
		yield return new WaitForSeconds (2f);


		// The same "change" trigger is set on the bird and fish animators here and on the panel
		// animator 9 seconds later.
		animatorBird.SetTrigger("change");
		animatorFish.SetTrigger("change");
		yield return new WaitForSeconds (9f);
		lightning.SetActive (false);
		animatorPanel.SetTrigger("change");
		yield return new WaitForSeconds (8f);
		nightPanel.SetActive (false);
		birdDialogueBox.SetActive (true);
		yield return new WaitForSeconds (2f);
		string birdconv="I feel different.";
		
		foreach (char letter in birdconv.ToCharArray()) {
			
			birdDialogue.text += letter;
			yield return new WaitForSeconds (typingSpeed);
			
		}
		fishDialogueBox.SetActive (true);
		yield return new WaitForSeconds (2f);
		birdDialogueBox.SetActive (false);
		birdDialogue.text = string.Empty;
		string fishconv="What happened to me?";
		
		foreach (char letter in fishconv.ToCharArray()) {
			
			fishDialogue.text += letter;
			
			yield return new WaitForSeconds (typingSpeed);
			
		}
		yield return new WaitForSeconds (2f);
		fishDialogue.text = string.Empty;
		string fishconv2="Oh! I became a fish.";
		
		foreach (char letter in fishconv2.ToCharArray()) {
			
			fishDialogue.text += letter;
			
			yield return new WaitForSeconds (typingSpeed);
			
		}
		birdDialogueBox.SetActive (true);
		yield return new WaitForSeconds (2f);
		fishDialogueBox.SetActive (false);
		fishDialogue.text = string.Empty;
		string birdconv2="I am a bird now.";
		
		foreach (char letter in birdconv2.ToCharArray()) {
			
			birdDialogue.text += letter;
			yield return new WaitForSeconds (typingSpeed);
			
			
		}
		yield return new WaitForSeconds (2f);
		birdDialogue.text = string.Empty;
		string birdconv3="I always wanted to fly like a bird.";
		
		foreach (char letter in birdconv3.ToCharArray()) {
			
			birdDialogue.text += letter;
			yield return new WaitForSeconds (typingSpeed);
			
		}
		fishDialogueBox.SetActive (true);
		yield return new WaitForSeconds (2f);
		string fishconv3="lets see how it feels like to be a fish.";
		
		foreach (char letter in fishconv3.ToCharArray()) {
			
			fishDialogue.text += letter;
			
			yield return new WaitForSeconds (typingSpeed);
			
		}
		yield return new WaitForSeconds (2f);

		playButton.SetActive (true);


	}





	public void LoadScene(){
		
		// The scene is looked up by name, so a scene called Play must be in the build.
		Application.LoadLevel("Play");
	}



}
