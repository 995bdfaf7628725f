/*
 * An asset that holds the achievement name for one level zone.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Zone_", menuName = "LevelZone")]
public class LevelZone : ScriptableObject {

    public string achivementName;

}
