/*
 * Gives an AI car its livery: a material drawn from the scene's RandomAICars, or in career mode
 * the one for the driver at this car's grid position. The material replaces the first "Player"
 * material on renderers that have several, or the only material on the others. Its name becomes
 * the driver name and the suffix of the object name.
 */
using System;
using UnityEngine;

public class PickRandomCarMaterial : MonoBehaviour
{

    public MeshRenderer[] renderersToUseMaterial;

    private RandomAICars _randomAICars;
    private IRDSCarControllerAI _irdsCarControllerAI;


    void Awake()
    {
        // Awake caches both references for Start's SetMat, which needs a RandomAICars present in
        // the scene at Awake.
        _irdsCarControllerAI = GetComponent<IRDSCarControllerAI>();
        _randomAICars = FindObjectOfType<RandomAICars>();
    }

    // Use this for initialization
    void Start()
    {
        SetMat();
    }

    public void SetMat()
    {
        Debug.Log(string.Format("Setting random material on {0}", name));
        var mat = _randomAICars.GetNextRandomAIMaterial();
        // A random material is still drawn first and then replaced here. Grid position 3 gives the
        // name "3. AI_", and the material name is appended to it later.
        if (ApplicationManager.Instance.RaceMode == DirtTrackinConstants.RaceMode.CareerMode)
        {
            var gridPos = GetComponent<IRDSCarControllerAI>().myGridPosition;
            var currentAIName = CareerModeManager.Instance.GetDriverNameOnGridPosition(gridPos);
            mat = RandomAICars.Instance.GetMaterial(currentAIName);
            gameObject.name = string.Format("{0}. AI_", gridPos);
            Debug.Log(string.Format("--->>>> AI CAR. Driver: {0}. {1}", gridPos, currentAIName));
        }
        else
        {
            gameObject.name = string.Format("AI_");
        }

        for (var i = 0; i < renderersToUseMaterial.Length; i++)
        {
            var meshRenderer = renderersToUseMaterial[i];
            if (meshRenderer.materials.Length > 1)
            {
                for (var z = 0; z < meshRenderer.materials.Length; z++)
                {
                    var childMat = meshRenderer.materials[z];
                    if (childMat.name.Contains("Player"))
                    {
                        var mats = meshRenderer.materials;
                        mats[z] = mat;
                        meshRenderer.materials = mats;
                        break;
                    }
                }
            }
            else
            {
                meshRenderer.material = mat;
            }
        }
        _irdsCarControllerAI.SetDriverName(mat.name);
        gameObject.name = string.Format("{0}{1}", gameObject.name, mat.name);
    }
}
