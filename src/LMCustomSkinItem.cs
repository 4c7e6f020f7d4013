/*
 * Marks a UI item with the career customisation skin it stands for.
 */
using UnityEngine;
using UnityEngine.UI;

public class LMCustomSkinItem : MonoBehaviour {
    public DirtTrackinConstants.LMCareerCustomisationSkins LmSkin;	
}
