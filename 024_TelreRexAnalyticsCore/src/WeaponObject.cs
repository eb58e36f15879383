/*
 * Recognized weapon object that adds no members to RecognizedObject.
 */
using Newtonsoft.Json;

namespace TelreRex.Analytics.Core;

public class WeaponObject : RecognizedObject
{
	
}
