/*
 * Marker attribute for inspector drawing that carries no data.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute {}
