/*
 * Runs a camera-locked battle: the first trigger influence found among the children is set to
 * message Begin to this chunk. Begin primes the spawn points and locks enemies inside the camera,
 * and Update then drives actAfterBegin every frame. Waves start one after another, each only once
 * every spawn point is finished with no enemy alive. The chunk ends after numberOfBattles waves
 * have been started and cleared. The inherited beginSpawn and endSpawn flags carry the state:
 * neither set means waiting, beginSpawn means fighting, endSpawn means done.
 */
using System;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class BattleChunk : Chunk
{
    [Header("Punto de camara en batalla")]
    public ProCamera2DTriggerInfluence influence;
    public int numberOfBattles;
    private float demora;
    /// <summary>
    /// Index of the next wave to start; compared with waveAppeareance to place the captain and with
    /// numberOfBattles to end the chunk.
    /// </summary>
    private int sequenceInd;
    //Signal
    public Signal signal;

    public override void Start()
    {
        base.Start();

        // Searches children, then each child's children, and stops at the first
        // ProCamera2DTriggerInfluence found; if none exists, influence keeps its Inspector value.
        for (int i = 0; i < this.transform.childCount; i++)
        {
            ProCamera2DTriggerInfluence pi = this.transform.GetChild(i).GetComponent<ProCamera2DTriggerInfluence>();
            if (pi != null)
            {
                influence = pi;
                pi.receiverObject = this.gameObject;
                pi.message = "Begin";
                return;
            }
            else
            {
                for (int j = 0; j < this.transform.GetChild(i).childCount; j++)
                {
                    pi = this.transform.GetChild(i).GetChild(j).GetComponent<ProCamera2DTriggerInfluence>();
                    if (pi != null)
                    {
                        influence = pi;
                        pi.receiverObject = this.gameObject;
                        pi.message = "Begin";
                        return;
                    }
                }
            }
        }
    }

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

    void Update()
    {
        if ((!beginSpawn) || endSpawn)
            return;
        actAfterBegin();
    }

    public void BeginCol()
    {
        GameManager.gManager.recalculatePlayerSpawn = false;
    }

    /*Punto inicial del chunk, genera los enemigos o limpia el area*/
    public void Begin()
    {
        // Re-entry guard: repeated Begin messages while fighting or after finishing do nothing.
        if (beginSpawn || endSpawn)
            return;
        beginSpawn = true;
        endSpawn = false;
        GameManager.gManager.cameraManager.clearEnemies();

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
            // With no spawn points there is nothing to fight, so the chunk goes straight to its
            // finished state and frees the camera.
            beginSpawn = false;
            endSpawn = true;
            //liberar la camara
            GameManager.gManager.camara.FollowHorizontal = true;
            influence.gameObject.SetActive(false);
        }
    }

    protected void calcCapSyveren()
    {
        // The captain's chance roll and wave index are fixed once per Begin; probCapSyveren false
        // keeps actAfterBegin from ever choosing a spawn point for him.
        if (CanSpawnCaptain)
        {
            //generador probabilidad de cap syveren dentro de los enemigos
            probCapSyveren = GameManager.gManager.probCapAppears();
            //generado de la ola de aparicion del capitan Syveren
            waveAppeareance = GameManager.gManager.getRange(0, numberOfBattles + 1);
        }
        else
        {
            probCapSyveren = false;
        }
    }

    public void actAfterBegin()
    {
        bool finish = true;
        int localEnemiesCount = 0;
        // finish stays true only if every spawn point is finished with no live enemies, and an
        // empty list leaves it true; the enemy counts are summed in the same pass.
        foreach (var sp in spawnPoints)
        {
            if (!sp.isFinish() || sp.areEnemiesAlive())
                finish = false;
            localEnemiesCount += sp.enemyCount;
        }
        //pausar los spawns si se alcanzo el limite de enemigos
        foreach (var sp in spawnPoints)
        {
            // All points pause or resume together; with enemiesLimit 10 and counts 6 and 4 they
            // all pause, and the return below also freezes the wave delay.
            sp.pause(localEnemiesCount >= GameManager.gManager.enemiesLimit);
        }
        if (localEnemiesCount >= GameManager.gManager.enemiesLimit)
            return;
        if (finish)
        {
            // Each wave change waits one second after the previous wave is cleared.
            demora += Time.deltaTime;
            if (demora < 1)
                return;
            // With numberOfBattles 3, waves start at sequenceInd 0, 1 and 2; the next cleared
            // check sees 3 and ends the chunk.
            if (sequenceInd >= numberOfBattles)
            {
                beginSpawn = false;
                endSpawn = true;
                if (signal != null)
                    signal.enabled = true;
                sequenceInd = 0;
                //liberar la camara
                GameManager.gManager.camara.FollowHorizontal = true;
                influence.gameObject.SetActive(false);
                GameManager.gManager.camara.gameObject.GetComponent<CameraManager>().encloseEnemies = false;
            }
            else
            {
                int indexSyveren = -1;
                if (waveAppeareance == sequenceInd && probCapSyveren)
                {
                    // Integer Random.Range excludes the max, so this picks an index from 0 to
                    // Count-1; every other point gets false in Begin.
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
