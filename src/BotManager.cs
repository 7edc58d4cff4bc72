/*
 * Answers nearest-object queries for bots. Each search fetches every object with a tag at call
 * time and keeps the one with the smallest squared distance from the given point. The town, item
 * and player searches each store the fetched array in a field that is only overwritten. A separate
 * downward raycast finds ground height for landing points.
 */
using UnityEngine;

public class BotManager : MonoBehaviour
{   
    private GameObject[] towns;
    private GameObject[] items;
    private GameObject[] players;

    public GameObject FindClosestTown(Vector3 fromPosition)
    {
        towns = GameObject.FindGameObjectsWithTag("Town");

        GameObject closestTown = null;

        float bestCost = Mathf.Infinity;

        foreach (GameObject town in towns)
        {
            Vector3 directionToTarget = town.transform.position - fromPosition;
            float distanceSquared = directionToTarget.sqrMagnitude;

            // Squared distance keeps the same order as true distance without a square root, and
            // the strict comparison keeps the first of equally close objects.
            if (distanceSquared < bestCost)
            {
                closestTown = town;
                bestCost = distanceSquared;
            }
        }

        return closestTown;
    }

    /// <summary>
    /// Same search as FindClosestTown, but it returns the winner's position.
    /// </summary>
    public Vector3 FindClosestTownPosition(Vector3 fromPosition)
    {
        towns = GameObject.FindGameObjectsWithTag("Town");

        GameObject closestTown = null;

        float bestCost = Mathf.Infinity;

        foreach (GameObject town in towns)
        {
            Vector3 directionToTarget = town.transform.position - fromPosition;
            float distanceSquared = directionToTarget.sqrMagnitude;

            if (distanceSquared < bestCost)
            {
                closestTown = town;
                bestCost = distanceSquared;
            }
        }
        
        return closestTown.transform.position;
    }

    /// <summary>
    /// Returns null when no objects tagged Item exist, and BotControllerOptimized then searches
    /// again 20 frames later.
    /// </summary>
    public GameObject FindClosestItem(Vector3 fromPosition)
    {
        items = GameObject.FindGameObjectsWithTag("Item");

        GameObject closestItem = null;

        float bestCost = Mathf.Infinity;

        foreach (GameObject item in items)
        {
            Vector3 directionToTarget = item.transform.position - fromPosition;
            float distanceSquared = directionToTarget.sqrMagnitude;

            if (distanceSquared < bestCost)
            {
                closestItem = item;
                bestCost = distanceSquared;
            }
        }

        return closestItem;
    }

    /// <summary>
    /// Returns fromPosition when no Item-tagged objects exist.
    /// </summary>
    public Vector3 FindClosestItemPosition(Vector3 fromPosition)
    {
        items = GameObject.FindGameObjectsWithTag("Item");

        GameObject closestItem = null;

        float bestCost = Mathf.Infinity;

        foreach (GameObject item in items)
        {
            Vector3 directionToTarget = item.transform.position - fromPosition;
            float distanceSquared = directionToTarget.sqrMagnitude;

            if (distanceSquared < bestCost)
            {
                closestItem = item;
                bestCost = distanceSquared;
            }
        }

        return closestItem != null ? closestItem.transform.position : fromPosition;
    }
    
    /// <summary>
    /// Skips the caller's own object so a bot never targets itself, and returns null when the
    /// caller is the only tagged player.
    /// </summary>
    public GameObject FindClosestPlayer(GameObject me, Vector3 fromPosition)
    {
        players = GameObject.FindGameObjectsWithTag("Player");

        GameObject closestPlayer = null;

        float bestCost = Mathf.Infinity;

        foreach (GameObject player in players)
        {
            Vector3 directionToTarget = player.transform.position - fromPosition;
            float distanceSquared = directionToTarget.sqrMagnitude;

            if (distanceSquared < bestCost && player != me)
            {
                closestPlayer = player;
                bestCost = distanceSquared;
            }
        }

        return closestPlayer;
    }

    /// <summary>
    /// Casts straight down from height 1000 above the x/z point with no length limit and returns
    /// the first hit's height, or 0 when nothing is hit. Ground above 1000 is not found because the
    /// ray starts below it.
    /// </summary>
    public float GetLandingHeightPosition(Vector3 position)
    {
        RaycastHit raycastHit;

        if (Physics.Raycast(new Vector3(position.x, 1000, position.z), -Vector3.up, out raycastHit, Mathf.Infinity))
        {
            return raycastHit.point.y;
        }
        else
        {
            return 0;
        }
    }
}
