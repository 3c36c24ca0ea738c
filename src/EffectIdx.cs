/*
 * Empty MonoBehaviour base; EffectBattle derives from it and adds its members.
 */
using UnityEngine;
using Cute;


public class EffectIdx : MonoBehaviour
{
 
}
