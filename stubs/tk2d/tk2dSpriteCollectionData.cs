// Stand-in for 2D Toolkit's sprite collection component (the library is not shipped): only the type that tk2dRuntime.ISpriteCollectionForceBuild names.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
}
