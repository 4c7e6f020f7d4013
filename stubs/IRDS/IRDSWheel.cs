// Stand-in for iRDS's IRDSWheel and TyreMode (plain: the wheel only holds its tyre mode).
using UnityEngine;

public enum TyreMode
{
    Simple,
    Realistic
}

public class IRDSWheel : MonoBehaviour
{
    public TyreMode tyreMode;
}
