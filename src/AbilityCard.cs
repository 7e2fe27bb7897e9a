/*
 * Empty card type that ability card instancing, text, and filtering are registered against.
 */
using UnityEngine;

public class AbilityCard : CardTypeBase
{
    public AbilityCard() : base()
	{
    }
}
