/*
 * Holds a 2D map position, which Unity's editor Reset fills from the transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class xy : MonoBehaviour
{
    public List<GameObject> childPOIs = new List<GameObject>();
    public Vector2 vector2;

    private void Reset()
    {
        vector2 = new Vector2(transform.position.x,transform.position.y);
    }
}
