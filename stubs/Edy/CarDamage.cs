// Stand-in for Edy's Vehicle Physics CarDamage (empty: no mesh deformation here).
using UnityEngine;

public class CarDamage : MonoBehaviour
{
}
