using UnityEngine;
using UnityEngine.UI;

public static class Images
{
    /// <summary>
    /// Sets only the alpha of a UI Graphic and keeps its colour; the GameObject overload finds the
    /// Graphic first. Color is a struct, so the copy is changed and then written back.
    /// </summary>
    public static void SetImageAlpha(GameObject image, float alpha)
    {
        SetImageAlpha(image.GetComponent<Graphic>(), alpha);
    }

    public static void SetImageAlpha(Graphic image, float alpha)
    {
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }
}
