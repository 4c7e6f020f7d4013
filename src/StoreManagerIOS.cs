/*
 * Empty iOS store manager that only inherits StoreManagerBase's shared purchase flags.
 */
using UnityEngine;

public class StoreManagerIOS : StoreManagerBase
{
}
