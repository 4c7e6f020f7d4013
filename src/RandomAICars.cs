/*
 * Keeps one set of car materials per car type on a scene-surviving object and hands them out.
 * Start copies each inspector array into a list and shuffles it. GetNextRandomAIMaterial steps a
 * shared index through the shuffled list for the application's current car type, skipping the
 * local player's own material. The two GetMaterial overloads look a material up by name or by the
 * profile's saved index in the unshuffled arrays. Index stepping wraps by the length of the
 * current type's original array, so each shuffled list has to keep its array's length.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrireZo.DirtTrackin;


public class RandomAICars : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Source materials per car type; profile indexes point into these arrays, not into the
    /// shuffled lists.
    /// </summary>
    public Material[] lateModelCarMaterials;
    public Material[] modifiedCarMaterials;
    public Material[] streestockCarMaterials;

    private static RandomAICars _instance;
    /// <summary>
    /// One index shared by all car types; it wraps within the current type's array length.
    /// </summary>
    private int _currentAIMaterialIndex;
    /// <summary>
    /// Shuffled copies made in Start; null until Start has run.
    /// </summary>
    private List<Material> _randomisedLateModelMaterialList;
    private List<Material> _randomisedModifiedMaterialList;
    private List<Material> _randomisedStreetStockMaterialList;

    #endregion

    #region Properties
	
    public static RandomAICars Instance
    {
        get { return _instance; }
    }

    #endregion

    #region Life Cycle
	
    public void Awake()
    {
        // Each new instance replaces the static one, and DontDestroyOnLoad keeps the object alive
        // across scene loads.
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void Start()
    {
        _randomisedModifiedMaterialList = modifiedCarMaterials.ToList();
        _randomisedLateModelMaterialList = lateModelCarMaterials.ToList();
        _randomisedStreetStockMaterialList = streestockCarMaterials.ToList();

        Shuffle(_randomisedModifiedMaterialList);
        Shuffle(_randomisedLateModelMaterialList);
        Shuffle(_randomisedStreetStockMaterialList);
    }

    #endregion

    #region Methods

    /// <summary>
    /// The index is advanced before it is read, so the first call after Start returns list entry 1,
    /// not entry 0. An entry that is the same material object as the player's choice is skipped by
    /// advancing again. Car types outside the switch return null.
    /// </summary>
    public Material GetNextRandomAIMaterial()
    {
        // Increase the material index...
        _currentAIMaterialIndex = GetNextIndex(_currentAIMaterialIndex);

        switch (ApplicationManager.Instance.CurrentCarType)
        {
            case DirtTrackinConstants.CarType.LateModel:
                // make sure the material that is about to be dished out does not match the player material.
                while (_randomisedLateModelMaterialList.ElementAt(_currentAIMaterialIndex) ==
                       lateModelCarMaterials[MyPlayer.Instance.RacerProfileInstance.LateModelMaterialIndex])
                {
                    _currentAIMaterialIndex = GetNextIndex(_currentAIMaterialIndex);
                }
                return _randomisedLateModelMaterialList.ElementAt(_currentAIMaterialIndex);

            case DirtTrackinConstants.CarType.Modified:
                // make sure the material that is about to be dished out does not match the player material.
                while (_randomisedModifiedMaterialList.ElementAt(_currentAIMaterialIndex) ==
                       modifiedCarMaterials[MyPlayer.Instance.RacerProfileInstance.ModifiedsMaterialIndex])
                {
                    _currentAIMaterialIndex = GetNextIndex(_currentAIMaterialIndex);
                }
                return _randomisedModifiedMaterialList.ElementAt(_currentAIMaterialIndex);

            case DirtTrackinConstants.CarType.StreetStock:
                // make sure the material that is about to be dished out does not match the player material.
                while (_randomisedStreetStockMaterialList.ElementAt(_currentAIMaterialIndex) ==
                       streestockCarMaterials[MyPlayer.Instance.RacerProfileInstance.StreetStockMaterialIndex])
                {
                    _currentAIMaterialIndex = GetNextIndex(_currentAIMaterialIndex);
                }
                return _randomisedStreetStockMaterialList.ElementAt(_currentAIMaterialIndex);
        }

        return null;
    }

    /// <summary>
    /// Linear search of the current type's array for a material whose name matches exactly; the
    /// first match wins, and the result is null if nothing matches or the type is not in the
    /// switch.
    /// </summary>
    public Material GetMaterial(string driverName)
    {
        Material retval = null;
        switch (ApplicationManager.Instance.CurrentCarType)
        {
            case DirtTrackinConstants.CarType.LateModel:

                foreach (Material material in lateModelCarMaterials)
                {
                    if (string.Equals(material.name, driverName))
                    {
                        retval = material;
                        break;
                    }
                }
                break;

            case DirtTrackinConstants.CarType.Modified:

                foreach (Material material in modifiedCarMaterials)
                {
                    if (string.Equals(material.name, driverName))
                    {
                        retval = material;
                        break;
                    }
                }
                break;

            case DirtTrackinConstants.CarType.StreetStock:
                foreach (Material material in streestockCarMaterials)
                {
                    if (string.Equals(material.name, driverName))
                    {
                        retval = material;
                        break;
                    }
                }

                break;
        }

        return retval;
    }

    /// <summary>
    /// Reads the profile's saved index for the current car type straight from the unshuffled array,
    /// the same array GetNextRandomAIMaterial compares against.
    /// </summary>
    public Material GetMaterial(RacerProfile racerProfile)
    {
        Material retval = null;

        switch (ApplicationManager.Instance.CurrentCarType)
        {
            case DirtTrackinConstants.CarType.LateModel:
                retval = lateModelCarMaterials[racerProfile.LateModelMaterialIndex];
                break;

            case DirtTrackinConstants.CarType.Modified:
                retval = modifiedCarMaterials[racerProfile.ModifiedsMaterialIndex];
                break;

            case DirtTrackinConstants.CarType.StreetStock:
                retval = streestockCarMaterials[racerProfile.StreetStockMaterialIndex];
                break;
        }

        return retval;
    }

    /// <summary>
    /// Steps forward one place and wraps, e.g. with 4 materials, 3 becomes 0.
    /// </summary>
    public int GetNextIndex(int currentIndex)
    {
        // get next index...
        currentIndex++;
        // get valid index...
        return GetValidIndex(currentIndex);
    }

    /// <summary>
    /// Steps back one place and wraps, e.g. 0 becomes the last index.
    /// </summary>
    public int GetPreviousIndex(int currentIndex)
    {
        // get previous index...
        currentIndex--;
        // get valid index...
        return GetValidIndex(currentIndex);
    }

    #endregion

    #region Private Methods
    
    /// <summary>
    /// Maps the index into 0..Length-1: with 4 materials, 4 becomes 0 and -1 becomes 3. Car types
    /// outside the switch pass the index through unchanged.
    /// </summary>
    private int GetValidIndex(int currentIndex)
    {
        switch (ApplicationManager.Instance.CurrentCarType)
        {
            case DirtTrackinConstants.CarType.LateModel:

                if (currentIndex < 0)
                {
                    currentIndex = lateModelCarMaterials.Length - 1; // set to last material index.
                }

                // wrap index values
                currentIndex %= lateModelCarMaterials.Length;
                break;

            case DirtTrackinConstants.CarType.Modified:

                if (currentIndex < 0)
                {
                    currentIndex = modifiedCarMaterials.Length - 1; // set to last material index.
                }

                // wrap index values
                currentIndex %= modifiedCarMaterials.Length;
                break;

            case DirtTrackinConstants.CarType.StreetStock:

                if (currentIndex < 0)
                {
                    currentIndex = streestockCarMaterials.Length - 1; // set to last material index.
                }

                // wrap index values
                currentIndex %= streestockCarMaterials.Length;
                break;
        }

        return currentIndex;
    }

    /// <summary>
    /// Fisher-Yates shuffle: n walks down from the last index, and each slot is swapped with a
    /// random slot from 0 to n. Lists with 0 or 1 items are left as they are.
    /// </summary>
    private void Shuffle<T>(IList<T> list)
    {
        System.Random rng = new System.Random();

        int n = list.Count;

        while (n > 1)
        {
            n--;

            var k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    #endregion
}
