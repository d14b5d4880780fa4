using UnityEngine;

public class LevelGenerator {

	public int seed;

	public LevelGenerator(){
		Random.seed = seed;
	}

	public void StartGenerating(int seed){

	}
}
