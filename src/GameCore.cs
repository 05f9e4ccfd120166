using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The body at the centre of the play area: the blobs hold it up and the keys spread over its
/// spawn spots.
/// </summary>
public class GameCore : MonoBehaviour
{
    private readonly Dictionary<Transform, int> placements = new Dictionary<Transform, int>();

    /// <summary>
    /// The spot used least so far, the first of them on a tie; it then counts as used once more.
    /// </summary>
    public Transform GetBalancedPlacement(List<Transform> spots)
    {
        Transform spot = spots.OrderBy(x => placements.TryGetValue(x, out int used) ? used : 0).First();
        placements[spot] = placements.TryGetValue(spot, out int count) ? count + 1 : 1;
        return spot;
    }
}
