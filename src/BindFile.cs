/*
 * Inspector attribute that carries a file name for a field.
 */
using UnityEngine;

public class BindFile : PropertyAttribute
{
    public readonly string FileName;

    public BindFile(string fileName)
    {
        FileName = fileName;
    }
}
