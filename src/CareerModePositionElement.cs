/*
 * Holds the two UI Text references for one driver's name and points.
 */
using UnityEngine;
using UnityEngine.UI;

public class CareerModePositionElement : MonoBehaviour
{
    #region Public properties and variables

    #region Text elements

    public Text DriverNameText;
    public Text DriverPointsText;

    #endregion

    #endregion
}
