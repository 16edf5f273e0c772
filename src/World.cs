using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "World")]
public class World : ScriptableObject
{
    public string worldName;
    public int worldNum;

    // The number of won deals that unlocks the next world.
    public int completedDealsToUnlockNext = 2;

    public DealTutorialObject tutorialObject;
    public List<DealObject> dealList = new List<DealObject>();
}
