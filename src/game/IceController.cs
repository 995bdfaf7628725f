/*
 * Every freezeInterval seconds, spawns an ice prefab over one random object tagged "can_freeze",
 * starting with one right away. The tagged set is gathered once in Start, and inactive members are
 * dropped as they are picked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace game
{
public class IceController : MonoBehaviour {

    [SerializeField] private GameObject IcePrefab;

    private List<GameObject> freezableObjects;

    public int freezeInterval = 5;


    void Start()
    {
        freezableObjects = new List<GameObject>(GameObject.FindGameObjectsWithTag("can_freeze"));
        StartCoroutine(FreezeCycle());
    }

    IEnumerator FreezeCycle()
    {
        while (true)
        {
            FreezeRandomObject();
            yield return new WaitForSeconds(freezeInterval);
        }
    }

    void FreezeRandomObject()
    {
        if (freezableObjects.Count == 0)
            return;
        
        var randomIndex = Random.Range(0, freezableObjects.Count);
        var obj = freezableObjects[randomIndex];
        if (!obj.activeSelf)
        {
            // Dropping and retrying ends because the list shrinks each time; once it is empty, the
            // early return stops the recursion.
            freezableObjects.Remove(obj);
            FreezeRandomObject();
            return;
        }
        var objPos = obj.transform.position;
        // The ice sits one unit lower on z than the object it covers.
        objPos.z--;
        var ice = GameObject.Instantiate(IcePrefab);
        ice.transform.position = objPos;
    }
}
}
