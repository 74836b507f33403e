/*
 * Inspector attribute carrying a preview height, 100 by default or the value given to the int
 * constructor.
 */
using UnityEngine;
using Mirror;

public class PreviewTextureAttribute : PropertyAttribute
{
    public float imageHeight = 100;
    
    public PreviewTextureAttribute()
    {
    }
    public PreviewTextureAttribute(int imageHeight)
    {
        this.imageHeight = imageHeight;
    }
}
