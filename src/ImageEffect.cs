/*
 * Camera post effect that copies each rendered frame to the destination and then, when a usable
 * material exists and a texture is set, blits that texture into the destination through a material
 * built from the chosen shader, with the material colour's alpha taken from intensity.
 */
using UnityEngine;

/// <summary>
/// 图片特效
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class ImageEffect : MonoBehaviour
{
    #region Field Define

    private Material mMaterial = null;

    #endregion

    #region Field Define

    public Shader shader = null;
    public Texture2D texture = null;
    public float intensity = 0.0f;

    #endregion
    #region Overrid Function

    /// <summary>
    /// Builds the material lazily and returns null when image effects are unsupported or the shader
    /// is missing or unsupported, so callers must null-check it.
    /// </summary>
    protected Material Material
    {
        get
        {
            if (!SystemInfo.supportsImageEffects)
            {
                return null;
            }

            if (!this.shader || !this.shader.isSupported)
            {
                return null;
            }

            // Drops a material built for an earlier shader, so assigning a different shader takes
            // effect on the next frame.
            if (this.mMaterial != null && this.mMaterial.shader != this.shader)
            {
                GameObject.DestroyImmediate(this.mMaterial);
                this.mMaterial = null;
            }

            if (this.mMaterial == null)
            {
                this.mMaterial = new Material(this.shader);
                this.mMaterial.hideFlags = HideFlags.HideAndDontSave;
            }

            return this.mMaterial;
        }
    }


    protected void OnDisable()
    {
        if (this.mMaterial != null)
        {
            GameObject.DestroyImmediate(this.mMaterial);
            this.mMaterial = null;
        }
    }

    protected void OnRenderImage(RenderTexture theSrc, RenderTexture theDest)
    {
        Graphics.Blit(theSrc, theDest);

        Material theMaterial = this.Material;
        if (theMaterial != null)
        {
            Color theColor = theMaterial.color;
            theColor.a = this.intensity;
            theMaterial.color = theColor;
        }
        if (theMaterial != null && this.texture != null)
        {
            Graphics.Blit(this.texture, theDest, this.mMaterial);
        }
    }
    #endregion
}
