using UnityEngine;

public class ItemManager : MonoBehaviour
{
    public Item[] items;
    public Item[] rareItems;

    void Start()
    {
        Generate();
    }

    /// <summary>
    /// Drops loot at every active "Item Spawn Point". Each point rolls once to choose between the
    /// rare and normal pools.
    /// </summary>
    public void Generate()
    {
        GameObject[] itemSpawnPoints = GameObject.FindGameObjectsWithTag("Item Spawn Point");
        foreach (var itemSpawnPoint in itemSpawnPoints)
        {
            // Random.value is above 0.6 about 40% of the time, so roughly 4 in 10 points get rare
            // items.
            if(Random.value > 0.6f)
            {
                // The bound is re-rolled on every check as 1 or 2. So one item always spawns, and
                // a second spawns half the time.
                for (int i = 0; i < Random.Range(1, 3); i++) //randomize item count
                {
                    // rareItems must be non-empty, or this index is out of range.
                    GameObject item = rareItems[Random.Range(0, rareItems.Length)].gameObject; //randomize a item
                    // The item is scattered up to 0.5 on x and z, at the spawn point's own height.
                    Vector3 randomPoint = new Vector3(itemSpawnPoint.transform.position.x + Random.Range(-0.5f, 0.5f), itemSpawnPoint.transform.position.y, itemSpawnPoint.transform.position.z + Random.Range(-0.5f, 0.5f)); //randomize item position
                    GameObject spawnedItem = Instantiate(item, randomPoint, itemSpawnPoint.transform.rotation); //spawn the item in the position with a random rotation
                    // The integer Range gives a turn of -180..179 degrees about y.
                    spawnedItem.transform.Rotate(0, Random.Range(-180, 180), 0);
                }
            }
            else
            {
                for (int i = 0; i < Random.Range(1, 3); i++) //randomize item count
                {
                    // items must be non-empty, or this index is out of range.
                    GameObject item = items[Random.Range(0, items.Length)].gameObject; //randomize a item
                    Vector3 randomPoint = new Vector3(itemSpawnPoint.transform.position.x + Random.Range(-0.5f, 0.5f), itemSpawnPoint.transform.position.y, itemSpawnPoint.transform.position.z + Random.Range(-0.5f, 0.5f)); //randomize item position
                    GameObject spawnedItem = Instantiate(item, randomPoint, itemSpawnPoint.transform.rotation); //spawn the item in the position with a random rotation
                    spawnedItem.transform.Rotate(0, Random.Range(-180, 180), 0);
                }
            }
            
        }
    }
}
