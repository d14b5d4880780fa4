/*
 * Holds a set of enemy spawn points, each pointing by index into an EnemiesDatabase, and spawns
 * enemies from them either all at once through spawnEnemies or one at a time through Begin
 * followed by repeated UpdateSequential calls. Spawned objects are configured by SendMessage:
 * flip, sorting order, initial action, and whether they may detect the player. addObject,
 * removeObject and the change methods keep spawner objects, their names and preview sprites in
 * step with the array, and Awake removes those preview sprites when the object starts. lvl adds up
 * the levels of the selected enemies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SceneObject : MonoBehaviour
{
    /// <summary>
    /// Drawn as a green line half this length, centred on the object; e.g. 8 spans -2 to +2.
    /// </summary>
    public int width;

    public EnemiesDatabase database;
    public bool drawOnScreen;
    [Serializable]
    public struct StructObj
    {
        public Transform spawner;
        public SpriteRenderer sprite;
        public bool flipped;
        public bool changeLayerOrder;
        public int layer;
        public bool prevFlipped;
        public bool ignorePlayer;
        public int selectedAction;
        public int prevAction;
        public int selectedEnemy;
        public int prevSelectedEnemy;
    }
    /// <summary>
    /// Sum of enemyLvl over all entries, 0 when empty, recomputed on each read.
    /// </summary>
    public int lvl
    {
        get
        {
            int total = 0;

            foreach (StructObj a in objects)
            {
                total += database.enemyTypes[a.selectedEnemy].enemyLvl;
            }

            return total;
        }
    }

    public StructObj[] objects = new StructObj[0];

    private void OnDrawGizmos()
    {
        if (!drawOnScreen)
            return;

        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, 0.5f);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position + new Vector3(-0.25f*width, 0), transform.position + new Vector3(0.25f*width, 0));
    }

    /// <summary>
    /// Preview sprites are removed at runtime; Destroy takes effect at the end of the frame.
    /// </summary>
    private void Awake()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            if (objects[i].spawner.GetComponent<SpriteRenderer>() != null)
                Destroy(objects[i].spawner.GetComponent<SpriteRenderer>());
            if (objects[i].sprite != null)
                Destroy(objects[i].sprite);
        }
    }

    /// <summary>
    /// Sequential spawn state: whether a sequence is running, the time since the last spawn, and
    /// the next index.
    /// </summary>
    private bool begin;
    public float waitTime;
    private float deltaTime;
    private int actualSpawn;

    public int multiplier = 1;

    public GameObject UpdateSequential()
    {
        if (begin)
        {
            GameObject temp = null;
            // The surplus over waitTime carries over, e.g. waitTime 0.5 with 0.6 accumulated
            // spawns one and keeps 0.1; at most one enemy spawns per call.
            deltaTime += Time.deltaTime;
            if (deltaTime >= waitTime)
            {
                deltaTime -= waitTime;
                temp = Instantiate(getEnemy(objects[actualSpawn].selectedEnemy), objects[actualSpawn].spawner.position, Quaternion.identity);

                // Flip and toOrder are sent without DontRequireReceiver, so Unity logs an error if
                // the enemy has no such method.
                if (objects[actualSpawn].flipped)
                    temp.SendMessage("Flip");

                if (objects[actualSpawn].changeLayerOrder)
                    temp.SendMessage("toOrder", objects[actualSpawn].layer);

                temp.SendMessage("CanDetectEnemy", !objects[actualSpawn].ignorePlayer, SendMessageOptions.DontRequireReceiver);

                actualSpawn++;
                // After the last entry the state resets, so Begin can start the sequence again
                // from index 0.
                if (actualSpawn >= objects.Length)
                {
                    actualSpawn = 0;                    
                    deltaTime = 0;
                    begin = false;
                }
            }
            return temp;
        }
        return null;
    }

    public bool isUpdating()
    {
        return begin;
    }

    public GameObject getEnemy(int enemy)
    {
        return database.getEnemy(enemy, multiplier);
    }

    public void Begin()
    {
        // An empty array never starts a sequence, because UpdateSequential would index into it.
        if (objects.Length > 0)
        {
            begin = true;
        }
    }

    public List<GameObject> spawnEnemies()
    {
        GameObject[] temp = new GameObject[objects.Length];

        for (int i = 0; i < objects.Length; i++)
        {
            temp[i] = Instantiate(getEnemy(objects[i].selectedEnemy), objects[i].spawner.position, Quaternion.identity);
            if (objects[i].flipped)
                temp[i].SendMessage("Flip");

            if (objects[i].changeLayerOrder)
                temp[i].SendMessage("toOrder", objects[i].layer);

            // Action and detection are set only when there is no GameManager or enemies are not
            // alerted.
            if (GameManager.gManager == null || !GameManager.gManager.enemiesAlerted)
            {
                temp[i].SendMessage("SetAction", objects[i].selectedAction, SendMessageOptions.DontRequireReceiver);
                temp[i].SendMessage("CanDetectEnemy", !objects[i].ignorePlayer, SendMessageOptions.DontRequireReceiver);
            }
        }

        return new List<GameObject>(temp);
    }
    
    /// <summary>
    /// Re-sends entry i's detection flag to an object that is already spawned.
    /// </summary>
    public void sendMessageDetectEnemy(int i, GameObject o)
    {
        o.SendMessage("CanDetectEnemy", !objects[i].ignorePlayer, SendMessageOptions.DontRequireReceiver);
    }

    public void addObject()
    {
        // Grows the array by one and copies the old entries; the new entry has enemy 0 and action
        // 0, which is why the name uses enemyTypes[0].
        StructObj[] stTemp = objects;

        objects = new StructObj[stTemp.Length + 1];
        for (int i = 0; i < (objects.Length - 1); i++)
        {
            objects[i] = stTemp[i];
        }

        objects[stTemp.Length] = new StructObj();
        // The spawner is a new child placed at this object, with a preview sprite on the Enemies
        // sorting layer.
        objects[stTemp.Length].spawner = new GameObject().transform;
        objects[stTemp.Length].spawner.SetParent(this.transform);
        objects[stTemp.Length].spawner.transform.position = transform.position;
        objects[stTemp.Length].spawner.gameObject.name = "Sp" + stTemp.Length + " [" + database.enemyTypes[0].enemyName + "]";
        objects[stTemp.Length].sprite = objects[stTemp.Length].spawner.gameObject.AddComponent<SpriteRenderer>();
        objects[stTemp.Length].sprite.sprite = database.getPreview(objects[stTemp.Length].selectedEnemy, objects[stTemp.Length].selectedAction);
        objects[stTemp.Length].sprite.sortingLayerName = "Enemies";
    }

    public void changeLayer(int ind)
    {
        objects[ind].sprite.sortingOrder = objects[ind].layer;
    }

    public void changeFlip(int ind)
    {
        // Mirrors the spawner by negating its x scale on every call, whatever flipped holds.
        objects[ind].spawner.localScale = new Vector3(-objects[ind].spawner.localScale.x, objects[ind].spawner.localScale.y, objects[ind].spawner.localScale.z);
        objects[ind].prevFlipped = objects[ind].flipped;
    }

    public void changeAction(int ind)
    {
        objects[ind].spawner.gameObject.name = "Sp" + ind + " [" + database.enemyTypes[objects[ind].selectedEnemy].enemyName + "]";
        // Keeps the action inside the enemy's action list; e.g. 5 with three actions becomes 2.
        objects[ind].selectedAction = Mathf.Clamp(objects[ind].selectedAction, 0, database.enemyTypes[objects[ind].selectedEnemy].actions.Length-1);
        objects[ind].sprite.sprite = database.getPreview(objects[ind].selectedEnemy, objects[ind].selectedAction);
        objects[ind].prevSelectedEnemy = objects[ind].selectedEnemy;
        objects[ind].prevAction = objects[ind].selectedAction;
    }

    public void removeObject()
    {
        // Removes the last entry and destroys its spawner; does nothing when the array is empty.
        if (objects.Length > 0)
        {
            if (objects[objects.Length - 1].spawner != null)
                DestroyImmediate(objects[objects.Length - 1].spawner.gameObject);

            StructObj[] stTemp = objects;

            objects = new StructObj[stTemp.Length - 1];

            for (int i = 0; i < objects.Length; i++)
            {
                objects[i] = stTemp[i];
            }
        }
    }

    public GameObject spawnCap(GameObject g)
    {
        // When the database has a special prefab, it is spawned at g's position and g is
        // destroyed; otherwise g is returned unchanged.
        GameObject temp = database.getSpecialSyveren();

        if (temp != null)
        {
            GameObject t2 = Instantiate(temp, g.transform.position, Quaternion.identity);
            Destroy(g);
            return t2;
        }
        else
        {
            return g;
        }
    }
}
