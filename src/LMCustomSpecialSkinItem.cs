/*
 * Skin item whose lock image, checked on each enable, shows until career mode is completed.
 */
using UnityEngine;
using UnityEngine.UI;

public class LMCustomSpecialSkinItem : LMCustomSkinItem
{
    public Image IsLockedImage;

    private void OnEnable()
    {
        if (IsLockedImage != null)
        {
            IsLockedImage.enabled = !CareerModeManager.Instance.HasCompletedCareerMode;
        }
    }
}
