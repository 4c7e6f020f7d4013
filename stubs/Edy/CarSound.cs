// Stand-in for Edy's Vehicle Physics CarSound (empty: no audio here).
using UnityEngine;

public class CarSound : MonoBehaviour
{
}
