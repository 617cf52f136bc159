using UnityEngine;

public static class SortingLayerUtil
{
    /// <summary>
    /// Puts every renderer under the target, inactive ones too, on the named sorting layer.
    /// </summary>
    public static void SetLayer(this Component target, string sortingLayerName)
    {
        foreach (Renderer renderer in target.GetComponentsInChildren<Renderer>(true))
        {
            renderer.sortingLayerName = sortingLayerName;
        }
    }
}
