/*
 * Holds a market resources level that IncreseMarketResourcesLevel raises by the given amount.
 */
using UnityEngine;

public class ResourseController : MonoBehaviour
{
    public int marketResourcesLevel;

    public void IncreseMarketResourcesLevel(int amount)
    {
        marketResourcesLevel += amount;
    }
}
