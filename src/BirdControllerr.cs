/*
 * Moves a Rigidbody2D player up on each Flap while it is alive, and ends the game once the body is
 * pushed left of the x it started at.
 */
using UnityEngine;

public class BirdControllerr : MonoBehaviour {
	public float upForce;					//Upward force of the "flap".

	private bool isDead = false;			//Has the player collided with a wall?
	private float birdPos;
	public Rigidbody2D bird;
	public Animator birdAnimator;
	public GameController gm;

	void Start () {
		birdPos = bird.transform.position.x;
	}
	void FixedUpdate ()
	{
		if (bird.transform.position.x < birdPos){
			GameOver ();
		}
	}


	public void Flap () {
		if (!isDead) {
			birdAnimator.SetTrigger ("gameStart");
			// Zeroing velocity first makes every flap give the same lift, however fast the body
			// was falling.
			bird.velocity = Vector2.zero;
			bird.AddForce (Vector2.up * upForce);
		}
	}

	public void GameOver () {
		Time.timeScale = 0;
		isDead = true;
		birdAnimator.SetTrigger ("gameOver");
		gm.GameOver ();
	}
}
