/*
 * Start moves the object under the ObjectPools object. Dispose adds this GameObject to the
 * Map.HideObjPools list keyed by its type name, creating that list on first use, and then
 * deactivates it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Label_Num : MonoBehaviour
{
    public Transform parent;

    void Start()
    {
        gameObject.transform.parent = ObjectPools.self.transform;
    }

    private List<GameObject> tempList;

    void Dispose()
    {
        if(Map.HideObjPools.TryGetValue(GetType().ToString(),out tempList))
        {
            tempList.Add(gameObject);
        }else{
            tempList = new List<GameObject>();
            tempList.Add(gameObject);
            Map.HideObjPools.Add(GetType().ToString(),tempList);
        }
        gameObject.active = false;
    }

}
