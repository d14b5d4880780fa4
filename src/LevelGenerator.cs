/*
 * Holds a seed and reseeds Unity's global Random with it when constructed.
 */
using UnityEngine;

public class LevelGenerator {

	public int seed;

	public LevelGenerator(int seed){
		this.seed = seed;
		Random.seed = seed;
	}

	public void StartGenerating(int seed){

	}
}
