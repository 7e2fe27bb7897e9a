/*
 * An empty sealed component; attaching it adds no behaviour.
 */
using System;
using UnityEngine;


public sealed class Console : MonoBehaviour
{

}
