/*
 * Passes each rendered camera frame through m_Material's shader on its way to the output.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Windows.Forms;

public class TransparentWindow : MonoBehaviour
{
    [SerializeField]
    Material m_Material;


    void OnRenderImage(RenderTexture from, RenderTexture to)
    {
        Graphics.Blit(from, to, m_Material);
    }
}
