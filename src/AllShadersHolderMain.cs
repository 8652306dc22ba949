/*
 * Checks whether shaderToCheck is in shadersList. ListContainsThisShader resets ShaderContains to
 * false, then sets it true and copies the shader into justShaderHolder when it is found. An empty
 * list leaves it false.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class AllShadersHolderMain : MonoBehaviour
{
    public List<Shader> shadersList = new List<Shader>();
    public Shader justShaderHolder;
    public Shader shaderToCheck;
    public bool ShaderContains;

    public void ListContainsThisShader()
    {
        ShaderContains = false;
        for (int i = 0; i < shadersList.Count; i++)
        {
            if (shadersList.Contains(shaderToCheck))
            {
                ShaderContains = true;
                justShaderHolder = shaderToCheck;
            }
        }
    }
}
