using UnityEngine;

[CreateAssetMenu(menuName = "DealObject")]
public class DealObject : BaseDealObject
{
    // Each block type of the world comes with the numbers 1 to maxBlockNumber.
    public int maxBlockNumber = 5;
    public int normalStackCount = 3;
    public int seed;
}
