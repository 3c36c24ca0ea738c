/*
 * EffectTable is a Unity-serializable table from string keys to Materials, stored as EffectPair
 * entries, and SerializableTable exposes one such table on a component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EffectTable : Serialize.TableBase<string, Material, EffectPair> {
}

[Serializable]
public class EffectPair : Serialize.KeyAndValue<string, Material> {
    public EffectPair(string key, Material mat) : base(key, mat) {
    }
}

public class SerializableTable : MonoBehaviour {
    public EffectTable EffectDict;

    private void Awake() {
        foreach (KeyValuePair<string, Material> pair in EffectDict.GetTable()) {
        }
    }
}
