/*
 * Reports whether an Animator's controller has a parameter that matches both the given name and
 * the given type.
 */
using UnityEngine;

public static class AnimatorExtensions
{
	public static bool HasParameterOfType(this Animator self, string name, AnimatorControllerParameterType type)
	{
		var parameters = self.parameters;
		foreach(var currParam in parameters)
		{
			if(currParam.type == type && currParam.name == name)
				return true;
		}
		return false;
	}
}
