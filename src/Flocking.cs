/*
 * Runs a flock of Spider boids. Start spawns them, and they sit idle until the player enters the
 * trigger and sets aggro. From then on, each Update recentres the flock object on the boids'
 * average and steers every flocking boid by adding alignment, cohesion and separation
 * accelerations. When the list has emptied, through KillRat, the flock asks nearby Summoner
 * enemies for more and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class Flocking : MonoBehaviour 
{
	public float AlignmentStrength;
	public float CohesionStrength;
	public float SeperationStrength;

	public List<Spider> Boids;
	public float flockRadius;
	public GameObject player;
	public Spider ratPrefab;
	public bool aggro;
	public Vector3 StartPosition;
	public float SummonRaidus = 5f;

	public Vector3 avgPos = Vector3.zero;
	protected Vector3 avgForward = Vector3.zero;
	
	public int numSpawn = 10;

	void Start () 
	{
		player = GameObject.FindGameObjectWithTag ("Player");
		Spawn (numSpawn);
		StartPosition = transform.position;
	}

	public void Spawn(int numSpiders)
	{
		for(int i  = 0 ; i<numSpiders ; i++)
		{
			// Offsets fall between 0 and flockRadius on x and z only, so boids spawn in one
			// quadrant beside the flock origin.
			Spider boid = Instantiate(
				ratPrefab,
				transform.position + new Vector3(
					Random.Range(0f, flockRadius),
					0,
					Random.Range(0f, flockRadius)
				),
				transform.rotation
				) as Spider;
			Boids.Add(boid);
			boid.flock = this;
			// Parenting to the flock's parent keeps boids from moving along when calculateAvg
			// repositions the flock object.
			boid.transform.parent = transform.parent;
		}
	}

	void calculateAvg(){
		//Calculate AVERAGE position and forward vector
		Vector3 avgP = Vector3.zero;
		Vector3 avgF = Vector3.zero;

		float count = 0;

		foreach(Spider boid in Boids)
		{
			avgP += boid.transform.position;
			avgF += boid.velocity;
			count++;
		}
		// Update returns before this when Boids is empty, so count is at least 1 here.
		avgP *= (1 / count);
		avgF *= (1 / count);
		transform.position = avgP;

		if(aggro){
			// While aggro, separation strength equals the flock's distance from the player, and
			// the cohesion target becomes the player.
			SeperationStrength = (avgP-player.transform.position).magnitude;
			avgPos = player.transform.position;
		}
		else{	
			avgPos = avgP;
		}

		avgForward = avgF;
	}
	
	Vector3 calcAlignmentAcceleration(Spider boid)
	{
		//Try to match the direction of the flock
		Vector3 retval = avgForward;
		// Average velocity is expressed as a fraction of maxSpeed and capped at length 1: with an
		// average of (6,0,0) and maxSpeed 3 it becomes (2,0,0), then (1,0,0).
		retval *= 1 / boid.maxSpeed;
		if (retval.magnitude > 1)
			retval.Normalize();
		
		retval *= AlignmentStrength;
		return retval;
	}
	
	Vector3 calcCohesionAcceleration(Spider boid)
	{
		//Try to get to the center of the flock
		Vector3 retval = avgPos - boid.transform.position;
		
		//closer we are the less we want to move towards the center
		float dist = retval.magnitude;
		retval.Normalize();
		// Inside flockRadius the pull scales linearly, so with radius 5 and distance 2 it is 0.4
		// times full strength.
		if (dist < flockRadius) 
			retval *= dist / flockRadius;
		
		retval *= CohesionStrength;
		return retval;
	}
	
	Vector3 calcSeperationAcceleration(Spider boid)
	{
		//try to avoid other boids
		
		Vector3 retval = Vector3.zero;
		
		foreach(Spider b in Boids)
		{
			if (b.Equals(boid))
				continue;
			
			Vector3 t = boid.transform.position - b.transform.position;
			float d = t.magnitude;
			float safeDist = boid.safeDist + b.safeDist;
			if (d < safeDist)
			{
				t.Normalize();
				// The push grows with overlap: with combined safeDist 2 and distance 0.5 it has
				// length 0.75.
				t *= (safeDist - d) / safeDist;
				retval += t;
			}
		}
		
		if (retval.magnitude > 1)
			retval.Normalize();
		
		retval *= SeperationStrength;
		
		return retval;
	}
	
	void Update () {
		if(!aggro){
			return;
		}
		if(Boids.Count == 0){
			GameObject[] enemies = GameObject.FindGameObjectsWithTag ("Enemy");
			for(int i = 0; i<enemies.Length;i++){
				// Only objects named Summoner within SummonRaidus of the spawn point are asked to
				// summon, and each gets this flock object.
				if(enemies[i].name=="Summoner"){
					if(Vector3.Distance(enemies[i].transform.position, StartPosition) < SummonRaidus)
					enemies[i].SendMessage("SummonEnemies", gameObject);
				}
			}
			Destroy(gameObject);
			return;
		}

		calculateAvg ();
		
		//From this average position and forward vector, each boid will calculate 
		//its own acceleration and apply it
		for (int i = 0; i < Boids.Count; i++)
		{
			Spider thisBoid = Boids[i];
			if(!thisBoid.flocking){
				thisBoid.Update();
			}else{
				Vector3 acceleration = calcAlignmentAcceleration(thisBoid);
				acceleration += calcCohesionAcceleration(thisBoid);
				acceleration += calcSeperationAcceleration(thisBoid);

				// Only x and z are applied, so the flock steers on the ground plane, and speed is
				// then clamped to maxSpeed.
				acceleration *= thisBoid.maxSpeed*Time.deltaTime;
				
				thisBoid.velocity.x += acceleration.x;
				thisBoid.velocity.z += acceleration.z;
				
				if(thisBoid.velocity.magnitude > thisBoid.maxSpeed)
				{
					thisBoid.velocity.Normalize();
					thisBoid.velocity *= thisBoid.maxSpeed;
				}
				
				thisBoid.Update();
			}
		}
	}

	//Called from contained rats
	public void KillRat(Spider rat){
		// The boid leaves the list before it is destroyed, so later averages never read a
		// destroyed boid.
		Boids.Remove(rat);
		Destroy(rat.gameObject);
	}

	void OnTriggerEnter(Collider other) {
		if(other.gameObject.tag == "Player"){
		//Code for when the player walks into the spiders area
			aggro = true;
		}
	}
}
