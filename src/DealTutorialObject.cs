/*
 * A subtype of DealObject with nothing added; a deal of this type sets GameHandler's
 * tutorialSequence.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "DealTutorialObject")]
public class DealTutorialObject : DealObject
{
}
