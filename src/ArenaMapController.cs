/*
 * Runs an arena zone that starts when a collider on the player layer enters its trigger. Starting
 * disables the trigger, builds the enemy list and runs two coroutines tagged with this instance's
 * ID. On the master client, one coroutine spawns a unit at a random spawn point every 2 to 5
 * seconds. The other counts seconds until bossTime, then stops the spawn loop, shows the boss
 * warning locally and by RPC to the other players, and spawns one boss five seconds later. Reset
 * re-enables the trigger and kills both coroutines through that shared tag.
 */
using UnityEngine;
using System.Collections.Generic;
using MovementEffects;

public class ArenaMapController : Zone
{
    public Transform[] spawnPoints;

    IEnumerator<float> gameLoop;
    bool started;
    Collider2D _collider;

    /// <summary>
    /// Number of one-second master-client ticks before the boss spawns, so 180 ticks is three
    /// minutes spent as master.
    /// </summary>
    const int bossTime = 180;

    protected override void Setup()
    {
        _collider = GetComponent<Collider2D>();
    }

    public override void Reset()
    {
        base.Reset();
        _collider.enabled = true;
        // StartArena runs both coroutines under this instance-ID tag, so killing by the tag stops
        // both the spawn loop and the boss timer.
        Timing.KillCoroutines(GetInstanceID().ToString());
    }

    public void StartArena()
    {
        started = true;
        // With the collider off, no more trigger events arrive while the arena runs, and the
        // started flag guards against a second start.
        _collider.enabled = false;
        GenerateEnemyList();

        gameLoop = Timing.RunCoroutine(_ArenaLoop(), GetInstanceID().ToString());
        Timing.RunCoroutine(_BossWait(), GetInstanceID().ToString());
    }

    IEnumerator<float> _ArenaLoop()
    {
        // The master check repeats on every pass, so a client that becomes master begins spawning
        // on its next pass; until then it polls every 5 seconds.
        while (true)
        {
            if (PhotonNetwork.isMasterClient)
            {
                yield return Timing.WaitForSeconds(Random.Range(2, 6));
                SpawnUnits();
            }
            else
                yield return Timing.WaitForSeconds(5f);
        }
    }

    IEnumerator<float> _BossWait()
    {
        // timer advances only on master ticks and stays unchanged while this client is not master.
        int timer = 0;

        while (true)
        {
            if (PhotonNetwork.isMasterClient)
            {
                yield return Timing.WaitForSeconds(1f);
                timer++;

                if (timer >= bossTime)
                {
                    // The spawn loop is stopped before the warning, so no regular units spawn
                    // during the five-second boss wait.
                    Timing.KillCoroutines(gameLoop);

                    GameController.instance.hud.message.Show(Definitions.kImminentBoss, true);
                    if (!PhotonNetwork.offlineMode)
                        photonView.RPC("RpcShowBossMessage", PhotonTargets.Others);
                    
                    yield return Timing.WaitForSeconds(5f);
                    SpawnBoss();
                    // break ends the coroutine, so each StartArena spawns only one boss.
                    break;
                }
            }
            else
                yield return Timing.WaitForSeconds(5f);
        }
    }

    public override void StartedReset()
    {
        // Clearing started lets the next player entry start the arena again; the collider itself
        // is re-enabled by Reset, not here.
        started = false;
    }

    [PunRPC]
	void RpcShowBossMessage()
	{
		GameController.instance.hud.message.Show(Definitions.kImminentBoss, true);
	}

    void SpawnUnits()
    {
        // Random.Range with int arguments excludes the maximum, so the index stays inside
        // spawnPoints; the point's localPosition x and y go to AddEnemy.
        Vector3 spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Length)].localPosition;
        AddEnemy(spawnPoint.x, spawnPoint.y);
    }

    void SpawnBoss()
    {
        Vector3 spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Length)].localPosition;
        AddEnemy(spawnPoint.x, spawnPoint.y, enemyList.boss[Random.Range(0, enemyList.boss.Length)]);
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.layer == Definitions.kPlayerLayer)
        {
            if (!started)
                StartArena();
        }
    }
}
