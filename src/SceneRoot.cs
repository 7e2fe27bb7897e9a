/*
 * Component holding a single public flag, maintain512Suffix, which defaults to false.
 */
using UnityEngine;

public class SceneRoot : MonoBehaviour
{	
    public bool maintain512Suffix = false;
}
