/*
 * Serializable pair tying an ApplianceId to a MiniGameId, filled by the constructor or set field
 * by field.
 */
using System;
using UnityEngine;

[Serializable]
public class ApplianceDependense
{
    public ApplianceId ApplianceId;
    public MiniGameId MiniGameId;

    public ApplianceDependense(ApplianceId applianceId, MiniGameId miniGameId)
    {
        ApplianceId = applianceId;
        MiniGameId = miniGameId;
    }
}
