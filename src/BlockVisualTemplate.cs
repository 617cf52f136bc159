/*
 * An asset holding a list of visual prefabs, plus a serializable list of such assets.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class BlockVisualTemplate : ScriptableObject
{
    public List<GameObject> visuals;
}

[Serializable]
public class BlockVisualTemplateList
{
    public List<BlockVisualTemplate> templates;
}
