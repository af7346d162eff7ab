/*
 * Hands out a random route through this object's child transforms for a follower. Start picks one
 * variant at random and resets it, and each GetNextPoint call forwards to that variant.
 */
using UnityEngine;

/*
* Singleton for WayPoints in game.
*/

public class Waypoints : MonoBehaviour
{
	[System.Serializable]
    public class Variants
    {
        int m_countNext;
        int m_maxWayPoints;
        public int randomMinWayPoints = 3;
        public int randomMaxWayPoints = 8;
        Transform lastWayPoint;
        Transform m_transform;
        /// <summary>
        /// This must run before GetNextPoint, which reads the children of the given transform.
        /// </summary>
        public void Start(Transform myTransform)
        {
            m_transform = myTransform;
        }
        public void Reset()
        {
            m_countNext = 0;
            // The integer overload excludes the maximum, so the defaults give 3 to 7 points.
            m_maxWayPoints = Random.Range(randomMinWayPoints, randomMaxWayPoints);
        }
        public int GetCountPoints()
        {
            return m_maxWayPoints;
        }
        public Transform GetNextPoint(Transform target)
        {
            // Counting happens at each pick, so with a maximum of 3 the call after the third pick
            // returns null.
            if (m_countNext >= m_maxWayPoints)
            {
                return null;
            }
            if (lastWayPoint)
            {
                // The point advances only once the target is within 1 unit, and the new random
                // child may repeat the last one.
                if (Vector3.Distance(target.position, lastWayPoint.position) <= 1)
                {
                    m_countNext++;
                    lastWayPoint = m_transform.GetChild(Random.Range(0, m_transform.childCount));
                }
            }
            else
            {
                m_countNext++;
                lastWayPoint = m_transform.GetChild(Random.Range(0, m_transform.childCount));
            }
            return lastWayPoint;
        }
    }
    public Variants[] variants;
    int indexCurrentCariants;
    public static Waypoints instance;
    public void Awake()
    {
        instance = this;
    }
    public void Start()
    {
        foreach (var item in variants)
        {
            item.Start(transform);
        }
        indexCurrentCariants = Random.Range(0, variants.Length);
        variants[indexCurrentCariants].Reset();
    }
    public Transform GetNextPoint(Transform target)
    {
        return variants[indexCurrentCariants].GetNextPoint(target);
    }
    public int GetCountPoints()
    {
        return variants[indexCurrentCariants].GetCountPoints();
    }
    public void Reset()
    {
        variants[indexCurrentCariants].Reset();
    }
}
