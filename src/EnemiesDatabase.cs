/*
 * Serialized catalog of enemy types, each with named actions and enemy prefabs tied to multiplier
 * ranges, plus a weighted list of special prefabs. getEnemy picks a random prefab whose range
 * covers a multiplier. getSpecialSyveren makes a weighted pick using the game manager's random
 * source. The name and action getters copy strings into new arrays.
 */
using UnityEngine;

public class EnemiesDatabase : ScriptableObject
{
    public DatabaseEnemyType[] enemyTypes;
    public SpecialSyveren[] specialGokhans;

    [System.Serializable]
    public class DatabaseEnemyType
    {
        public string enemyName;
        public int enemyLvl;
        public DatabaseAction[] actions;
        public DatabaseEnemy[] enemies;
    }

    [System.Serializable]
    public struct DatabaseAction
    {
        public string actions;
        public Sprite preview;
        public int numberActions;
        public Vector2 delayRange;
    }

    [System.Serializable]
    public struct DatabaseEnemy
    {
        public GameObject enemy;
        public Vector2 rangeMultiplier;
    }

    [System.Serializable]
    public class SpecialSyveren
    {
        public GameObject syveren;
        public float prob;
    }

    public GameObject getSpecialSyveren()
    {
        float total = 0;

        foreach (SpecialSyveren sg in specialGokhans)
            total += sg.prob;

        // Weighted pick by subtraction. With probs 0, 2 and 3 and rand 2.5, the remainder goes
        // 2.5, then 0.5, then -2.5, so the third entry is returned. Entries with prob 0 are never
        // returned, even when rand reaches zero on them.
        float rand = GameManager.gManager.getRange(0, total);

        for(int i=0;i<specialGokhans.Length;i++)
        {
            rand -= specialGokhans[i].prob;
            if(rand<=0 && specialGokhans[i].prob > 0)
                return specialGokhans[i].syveren;
        }

        return null;
    }

    /// <summary>
    /// Collects every prefab whose rangeMultiplier x to y includes multiplier, both ends inclusive,
    /// and grows the array by one per match. It then picks uniformly among the j matches. With
    /// ranges 0–5 and 3–10 and multiplier 4, both prefabs qualify. If none match, j stays 0 and
    /// index 0 of the initial one-slot array is returned, which holds null.
    /// </summary>
    public GameObject getEnemy(int i, int multiplier)
    {
        int j = 0;
        GameObject[] oArray = new GameObject[1];

        for (int k = 0; k < enemyTypes[i].enemies.Length; k++)
        {
            if (multiplier >= enemyTypes[i].enemies[k].rangeMultiplier.x && multiplier <= enemyTypes[i].enemies[k].rangeMultiplier.y)
            {
                j++;
                GameObject[] oArray2 = oArray;
                oArray = new GameObject[j];
                for (int l = 0; l < oArray2.Length; l++)
                {
                    oArray[l] = oArray2[l];
                }
                oArray[oArray.Length - 1] = enemyTypes[i].enemies[k].enemy;
            }
        }
        return oArray[Random.Range(0, j)];
    }

    /// <summary>
    /// Indexes directly with no range check, so type and action must be valid positions.
    /// </summary>
    public Sprite getPreview(int type, int action)
    {
        return enemyTypes[type].actions[action].preview;
    }

    public string[] GetEnemyNames()
    {
        string[] array = new string[enemyTypes.Length];
        for (int i = 0; i < enemyTypes.Length; i++)
        {
            array[i] = enemyTypes[i].enemyName;
        }
        return array;
    }

    public string[] GetEnemyActions(int type)
    {
        string[] array = new string[enemyTypes[type].actions.Length];
        for (int i = 0; i < enemyTypes[type].actions.Length; i++)
        {
            array[i] = enemyTypes[type].actions[i].actions;
        }
        return array;
    }
}
