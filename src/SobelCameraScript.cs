/*
 * Camera image effect that passes every rendered frame, in play mode and in the editor, through a
 * material built from SobelShader. The material receives the screen size and Threshold. With no
 * shader assigned, the frame is copied unchanged.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SobelCameraScript : MonoBehaviour
{
    public Shader SobelShader;
    private Material curMaterial;
	public float Threshold = 0.5f;
    private Material material
    {
        get
        {
            // Built on first use; HideAndDontSave keeps the material out of the hierarchy and out
            // of saved scenes.
            if (curMaterial == null)
            {
                curMaterial = new Material(SobelShader);
                curMaterial.hideFlags = HideFlags.HideAndDontSave;
            }
            return curMaterial;
        }
    }

    void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
	{
	  if (SobelShader != null)
	    {
              material.SetTexture ("_MainTex", sourceTexture);
              material.SetFloat("_Width", Screen.width);
              material.SetFloat("_Height", Screen.height);
              material.SetFloat("_Threshold", Threshold);

	      Graphics.Blit(sourceTexture, destTexture, material);
	    }
	  else
	    {
	      Graphics.Blit(sourceTexture, destTexture);
	    }
	}
    void OnDisable()
    {
        if (curMaterial)
        {
            // DestroyImmediate also works in edit mode. The destroyed material then compares equal
            // to null, so the getter builds a new one on the next render.
            DestroyImmediate(curMaterial);
        }
    }
}
