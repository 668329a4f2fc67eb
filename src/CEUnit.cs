/*
 * Empty REUnit subclass that adds no members or behaviour.
 */
using UnityEngine;

public class CEUnit : REUnit
{
	
}
