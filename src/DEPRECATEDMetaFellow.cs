/*
 * Empty class that declares no fields and no methods.
 */
using UnityEngine; 

public class DEPRECATEDMetaFellow
{
}
