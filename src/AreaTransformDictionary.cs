/*
 * The point the camera moves to for each area (MapSelect.AreaTransform), kept by Odin's serializer
 * like the other dictionaries of MapSelect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AreaTransformDictionary : Dictionary<Area, Transform>
{
}
