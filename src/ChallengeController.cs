/*
 * Spawns obstacles in repeating waves and scrolls them left. FixedUpdate drains counter and, at
 * zero, starts a coroutine that places one random prefab from each of the four arrays at its
 * matching spawn point, one every 1/frequency seconds, parenting each under this object. Every
 * child of this object is then moved left each physics step and destroyed once past x = -15.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class ChallengeController : MonoBehaviour {
	public GameObject[] challenges1;
	public GameObject[] challenges2;
	public GameObject[] challenges3;
	public GameObject[] challenges4;
	public float counter;
	public float scrollSpeed = 5f;
	public Transform challengesSpawnPoint1;
	public Transform challengesSpawnPoint2;
	public Transform challengesSpawnPoint3;
	public Transform challengesSpawnPoint4;

	public float frequency=0.5f;

	void Start () {
	}
	
	void FixedUpdate () {
	// GameController.Restart also sets counter to 1; with frequency 0.5, draining that 1 takes 1 /
	// 0.5 = 2 seconds before the next wave starts.
	if (counter <= 0)
			StartCoroutine(GenerateRandomChallenge());
		else
			counter -= Time.deltaTime*frequency;
		foreach (Transform child in transform){

			GameObject currentChallenge = child.gameObject;
			ScrollChallenge(currentChallenge);
			
			// Destroy is deferred to the end of the frame, so removing a child here does not
			// disturb the loop over transform.
			if (currentChallenge.transform.position.x < -15f)
				Destroy(currentChallenge);
		}

	}
	void ScrollChallenge(GameObject currentChallenge)
	{
		currentChallenge.transform.position -= Vector3.right * (scrollSpeed * Time.deltaTime);		
	}

	IEnumerator GenerateRandomChallenge(){

		GameObject newChallenge1 = Instantiate(challenges1[Random.Range(0, challenges1.Length)], challengesSpawnPoint1.position, Quaternion.identity);
		newChallenge1.transform.parent=gameObject.transform;
		counter = 2f;
		// With the default frequency of 0.5, each gap between spawns is 1 / 0.5 = 2 seconds.
		yield return new WaitForSeconds(1/frequency);
		GameObject newChallenge2 = Instantiate(challenges2[Random.Range(0,challenges2.Length)],challengesSpawnPoint2.position,Quaternion.identity);
		newChallenge2.transform.parent=gameObject.transform;
		counter=2f;
		yield return new WaitForSeconds(1/frequency);
		GameObject newChallenge3 = Instantiate(challenges3[Random.Range(0,challenges3.Length)],challengesSpawnPoint3.position,Quaternion.identity);
		newChallenge3.transform.parent=gameObject.transform;
		counter=2f;
		yield return new WaitForSeconds(1/frequency);
		GameObject newChallenge4 = Instantiate(challenges4[Random.Range(0,challenges4.Length)],challengesSpawnPoint4.position,Quaternion.identity);
		newChallenge4.transform.parent=gameObject.transform;
		counter=2f;

		yield return new WaitForSeconds(1/frequency);
		// Each wait drains the counter by 1, so holding it at 2 until here stops a new cycle from
		// overlapping this one.
		counter=1f;
	}
}
