/*
 * JSON shapes for plate presets; each PlateJson lists resource names of its prefab variants.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

[Serializable]
public class PlatesJson
{
    public List<PlateJson> Plates = new List<PlateJson>();
}

[Serializable]
public class PlateJson
{
    public List<string> Variants = new List<string>();
}
