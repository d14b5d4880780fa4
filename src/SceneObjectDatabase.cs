/*
 * Catalog of scene objects grouped into named categories, each entry tagged with flag sets for
 * type, biome and place. getSceneObject filters every category's entries by shared flags, width
 * and level, then sorts the matches by level. It returns a random match from either the near-level
 * band or the five lowest levels.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneObjectDatabase : ScriptableObject
{

    public int minSceneObjectLvl;
    public int maxSceneObjectLvl;

    public List<CategoryInfo> categories = new List<CategoryInfo>();

    [System.Serializable]
    public class SceneObjectInfo
    {
        public SceneObject sceneObject;
        [EnumFlag]
        public TypeCategory typeCategory;
        [EnumFlag]
        public BiomeCategory biomeCategory;
        [EnumFlag]
        public PlaceCategory placeCategory;
    }

    [System.Serializable]
    public class CategoryInfo
    {
        public string name;
        public bool showCat;
        public int removeCat = 0;
        public List<SceneObjectInfo> sceneObjects = new List<SceneObjectInfo>();
    }

    /// <summary>
    /// Flag values are powers of two, so one field can hold several categories. The filter accepts
    /// any shared bit, so an entry tagged Ground|Air matches a request for Air.
    /// </summary>
    [System.Flags]
    public enum TypeCategory
    {
        Ground = 1,
        Air = 2,
        Ranged = 4,
        Ceiling = 8,
        Not_Syveren = 16,
        Water = 32,
        Turret = 64,
        Trap = 128,
    }

    [System.Flags]
    public enum BiomeCategory
    {
        Forest = 1,
        Jungle = 2,
        Snow = 4,
        Temple = 8
    }

    [System.Flags]
    public enum PlaceCategory
    {
        Plain = 1,
        Settlement = 2,
        Hill = 4,
        Slope = 8,
        Ambush = 16,
        InDoor = 32
    }

	public SceneObject getSceneObject (TypeCategory t, BiomeCategory b, PlaceCategory a, int w, int lvl)
	{
		List<SceneObject> objs = new List<SceneObject> ();

		int wLvl = 0;
		foreach (CategoryInfo ci in categories)
		{
			foreach (SceneObjectInfo soi in ci.sceneObjects)
			{
				// An entry passes only if it shares a bit with each of t, b and a, has width no
				// more than w, and has lvl at most 1.3 times the request, which is 13 for lvl 10.
				if((soi.typeCategory & t) != 0 && (soi.biomeCategory & b) != 0 && (soi.placeCategory & a) != 0 && soi.sceneObject.width <= w && soi.sceneObject.lvl <= lvl * 1.3f)
				{
                    // wLvl counts matches with lvl at least 0.7 times the request; after the
                    // ascending sort these are the last wLvl entries.
                    if (soi.sceneObject.lvl >= lvl * 0.7f)
                        wLvl++;
					objs.Add(soi.sceneObject);
				}
			}
		}

		// No matches return null, and a single match is returned directly without sorting or a
		// random pick.
		if (objs.Count == 0)
			return null;
		if (objs.Count == 1)
			return objs[0];

		objs.Sort (delegate(SceneObject x, SceneObject y) 
		{
			return x.lvl.CompareTo(y.lvl);		
		});

        // With lvl 10, levels 7 to 13 count toward wLvl. With more than 4 such matches it picks
        // among those wLvl; otherwise among the five lowest.
        if(wLvl > 4 )
            return objs[GameManager.gManager.getRange(objs.Count - wLvl, objs.Count)];

        return objs[GameManager.gManager.getRange (0, Mathf.Min(5, objs.Count))];
	}



}
