/*
 * Describes a helicopter build: a resource path and a palette index for each part id, plus a flag
 * for pollution by branches. The constructor adds every HeliPartId with an empty path and palette
 * 0, so each part id has an entry. It then overwrites five parts with their default resource
 * paths.
 */
using System.Collections.Generic;

using System.Linq;
public class Heli
{
    public Dictionary<HeliPartId, string> Parts = new Dictionary<HeliPartId, string>();
    public Dictionary<HeliPartId, int> Palletes = new Dictionary<HeliPartId, int>();
    public bool PollutedByBranches;
    
    public Heli()
    {
        System.Enum.GetNames(typeof(HeliPartId)).ToList().ForEach(obj => {
            Parts.Add(
                (HeliPartId)System.Enum.Parse(
                    typeof(HeliPartId), obj),
                string.Empty);
            Palletes.Add(
                (HeliPartId)System.Enum.Parse(
                    typeof(HeliPartId), obj),
                0);
        });
        Parts[HeliPartId.Cabine] = "HeliParts/Standart/Cabine";
        Parts[HeliPartId.Tail] = "HeliParts/Standart/Tail";
        Parts[HeliPartId.Nose] = "HeliParts/Standart/Nose";
        Parts[HeliPartId.Roof] = "HeliParts/Roofs/Roof";
        Parts[HeliPartId.Chassis] = "HeliParts/Chassis/Chassis";
    }
}
