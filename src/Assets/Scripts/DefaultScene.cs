using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     The starting layout of the game world, rebuilt by GameWorldController.resetGameWorld.
///     An entry named "." opens a WorldPool holder; the entries after it without a parent go into it.
/// </summary>
public class DefaultScene : MonoBehaviour
{
    [Serializable]
    public struct DefaultEntry
    {
        public string prefab;
        public Transform parent;
        public Vector3 localPosition;
    }

    public List<DefaultEntry> defaultList;
}
