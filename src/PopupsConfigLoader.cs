/*
 * Loads the popup list from the resources config, returning an empty list instead of null when
 * nothing loads.
 */
using System.Collections.Generic;
using Common.Utils;

public class PopupsConfigLoader
{
    private const string PopupsConfigFilePath = "Configs/PopupsConfig.json";

    public static List<PopupData> LoadConfig()
    {
        return FileManager.LoadFromResources<List<PopupData>>(PopupsConfigFilePath) ?? new List<PopupData>();
    }
}
