/*
 * Subclasses PlayerPrefsPlus without adding members, so it exposes only inherited behaviour.
 */
using UnityEngine;

public class PPP : PlayerPrefsPlus
{

}
