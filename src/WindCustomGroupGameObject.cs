/*
 * Shows one of several objects as the group's variant. GenerateVariant activates a random one and
 * returns its index; SetVariant activates the given index. Every other object is deactivated, so
 * an index outside the list leaves all of them off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class WindCustomGroupGameObject : WindCustomGroup
{
    [SerializeField] private List<GameObject> _objectVariants;

    public override int GenerateVariant()
    {
        var variantNumber = UnityEngine.Random.Range(0, _objectVariants.Count);

        for (var i = 0; i < _objectVariants.Count; i++)
        {
            _objectVariants[i].SetActive(i == variantNumber);
        }

        return variantNumber;
    }

    public override void SetVariant(int number)
    {
        for (var i = 0; i < _objectVariants.Count; i++)
        {
            _objectVariants[i].SetActive(i == number);
        }
    }
}
