/*
 * An empty ScriptableObject type whose assets carry no serialized fields.
 */
using UnityEngine;

public class KeychainPluginPath : ScriptableObject
{
}
