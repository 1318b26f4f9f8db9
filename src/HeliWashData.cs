/*
 * Holds the prefabs for the helicopter wash. Init indexes the tools by their ToolId so the phase
 * controller can look them up.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeliWashData : MonoBehaviour
{
    [SerializeField] List<BaseBreakable> _dirts;

    [SerializeField] List<BaseFixingTool> _allTools;

    [SerializeField] WaterHelicooper _water;
    public WaterHelicooper Water => _water;

    [SerializeField] FoamHeliCooper _foam;
    public FoamHeliCooper Foam => _foam;

    [SerializeField] SoapSudsHeliCooper _soapSuds;
    public SoapSudsHeliCooper SoapSuds => _soapSuds;

    public Dictionary<ToolId, BaseFixingTool> Tools = new();

    public List<BaseBreakable> Dirts => _dirts;

    public void Init()
    {
        foreach (var item in _allTools)
        {
            // Dictionary.Add throws if two tools share a ToolId, and a second Init call throws the
            // same way.
            Tools.Add(item.ToolId, item);
        }
    }

}
