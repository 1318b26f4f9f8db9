/*
 * Keeps the window's random look the same across sessions through PlayerPrefs. On Start, if the
 * MiniGame action is already Finished, the saved string is loaded; otherwise each group generates
 * a new variant and the string is overwritten. The string holds each group's index in order, as
 * decimal text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WindowCustomization : MonoBehaviour
{
    [SerializeField] private ActionObstacle _actionObstacle;

    [SerializeField] private List<WindCustomGroup> _customGroups;

    private string _prefsKey = "Game.WindowCustomizatuionSet";

    private void LoadCustomization()
    {
        var set = PlayerPrefs.GetString(_prefsKey);
        
        StringExtensions.LogEditor($"WindowCustomizatuionSet = {set}", Color.cyan);

        for (var i = 0; i < _customGroups.Count; i++)
        {
            // Loading reads one character per group, so group i gets the digit at position i and
            // the string needs at least as many characters as there are groups; "201" gives 2, 0
            // and 1.
            var variantNumber = set[i].ToString();
            StringExtensions.LogEditor($"SetVariant = {variantNumber}", Color.cyan);
            _customGroups[i].SetVariant(Convert.ToInt32(variantNumber)); 
        }
    }
    
    private void GenerateCustomization()
    {
        var outputString = "";
        foreach (var customGroup in _customGroups)
        {
            // Adding an int to a string appends its decimal text.
            outputString += customGroup.GenerateVariant();
        }

        PlayerPrefs.SetString(_prefsKey, outputString);
    }

    private void Start()
    {
        if (_actionObstacle.GetCycleController.GameCycle[GameActionId.MiniGame].State == ActionState.Finished)
        {
            LoadCustomization(); 
        }
        else
        {
            GenerateCustomization();
        }
        
    }
}
