/// <summary>
/// Characters that speak in the scenes (Npc2D). The names are the keys of the VocalizeData config;
/// their voice clips are the "v_dedus_*", "v_nolik_*" and "v_simka_*" sounds.
/// </summary>
public enum NpcId
{
    Dedus,
    Nolik,
    Simka
}
