/*
 * Spawns currency from a pool over time. Spawn starts a coroutine that waits initDelay, then for
 * each item takes a pooled Currency under this transform and scatters it within randomDeltaMax of
 * the spawner. It then turns the spawner's forward by a random rotation up to randomAddRotMax and
 * launches the item at a random speed, waiting spawnDelay between items.
 */
using System.Collections;
using System.Collections.Generic;
using OHM.UnityToolkit;
using OHM.UnityToolkit.Pooling;
using UnityEngine;
using UnityEngine.Serialization;

public class CurrencySpawner : MonoBehaviour
{
    [SerializeField]
    float minSpeed;
    [SerializeField]
    float maxSpeed;

    [SerializeField]
    float initDelay;
    [SerializeField]
    float spawnDelay;

    [SerializeField]
    Vector3 randomDeltaMax;
    [SerializeField]
    Vector3 randomAddRotMax;
    
    public void Spawn(CoreDef coreDef, int count)
    {
        StartCoroutine(SpawnRoutine(coreDef, count));
    }
    
    IEnumerator SpawnRoutine(CoreDef def, int count)
    {
        // wait init Delay
        yield return new WaitForSeconds(initDelay);
        
        // A count of zero or less spawns nothing, though initDelay still passes first.
        for (int i = 0; i < count; i++)
        {
            // Spawn Currency
            Currency c = PoolsManager.InstantiatePrefab<Currency>(def.currencyPrefab, transform, Vector3.zero, default(Quaternion), false);
            c.transform.localPosition = new Vector3(
                Random.Range(-randomDeltaMax.x, randomDeltaMax.x), 
                Random.Range(-randomDeltaMax.y, randomDeltaMax.y), 
                Random.Range(-randomDeltaMax.z, randomDeltaMax.z)
            );
            c.gameObject.SetActive(true);
            
            // Set Direction
            Vector3 direction = transform.forward;
            Quaternion rand = Quaternion.Euler(
                Random.Range(-randomAddRotMax.x, randomAddRotMax.x), 
                Random.Range(-randomAddRotMax.y, randomAddRotMax.y), 
                Random.Range(-randomAddRotMax.z, randomAddRotMax.z)
                );
            // The rotation turns the world-space forward vector, so its angles turn about world
            // axes, not the spawner's own.
            direction = rand * direction;
            
            c.Spawn(direction, Random.Range(minSpeed, maxSpeed));

            yield return new WaitForSeconds(spawnDelay);
        }
    }
}
