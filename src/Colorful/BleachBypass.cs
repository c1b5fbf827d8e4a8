/*
 * Applies a bleach bypass blend through the base effect's material, with strength set by Amount.
 * At zero or below it copies the source unchanged and skips the shader.
 */
using System;
using UnityEngine;

namespace Colorful
{
    [AddComponentMenu("Colorful FX/Color Correction/Bleach Bypass")]
    [ExecuteInEditMode]
    [HelpURL("http://www.docs-host.example/colorful/doc/color-correction/bleach-bypass.html")]
    public class BleachBypass : BaseEffect
    {
        /// <summary>
        /// Blending factor.
        /// </summary>
        [Range(0f, 1f), Tooltip("Blending factor.")]
        public float Amount = 1f;
        protected override void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if (Amount <= 0f)
            {
                Graphics.Blit(source, destination);
                return;
            }

            // Set every frame, so inspector changes take effect immediately.
            Material.SetFloat("_Amount", Amount);
            Graphics.Blit(source, destination, Material);
        }
    }
}
