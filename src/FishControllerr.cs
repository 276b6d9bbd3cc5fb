/*
 * Gives the fish body the same control as the bird player: Flap lifts it while alive, and drifting
 * left of its starting x ends the game.
 */
using UnityEngine;

public class FishControllerr : MonoBehaviour {
	public float upForce;					//Upward force of the "flap".

	private bool isDead = false;			//Has the player collided with a wall?
	private float fishPos;
	public Rigidbody2D fish;
	public Animator fishAnimator;
	public GameController gm;


	void Start () {
		fishPos = fish.transform.position.x;
	}
	void FixedUpdate ()
	{
		// GameOver sets Time.timeScale to 0, which halts FixedUpdate, so this check does not keep
		// repeating the game-over call.
		if (fish.transform.position.x < fishPos){
			GameOver ();
		}
	}

	
	public void Flap () {
		if (!isDead) {
			fishAnimator.SetTrigger ("gameStart");
			fish.velocity = Vector2.zero;
			fish.AddForce (Vector2.up * upForce);
		}
	}
	
	
	public void GameOver () {
		Time.timeScale = 0;
		isDead = true;
		fishAnimator.SetTrigger ("gameOver");
		gm.GameOver ();
	}
}
