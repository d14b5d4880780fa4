/*
 * Runs a chunk that stays locked until its blocking objects are gone. BeginCol spawns the blocking
 * objects once and rolls the captain, and Begin marks the fight as started and locks enemies in
 * the camera. Each time actAfterBegin runs, it drops destroyed blocking objects and ends the chunk
 * once none remain. Meanwhile waves restart on the spawn points each time they are cleared, with
 * no wave limit, so enemies keep coming while any blocking object survives.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Com.LuisPedroFonseca.ProCamera2D;

public class BlockChunk : Chunk
{
    [Header("Punto de camara en batalla")]
    public ProCamera2DTriggerInfluence influence;
    public SceneObject spawnBlockingObject;
    private float demora;
    private int sequenceInd;
    /// <summary>
    /// Blocking objects spawned by BeginCol; a non-empty list is what stops BeginCol from spawning
    /// again.
    /// </summary>
    private List<GameObject> blockingObjects = new List<GameObject>();

    #region DEBUG CODE

    void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
        Gizmos.color = Color.magenta;
        if (iniPoint != null)
        {
            Gizmos.DrawWireSphere(iniPoint.position, 1f);
        }
        if (finPoint != null)
        {
            Gizmos.DrawWireSphere(finPoint.position, 1f);
        }
    }

    #endregion

    public override void Begin()
    {
        if (beginSpawn || endSpawn)
            return;
        beginSpawn = true;
        endSpawn = false;
        //calcular la aparicion de un gokhanbln (probabilidad)
        calcCapSyveren();
        //si en la batalla habian spawns
        if (spawnPoints.Count > 0)
        {
            //se indica que hay enemigos
            GameManager.gManager.enemiesAlerted = true;
            GameManager.gManager.camara.gameObject.GetComponent<CameraManager>().encloseEnemies = true;
            //setear el multiplicador de los spawnPoints
            foreach (var sp in spawnPoints)
            {
                sp.multiplier = multiplier;
            }
        }
        else
        {
            beginSpawn = false;
            endSpawn = true;
            //liberar la camara
            GameManager.gManager.camara.FollowHorizontal = true;
            influence.gameObject.SetActive(false);
        }
    }

    public override void BeginCol()
    {
        if (beginSpawn || endSpawn)
            return;

        // The blocking objects spawn once.
        if (blockingObjects.Count > 0)
            return;

        //calcular la aparicion de un gokhanbln (probabilidad)
        calcCapSyveren();
        //Generar un objeto de tipo blockingObject
        blockingObjects = spawnBlockingObject.spawnEnemies();
        //setear el multiplicador de los spawnPoints
        foreach (var sp in spawnPoints)
        {
            sp.multiplier = multiplier;
        }
        // Leaves beginSpawn false, so the Begin guard still lets the fight start after the
        // blocking objects exist.
        beginSpawn = false;
    }

    public override void actAfterBegin()
    {
        bool finish = true;
        int localEnemiesCount = 0;
        //recoger los objetos que esten null
        for (int j = 0; j < blockingObjects.Count; j++)
        {
            // Unity's == null is true for destroyed objects, so this drops blocking objects killed
            // since the last call.
            if (blockingObjects[j] == null)
                blockingObjects.RemoveAt(j);
        }

        //preguntar si no hay objetos
        if (blockingObjects.Count == 0)
        {
            // With none left the chunk finishes and frees the camera; this also happens if the
            // list is still empty when this runs.
            beginSpawn = false;
            endSpawn = true;
            //liberar la camara
            GameManager.gManager.camara.FollowHorizontal = true;
            influence.gameObject.SetActive(false);
            GameManager.gManager.camara.gameObject.GetComponent<CameraManager>().encloseEnemies = false;
        }

        foreach (var sp in spawnPoints)
        {
            if (!sp.isFinish() || sp.areEnemiesAlive())
                finish = false;
            localEnemiesCount += sp.enemyCount;
        }

        //pausar los spawns si se alcanzo el limite de enemigos
        foreach (var sp in spawnPoints)
        {
            sp.pause(localEnemiesCount >= GameManager.gManager.enemiesLimit);
        }
        if (localEnemiesCount >= GameManager.gManager.enemiesLimit)
            return;
        if (finish)
        {
            demora += Time.deltaTime;
            if (demora < 1)
                return;
            // No wave limit here: after each cleared wave and the one-second delay a new wave
            // starts while blocking objects remain, and sequenceInd only serves to match
            // waveAppeareance.
            if (blockingObjects.Count != 0)
            {
                int indexSyveren = -1;
                if (waveAppeareance == sequenceInd && probCapSyveren)
                {
                    indexSyveren = UnityEngine.Random.Range(0, spawnPoints.Count);
                }
                for (int i = 0; i < spawnPoints.Count; i++)
                {
                    var sp = spawnPoints[i];
                    sp.Begin(indexSyveren == i, chunkID);
                }
                sequenceInd++;
                demora = 0;
            }
        }
    }
}
