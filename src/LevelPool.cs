/*
 * Serialized settings for building a level from chunk prefabs. Each zone has chunk, connection and
 * final-chunk sets for the main path and for optional upper and lower routes, plus zone-change
 * rules and parallax prefabs. Background prefabs and a parallax offset are shared by all zones.
 * The class holds data only; there is no logic here.
 */
using UnityEngine;

public class LevelPool : ScriptableObject
{

    public Zone[] zones;
    public GameObject background;
    public GameObject parallaxBackground;
    public Vector2 parallaxBackOffset;

    [System.Serializable]
    public class Zone
    {
        public bool hasUpperZone;
        public bool hasLowerZone;
        public GameObject[] chuncks;
        public GameObject[] UpperChunks;
        public GameObject[] UpperConnections;
        public GameObject[] LowerChunks;
        public GameObject[] LowerConnections;
        public GameObject finalChunk;
        public GameObject finalChunkUp;
        public GameObject finalChunkDown;
        public bool canChangeZone;
        public int changeZoneMin;
        public int changeZoneMax;
        public float maxSpecialChunks = 2;
        public ZoneChanger[] zoneChangers;
        public GameObject[] paralaxObjects;
    }

    [System.Serializable]
    public struct ParalaxObject
    {
        public GameObject gameObject;
        public float damping;
        public bool repeatOnX;
        public bool repeatOnY;
    }

    [System.Serializable]
    public struct ZoneChanger
    {
        public GameObject chunk;
        public int chunkRequired;
        public int newZone;
    }

}
