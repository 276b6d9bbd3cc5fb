using UnityEngine;
using UnityEngine.UI;				//We need to use the UI class.
using UnityEngine.SceneManagement;	//Needed for scene management

public class GameController : MonoBehaviour {
	public GameObject gameOverPan;		//Game over object in scene.
	public Text scoreText;				//The text to display the score.
	private int score;					//The player's score.
	private float timer;
	public Text hiScore;				//The text to display at the game over panel.
	public Text currentScore;			//The text to display at the game over panel.
	public GameObject newRecord;
	public ChallengeController chcl;


	void Start () {

	}
	

	void Update () {
		timer += Time.deltaTime;
		// One point per second of play; the timer stops advancing while timeScale is 0.
		if (timer > 1f) {
			score += 1;
			scoreText.text = score.ToString ();
			timer = 0f;
		}
	}




	
	public void GameOver () {
		gameOverPan.SetActive (true);
		// The stored best only changes when this run beats it; with no saved value it counts as 0.
		if(score>PlayerPrefs.GetInt("Best",0)){
			PlayerPrefs.SetInt("Best",score);
			newRecord.SetActive(true);
		}else{

			newRecord.SetActive(false);
		}
		hiScore.text = "HIGH SCORE : " +PlayerPrefs.GetInt("Best",0).ToString();
		currentScore.text = "CURRENT SCORE : " +score.ToString();

	}
	public void Restart () {
		scoreText.gameObject.SetActive(false);
		// Reloads the current scene by index; timeScale is restored by hand because it is not
		// reset by the load.
		SceneManager.LoadScene (SceneManager.GetActiveScene ().buildIndex);
		Time.timeScale = 1;
		chcl.counter=1;
	}

}
